/*
 * Email login window that turns its button clicks into CancelButtonClickEvent and
 * SubmitEmailButtonClickEvent for an outside controller. That controller in turn drives the window
 * through methods such as UpdateEmail and the loading pair. Submit is guarded twice: the button is
 * non-interactable while the input is invalid, and the click handler rechecks validity before
 * sending the text. During a submit, StartEmailSubmitLoading locks the field and buttons until
 * FinishEmailSubmitLoading.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BackOfficeSDK
{
    internal class LoginWithEmailWindow : Window, ILoginWithEmailWindow
    {
        public event Action CancelButtonClickEvent;
        public event Action<string> SubmitEmailButtonClickEvent;

        [SerializeField]
        private EmailInputField _emailInputField;

        [SerializeField]
        private Button _cancelButton;

        [SerializeField]
        private Button _submitEmailButton;

        [SerializeField]
        private LoaderView _emailSubmitLoaderView;

        [SerializeField]
        private GameObject _defaultTitle;

        [SerializeField]
        private GameObject _facebookErrorTitle;

        [SerializeField]
        private AuthView _authView;

        public IAuthView AuthView { get { return _authView; } }

        public override void Open()
        {
            base.Open();

            // Each open starts from an empty field, so an email is shown only if UpdateEmail is
            // called after Open.
            _emailInputField.SetText(string.Empty);
        }

        public void UpdateEmail(string email)
        {
            _emailInputField.SetText(email);
        }

        public void UpdateFacebookLoginErrorStatus(bool value)
        {
            // Exactly one of the two titles is active: true shows the Facebook error title, false
            // the default one.
            _defaultTitle.SetActive(!value);
            _facebookErrorTitle.SetActive(value);
        }

        public void UpdateBackButtonVisibility(bool value)
        {
            _cancelButton.gameObject.SetActive(value);
        }

        public void StartEmailSubmitLoading()
        {
            EnableButtons(false);

            _emailSubmitLoaderView.ShowLoader();
        }

        public void FinishEmailSubmitLoading()
        {
            // This makes submit interactable even if the current text is invalid; the validity
            // check in SubmitEmailButtonClick still blocks an invalid submit.
            EnableButtons(true);

            _emailSubmitLoaderView.HideLoader();
        }

        public void EnableButtons(bool value)
        {
            _emailInputField.SetInteractable(value);
            _cancelButton.interactable = value;
            _submitEmailButton.interactable = value;
        }

        /// <summary>
        /// Listeners are attached once per component lifetime here, so repeated Open calls do not
        /// stack handlers.
        /// </summary>
        private void Awake()
        {
            _cancelButton.onClick.AddListener(CancelButtonClick);
            _submitEmailButton.onClick.AddListener(SubmitEmailButtonClick);

            _emailInputField.ValueChangedEvent += OnInputValueChanged;
        }

        private void CancelButtonClick()
        {
            if (CancelButtonClickEvent != null)
            {
                CancelButtonClickEvent();
            }
        }

        private void SubmitEmailButtonClick()
        {
            if (SubmitEmailButtonClickEvent != null && _emailInputField.IsTextValid())
            {
                SubmitEmailButtonClickEvent(_emailInputField.GetText());
            }
        }

        private void OnInputValueChanged()
        {
            _submitEmailButton.interactable = _emailInputField.IsTextValid();
        }
    }

}
