/*
 * Login screen with Facebook and Apple buttons that raises one click event per button. Its
 * IAuthView methods, reachable only through the interface, let the caller show or hide the screen,
 * hide the Apple button, and mark a sign-in as loading. Starting either loading disables both
 * buttons; only Facebook also shows a loader.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BackOfficeSDK
{
	internal class AuthView : MonoBehaviour, IAuthView
	{
		public event Action ConnectViaFacebookButtonClickEvent;
		public event Action ConnectViaAppleButtonClickEvent;
		
		[SerializeField] private Button _connectViaFacebookButton;
		[SerializeField] private LoaderView _facebookLoaderView;
		[SerializeField] private Button _connectViaAppleButton;

		private void Awake()
		{
			_connectViaFacebookButton.onClick.AddListener(ConnectViaFacebookButtonClick);
			_connectViaAppleButton.onClick.AddListener(ConnectViaAppleButtonClick);
		}
		
		private void ConnectViaFacebookButtonClick()
		{
			ConnectViaFacebookButtonClickEvent?.Invoke();
		}

		private void ConnectViaAppleButtonClick()
		{
			ConnectViaAppleButtonClickEvent?.Invoke();
		}

		void IAuthView.UpdateVisibility(bool value)
		{
			gameObject.SetActive(value);
		}

		void IAuthView.UpdateAppleButtonVisibility(bool value)
		{
			_connectViaAppleButton.gameObject.SetActive(value);
		}

		void IAuthView.StartFacebookAuthLoading()
		{
			EnableButtons(false);
			_facebookLoaderView.ShowLoader();
		}

		void IAuthView.FinishFacebookAuthLoading()
		{
			EnableButtons(true);
			_facebookLoaderView.HideLoader();
		}

		void IAuthView.StartAppleAuthLoading()
		{
			EnableButtons(false);
		}

		void IAuthView.FinishAppleAuthLoading()
		{
			EnableButtons(true);
		}

		/// <summary>
		/// Shared by both providers, so a finish call for either one re-enables both buttons.
		/// </summary>
		private void EnableButtons(bool value)
		{
			_connectViaFacebookButton.interactable = value;
			_connectViaAppleButton.interactable = value;
		}
	}
}
