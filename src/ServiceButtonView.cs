/*
 * Drives one service entry. Awake wires the link and unlink buttons to the events, UpdateService
 * switches which elements show, and EnableButtons toggles both buttons' interactable state
 * together with the loader calls.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BackOfficeSDK
{
	/// <summary>
	/// One login service in the settings: a link button while no service is set, otherwise the
	/// linked user's name and an unlink button.
	/// </summary>
	internal class ServiceButtonView : MonoBehaviour
	{
		public event Action LinkButtonClickEvent;
		public event Action<UserServiceData> UnlinkButtonClickEvent;

		[SerializeField] private Button _linkButton;
		[SerializeField] private Button _unlinkButton;
		[SerializeField] private Text _userNameTextElement;
		[SerializeField] private LoaderView _loaderView;

		public UserServiceData ServiceData { get; private set; }

		private void Awake()
		{
			// The null-conditional invoke makes a click with no subscriber do nothing.
			_linkButton.onClick.AddListener(() => LinkButtonClickEvent?.Invoke());
			// ServiceData is read at click time, so the event carries whatever UpdateService set
			// last, or null if nothing was set.
			_unlinkButton.onClick.AddListener(() => UnlinkButtonClickEvent?.Invoke(ServiceData));
		}

		public void UpdateService(UserServiceData data)
		{
			ServiceData = data;

			// Exactly one of the link button and the unlink button with the name shows. For
			// example, null shows only the link button and clears the name text.
			_linkButton.gameObject.SetActive(data == null);
			_unlinkButton.gameObject.SetActive(data != null);
			_userNameTextElement.gameObject.SetActive(data != null);
			_userNameTextElement.text = data != null ? data.userName : string.Empty;
		}

		public void ShowLoader()
		{
			_loaderView.ShowLoader();
		}

		public void HideLoader()
		{
			_loaderView.HideLoader();
		}

		public void EnableButtons(bool value)
		{
			_linkButton.interactable = value;
			_unlinkButton.interactable = value;
		}
	}
}
