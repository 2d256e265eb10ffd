/*
 * E-mail login form, used both on its own and after the split screen. Submitting an e-mail sends
 * an Auth request with the current link token, and success saves the pending code request to
 * LocalStorage and moves to code entry. When the login screen is not split, the same window also
 * hosts an AuthController for the other sign-in options. Its listener callbacks either register
 * the account or store a link token here. Back leads to the split screen when the login screen is
 * split and to account selection otherwise, telling the overlay listener first if a link token was
 * held.
 */
namespace BackOfficeSDK
{
    internal class LoginWithEmailWindowState : BaseWindowState, IAuthControllerListener
    {
        /// <summary>
        /// Prefills the form when it is non-empty; code entry and account selection pass the
        /// address the player used.
        /// </summary>
        private readonly string _initialEmail;

        /// <summary>
        /// Not readonly, because FacebookNotLinked replaces it and every later Auth request carries
        /// the new value.
        /// </summary>
        private string _facebookLinkToken;

        private ILoginWithEmailWindow _window;
        private AuthController _authController;

        public LoginWithEmailWindowState(string email, string facebookLinkToken)
        {
            _initialEmail = email;
            _facebookLinkToken = facebookLinkToken;
        }

        public override void OnEnterState(OverlayController overlay)
        {
            base.OnEnterState(overlay);

            _overlay.CurrentWindowManager.LoadWindow<ILoginWithEmailWindow>("LoginWithEmail").Done(window =>
            {
                _window = window;

                _window.Open();

                _window.CancelButtonClickEvent += OnBackButtonClick;
                _window.SubmitEmailButtonClickEvent += OnSubmitEmailButtonClick;

                if (!string.IsNullOrEmpty(_initialEmail))
                {
                    _window.UpdateEmail(_initialEmail);
                }

                // Shows the link error status whenever a token arrived with this state, such as
                // from EmailOrFacebookWindowState's FacebookNotLinked.
                _window.UpdateFacebookLoginErrorStatus(IsFacebookLinkTokenProvided());
                // The form has its own back button, kept in step with the header's.
                _window.UpdateBackButtonVisibility(IsBackButtonVisible());

                _authController = new AuthController(overlay, _window.AuthView, this);
                _authController.Enable();
                // The auth options show only when the login screen is not split; when it is split,
                // EmailOrFacebookWindowState presents them.
                _authController.UpdateVisibility(!_overlay.ShouldLoginScreenBeSplitted());
            });

            HideEmail();
        }

        public override void OnExitState()
        {
            _authController.Disable();

            _window.CancelButtonClickEvent -= OnBackButtonClick;
            _window.SubmitEmailButtonClickEvent -= OnSubmitEmailButtonClick;

            _window.Close();

            base.OnExitState();
            _exitPromise.Resolve();
        }

        protected override bool IsBackButtonVisible()
        {
            // When the screen is split, back always has a target, the split screen, even with no
            // saved e-mails.
            if (_overlay.ShouldLoginScreenBeSplitted())
            {
                return true;
            }

            return _overlay.elrerioIdService.LocalStorage.GetSavedEmailsCount() > 0;
        }

        protected override void OnBackButtonClick()
        {
            if (IsBusy)
            {
                return;
            }

            // Leaving while holding a link token tells the overlay listener that the link was
            // dropped.
            if (IsFacebookLinkTokenProvided())
            {
                _overlay.OnFacebookUnlinked();
            }

            if (_overlay.ShouldLoginScreenBeSplitted())
            {
                _overlay.Transition(new EmailOrFacebookWindowState());
            }
            else
            {
                _overlay.Transition(new AccountSelectionWindowState());
            }
        }

        private void OnSubmitEmailButtonClick(string email)
        {
            IsBusy = true;
            _window.StartEmailSubmitLoading();

            email = email.ToLowerInvariant();
            IServerRequest<AuthResponseData> authRequest = _overlay.elrerioIdService.Server.Auth(email, _facebookLinkToken);
            IPromise<ServerResponse<AuthResponseData>> authRequestController = _overlay.CreateServerRequestController(authRequest);
            authRequestController.Done(resp => OnSubmitEmailCompleted(email, resp));
        }

        private void OnSubmitEmailCompleted(string email, ServerResponse<AuthResponseData> response)
        {
            IsBusy = false;
            _window.FinishEmailSubmitLoading();

            // On error the form stays open with loading ended, so the player can correct the
            // address.
            if (!response.isError)
            {
                // Stored so that LoadingScreenState can reopen code entry with the same e-mail,
                // request id and link token if the overlay is reopened before the code is used.
                SavedCodeRequest request = new SavedCodeRequest
                {
                    email = email,
                    requestId = response.data.requestId,
                    linkToken = _facebookLinkToken
                };

                _overlay.elrerioIdService.LocalStorage.SaveCodeRequest(request);
                _overlay.Transition(new CodeEnteringWindowState(email, response.data.requestId, _facebookLinkToken));
            }
        }

        private bool IsFacebookLinkTokenProvided()
        {
            return _facebookLinkToken != null;
        }

        void IAuthControllerListener.StartAuthLoading()
        {
            IsBusy = true;
            _window.EnableButtons(false);
        }

        void IAuthControllerListener.FinishAuthLoading()
        {
            IsBusy = false;
            _window.EnableButtons(true);
        }

        void IAuthControllerListener.AuthSuccess(UserResponseData userResponseData)
        {
            _overlay.elrerioIdService.UpdateRegisteredAccount(userResponseData.id, userResponseData.token);
            _overlay.Transition(new MainWindowState(userResponseData));
        }

        void IAuthControllerListener.FacebookNotLinked(string linkToken)
        {
            // Stays on this form, and the next e-mail submit carries the new token.
            _facebookLinkToken = linkToken;
            _window.UpdateFacebookLoginErrorStatus(true);
        }
    }
}
