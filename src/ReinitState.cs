/*
 * Used when the player quits with no account. It shows the loading screen and asks the server to
 * Init until a reply succeeds. It then stores the returned registered or guest account and closes
 * the overlay, so the listener receives that account.
 */
namespace BackOfficeSDK
{
    internal class ReinitState : OverlayState
    {
        private IWindow _loadingScreen;

        public ReinitState()
        {
        }

        public override void OnEnterState(OverlayController overlay)
        {
            base.OnEnterState(overlay);

            _overlay.CurrentWindowManager.LoadWindow("LoadingScreen").Done(window =>
            {
                _loadingScreen = window;

                _loadingScreen.Open();
                ReInit();
            });
        }

        public override void OnExitState()
        {
            _loadingScreen.Close();
            _loadingScreen.GetDisablePromise().Done(_exitPromise.Resolve);
        }

        private void ReInit()
        {
            IServerRequest<InitResponseData> request = _overlay.elrerioIdService.Server.Init();
            // Uses the NonCancelable variant, which passes false instead of true to the request
            // controller.
            IPromise<ServerResponse<InitResponseData>> controller = _overlay.CreateServerRequestControllerNonCancelable(request);
            controller.Done(OnInit);
        }

        private void OnInit(ServerResponse<InitResponseData> response)
        {
            if (response.isError)
            {
                // Any error sends Init again, and the overlay stays on the loading screen until
                // one succeeds.
                ReInit();
            }
            else
            {
                if (response.data.isRegistered)
                {
                    _overlay.elrerioIdService.UpdateRegisteredAccount(response.data.id, response.data.token);
                }
                else
                {
                    _overlay.elrerioIdService.UpdateGuestAccount(response.data.id, response.data.token);
                }

                // Close hides the overlay, which stops navigation and so runs this state's
                // OnExitState to close the loading screen.
                _overlay.Close();
            }
        }
    }
}
