using System;
using UnityEngine;
using UnityEngine.UI;

namespace BackOfficeSDK
{
    /// <summary>
    /// Takes the code sent to the e-mail. Only text that reads as a number is submitted.
    /// </summary>
    internal class CodeEnteringWindow : Window, ICodeEnteringWindow
    {
        public event Action CancelButtonClickEvent;
        public event Action<uint> SubmitCodeButtonClickEvent;

        [SerializeField]
        private Text _emailTextField;

        [SerializeField]
        private InputField _codeInputField;

        [SerializeField]
        private Button _cancelButton;

        [SerializeField]
        private Button _submitCodeButton;

        [SerializeField]
        private LoaderView _codeSubmitLoaderView;

        public override void Open()
        {
            base.Open();

            // Each Open clears the field, so a reopened window doesn't show the previous code.
            _codeInputField.text = string.Empty;
        }

        public void UpdateEmail(string email)
        {
            _emailTextField.text = email;
        }

        public void StartCodeSubmitLoading()
        {
            // Input, cancel and submit all lock during the request, so no second submit can start.
            EnableButtons(false);

            _codeSubmitLoaderView.ShowLoader();
        }

        public void FinishCodeSubmitLoading()
        {
            EnableButtons(true);

            _codeSubmitLoaderView.HideLoader();
        }

        private void Awake()
        {
            _cancelButton.onClick.AddListener(CancelButtonClick);
            _submitCodeButton.onClick.AddListener(SubmitCodeButtonClick);
        }

        private void EnableButtons(bool value)
        {
            _codeInputField.interactable = value;
            _cancelButton.interactable = value;
            _submitCodeButton.interactable = value;
        }

        private void CancelButtonClick()
        {
            if (CancelButtonClickEvent != null)
            {
                CancelButtonClickEvent();
            }
        }

        private void SubmitCodeButtonClick()
        {
            // Text that isn't a uint raises nothing: empty, letters, negatives or above
            // 4294967295. Leading zeros are lost, so "0123" submits 123.
            if (SubmitCodeButtonClickEvent != null && uint.TryParse(_codeInputField.text, out uint code))
            {
                SubmitCodeButtonClickEvent(code);
            }
        }
    }
}
