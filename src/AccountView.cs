/*
 * One saved-account row: shows an email, raises select or remove events carrying that email, and
 * toggles a loading animation and button interactivity. SetEmail should run before the buttons are
 * used, because each click sends whatever Email holds at that moment.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BackOfficeSDK
{
	internal class AccountView : MonoBehaviour
	{
		public event Action<string> AccountSelectButtonClickEvent;
		public event Action<string> AccountRemoveButtonClickEvent;

		/// <summary>
		/// Set only by SetEmail; it stays null until then, and that null is what the click events
		/// would pass.
		/// </summary>
		public string Email { get; private set; }

		private const string ANIMATOR_PARAMETER_NAME_LOADING = "Loading";

		[SerializeField] private Button _selectButton;
		[SerializeField] private Button _removeButton;
		[SerializeField] private Text _emailTextElement;
		[SerializeField] private Animator _animator;
		
		private void Awake()
		{
			_selectButton.onClick.AddListener(SelectButtonClick);
			_removeButton.onClick.AddListener(RemoveButtonClick);
		}

		public void SetEmail(string email)
		{
			Email = email;
			_emailTextElement.text = email;
		}

		public void StartLoading()
		{
			_animator.SetBool(ANIMATOR_PARAMETER_NAME_LOADING, true);
		}

		public void FinishLoading()
		{
			_animator.SetBool(ANIMATOR_PARAMETER_NAME_LOADING, false);
		}

		public void EnableButtons(bool value)
		{
			_selectButton.interactable = value;
			_removeButton.interactable = value;
		}

		private void SelectButtonClick()
		{
			AccountSelectButtonClickEvent?.Invoke(Email);
		}

		private void RemoveButtonClick()
		{
			AccountRemoveButtonClickEvent?.Invoke(Email);
		}
	}
}
