/*
 * Holds the sign-out confirm and all-devices buttons and exposes them so clicks can be wired
 * elsewhere. It toggles a loader and sets both buttons' interactable state together.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BackOfficeSDK
{
	internal class SignOutButtonsView : MonoBehaviour
	{
		[SerializeField] private Button _confirmSignOutButton;
		[SerializeField] private Button _signOutAllDevicesButton;
		[SerializeField] private LoaderView _loaderView;

		/// <summary>
		/// SubmitButton is the confirm-sign-out button under another name.
		/// </summary>
		public Button SubmitButton { get { return _confirmSignOutButton; } }
		public Button AllDevicesButton { get { return _signOutAllDevicesButton; } }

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
			_confirmSignOutButton.interactable = value;
			_signOutAllDevicesButton.interactable = value;
		}
	}
}
