/*
 * Sign-out confirmation window showing the account email, a cancel button, two sign-out buttons
 * and a remember-account toggle. Both sign-out events carry the toggle's state at click time, one
 * for this device and one for all devices. While a sign-out request runs, StartSignOutLoading
 * locks every control, toggle included, until FinishSignOutLoading.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BackOfficeSDK
{
    internal class SignOutWindow : Window, ISignOutWindow
    {
        public event Action CancelButtonClickEvent;
        public event Action<bool> SignOutButtonClickEvent;
        public event Action<bool> SignOutAllDevicesButtonClickEvent;

        [SerializeField]
        private Text _emailTextField;

        [SerializeField]
        private Button _cancelButton;

        [SerializeField]
        private SignOutButtonsView _signOutButtons;

        [SerializeField]
        private Toggle _rememberAccountCheckBox;

        private void Awake()
        {
            _cancelButton.onClick.AddListener(CancelButtonClick);

            _signOutButtons.SubmitButton.onClick.AddListener(SignOutButtonClick);
            // ?.Invoke makes an all-devices click with no subscriber do nothing, matching the null
            // checks in the other handlers.
            _signOutButtons.AllDevicesButton.onClick.AddListener(() => SignOutAllDevicesButtonClickEvent?.Invoke(_rememberAccountCheckBox.isOn));
        }

        public void UpdateEmail(string email)
        {
            _emailTextField.text = email;
        }

        public void StartSignOutLoading()
        {
            EnableButtons(false);

            _signOutButtons.ShowLoader();
        }

        public void FinishSignOutLoading()
        {
            EnableButtons(true);

            _signOutButtons.HideLoader();
        }

        private void CancelButtonClick()
        {
            if (CancelButtonClickEvent != null)
            {
                CancelButtonClickEvent();
            }
        }

        private void SignOutButtonClick()
        {
            if (SignOutButtonClickEvent != null)
            {
                SignOutButtonClickEvent(_rememberAccountCheckBox.isOn);
            }
        }

        private void EnableButtons(bool value)
        {
            _cancelButton.interactable = value;

            _signOutButtons.EnableButtons(value);

            // Locking the toggle keeps the value sent with the event from changing while the
            // request is in progress.
            _rememberAccountCheckBox.interactable = value;
        }
    }


}
