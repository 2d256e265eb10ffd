/*
 * First state after the overlay opens: it shows the loading screen and picks where to go. For a
 * registered account, GetMyUser checks the token once the screen's open animation ends. The reply
 * leads to the main window, to the not-registered path if the token expired, or to closing the
 * overlay with a network error. For an unregistered account, a saved code request in storage
 * resumes code entry; otherwise the player goes to account selection or login.
 */
namespace BackOfficeSDK
{
    internal class LoadingScreenState : OverlayState
    {
        private IWindow _loadingScreen;

        public LoadingScreenState()
        {
        }

        public override void OnEnterState(OverlayController overlay)
        {
            base.OnEnterState(overlay);

            _overlay.CurrentWindowManager.LoadWindow("LoadingScreen").Done(window =>
            {
                _loadingScreen = window;

                _loadingScreen.Open();
                MoveNextState();
            });
        }

        public override void OnExitState()
        {
            _loadingScreen.Close();
            // Exit completes only after the loading screen's disable promise, so the next state
            // enters once the screen is gone.
            _loadingScreen.GetDisablePromise().Done(_exitPromise.Resolve);
        }

        private void MoveNextState()
        {
            if (_overlay.elrerioIdService.Account.isRegistered)
            {
                MoveNextStateRegistered();
            }
            else
            {
                MoveNextStateNotRegistered();
            }
        }

        private void MoveNextStateRegistered()
        {
            string token = _overlay.elrerioIdService.Account.token;
            IServerRequest<UserResponseData> request = _overlay.elrerioIdService.Server.GetMyUser(token);

            // The request is built now but sent only when the open animation has finished.
            _loadingScreen.GetOpenAnimationPromise().Done(() =>
            {
                IPromise<ServerResponse<UserResponseData>> myUserRequestController = _overlay.CreateServerRequestController(request);
                myUserRequestController.Done(OnMyUserRequestCompleted);
            });
        }

        private void MoveNextStateNotRegistered()
        {
            SavedCodeRequest savedCodeRequest = _overlay.elrerioIdService.LocalStorage.GetCodeRequest();
            // LoginWithEmailWindowState saves this after a successful e-mail submit, and code
            // entry removes it when it ends, so a non-null value means a code was requested but
            // not yet used.
            if (savedCodeRequest != null)
            {
                _overlay.Transition(new CodeEnteringWindowState(savedCodeRequest.email, savedCodeRequest.requestId, savedCodeRequest.linkToken));
            }
            else
            {
                TransitionToNotRegisteredState();
            }
        }

        private void OnMyUserRequestCompleted(ServerResponse<UserResponseData> response)
        {
            if (response.IsTokenExpiredError())
            {
                // The stored account is removed before the player is routed to saved accounts or
                // login.
                ProcessExpiredTokenCase();
            }
            else if (response.isError)
            {
                ForceQuit();
            }
            else
            {
                _overlay.Transition(new MainWindowState(response.data));
            }
        }

        private void ForceQuit()
        {
            // The loading screen is force-closed, then the overlay is hidden and the listener gets
            // the no-connection error.
            _loadingScreen.ForceClose();
            _overlay.CloseDueNetworkError();
        }
    }
}
