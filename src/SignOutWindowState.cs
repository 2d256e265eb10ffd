/*
 * State for the sign-out screen. Cancel returns to the main window, and the two sign-out buttons
 * send a log-out request for this device or for all devices. On success it switches to the guest
 * account from the response, saves or forgets the email for a later sign-in, and moves to the
 * not-registered state. If the token has expired, ProcessExpiredTokenCase handles it instead.
 */
namespace BackOfficeSDK
{
    internal class SignOutWindowState : BaseWindowState
    {
        private readonly UserResponseData _userResponseData;

        private ISignOutWindow _window;

        public SignOutWindowState(UserResponseData userResponseData)
        {
            _userResponseData = userResponseData;
        }

        public override void OnEnterState(OverlayController overlay)
        {
            base.OnEnterState(overlay);

            _overlay.CurrentWindowManager.LoadWindow<ISignOutWindow>("SignOut").Done(OnLoaded);

            void OnLoaded(ISignOutWindow window)
            {
                _window = window;
                _window.Open();
                // Cancel reuses the back-button handler, so it is ignored while a request is
                // running.
                _window.CancelButtonClickEvent += OnBackButtonClick;
                _window.SignOutButtonClickEvent += OnSignOutButtonClick;
                _window.SignOutAllDevicesButtonClickEvent += OnSignOutAllDevicesButtonClick;

                _window.UpdateEmail(_userResponseData.email);
            }
        }

        public override void OnExitState()
        {
            _window.CancelButtonClickEvent -= OnBackButtonClick;
            _window.SignOutButtonClickEvent -= OnSignOutButtonClick;
            _window.SignOutAllDevicesButtonClickEvent -= OnSignOutAllDevicesButtonClick;
            
            _window.Close();

            base.OnExitState();
            _exitPromise.Resolve();
        }

        protected override bool IsBackButtonVisible() => true;

        protected override void OnBackButtonClick()
        {
            if (IsBusy) return;

            _overlay.Transition(new MainWindowState(_userResponseData));
        }

        private void OnSignOutButtonClick(bool rememberAccount)
        {
            // Both sign-out buttons end up in SignOut and differ only in the allDevices flag.
            SignOut(rememberAccount, false);
        }

        private void OnSignOutAllDevicesButtonClick(bool rememberAccount)
        {
            SignOut(rememberAccount, true);
        }

        private void SignOut(bool rememberAccount, bool allDevices)
        {
            if (IsBusy) return;

            StartLoading();

            IServerRequest<LogOutResponseData> request = _overlay.elrerioIdService.Server.LogOut(allDevices);
            // The request goes through the overlay's server request controller before its result
            // is handled here.
            IPromise<ServerResponse<LogOutResponseData>> promise = _overlay.CreateServerRequestController(request);
            promise.Done((resp) => OnSignOutRequestCompleted(rememberAccount, resp));
        }

        private void OnSignOutRequestCompleted(bool rememberAccount, ServerResponse<LogOutResponseData> response)
        {
            // Loading ends before the result is checked, so after a failed request the user stays
            // on this screen with the buttons usable again.
            FinishLoading();

            if (response.IsTokenExpiredError())
            {
                ProcessExpiredTokenCase();
            }
            else if (!response.isError)
            {
                if (response.data != null)
                {
                    // The guest id and token in the response replace the signed-out account
                    // locally.
                    _overlay.elrerioIdService.UpdateGuestAccount(response.data.id, response.data.token);
                }

                // The email is kept with the response's recovery token only if the user asked for
                // it and data came back; otherwise it is removed. Example: rememberAccount true
                // with null data removes the email.
                if (rememberAccount && response.data != null)
                {
                    _overlay.elrerioIdService.LocalStorage.AddSavedEmail(_userResponseData.email, response.data.recoveryToken);
                }
                else
                {
                    _overlay.elrerioIdService.LocalStorage.RemoveSavedEmail(_userResponseData.email);
                }

                // This transition happens only after a successful response.
                TransitionToNotRegisteredState();
            }
        }

        private void StartLoading()
        {
            IsBusy = true;
            _window.StartSignOutLoading();
        }

        private void FinishLoading()
        {
            IsBusy = false;
            _window.FinishSignOutLoading();
        }
    }
}
