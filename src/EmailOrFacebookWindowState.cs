/*
 * Login screen used when the login screen is split. It offers e-mail login through a button and
 * the other sign-in options through an AuthController bound to the window's AuthView. The
 * controller reports back through the IAuthControllerListener methods here. These toggle IsBusy
 * and the buttons, register the account on success, or pass a link token on to e-mail login. Back
 * returns to account selection and is offered only when saved e-mails exist.
 */
namespace BackOfficeSDK
{
    internal class EmailOrFacebookWindowState : BaseWindowState, IAuthControllerListener
    {
        private IEmailOrFacebookWindow _window;
        private AuthController _authController;

        public EmailOrFacebookWindowState()
        {
        }

        public override void OnEnterState(OverlayController overlay)
        {
            base.OnEnterState(overlay);

            _overlay.CurrentWindowManager.LoadWindow<IEmailOrFacebookWindow>("EmailOfFbConnection").Done(window =>
            {
                _window = window;

                _window.Open();
                _window.ConnectViaEmailButtonClickEvent += OnConnectViaEmailButtonClick;

                // This state is the listener, so the controller's callbacks land in the explicit
                // interface methods below.
                _authController = new AuthController(overlay, _window.AuthView, this);
                _authController.Enable();
            });

            HideEmail();
        }

        public override void OnExitState()
        {
            _authController.Disable();

            _window.ConnectViaEmailButtonClickEvent -= OnConnectViaEmailButtonClick;

            _window.Close();

            base.OnExitState();
            _exitPromise.Resolve();
        }

        protected override bool IsBackButtonVisible()
        {
            // With no saved e-mails the back button is hidden and escape acts as quit, since
            // account selection would have nothing to list.
            return _overlay.elrerioIdService.LocalStorage.GetSavedEmailsCount() > 0;
        }

        protected override void OnBackButtonClick()
        {
            if (IsBusy)
            {
                return;
            }

            _overlay.Transition(new AccountSelectionWindowState());
        }

        private void OnConnectViaEmailButtonClick()
        {
            if (IsBusy)
            {
                return;
            }

            _overlay.Transition(new LoginWithEmailWindowState(null, null));
        }

        void IAuthControllerListener.StartAuthLoading()
        {
            IsBusy = true;
            // The buttons are disabled together with IsBusy for the length of the auth attempt,
            // and FinishAuthLoading restores both.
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
            // The link token goes to e-mail login, whose Auth request carries it with the e-mail
            // the player then submits.
            _overlay.Transition(new LoginWithEmailWindowState(null, linkToken));
        }
    }
}
