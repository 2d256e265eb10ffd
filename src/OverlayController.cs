/*
 * Drives the overlay as a whole and serves as the context every state works through. Show picks
 * the current window manager, opens the canvas and starts an OverlayNavigation at
 * LoadingScreenState. States then call Transition, reach the service through elrerioIdService, and
 * create request controllers bound to CurrentWindowManager. Close and CloseDueNetworkError both
 * stop navigation and close the canvas, then report to the listener given to Show.
 */
namespace BackOfficeSDK
{
    internal class OverlayController
    {
        public readonly DorberoIdService elrerioIdService;
        private readonly ICanvasManager _canvasManager;
        private OverlayNavigation _navigation;
        private IDorberoIdOverlayListener _overlayListener;

        public OverlayController(DorberoIdService elrerioIdService, ICanvasManager canvasManager)
        {
            this.elrerioIdService = elrerioIdService;
            _canvasManager = canvasManager;
        }

        public IWindowManager CurrentWindowManager { get; private set; }

        public void Show(IDorberoIdOverlayListener overlayListener)
        {
            // A non-null navigation means the overlay is already showing, so repeated Show calls
            // are ignored; Hide clears it so a later Show works again.
            if (_navigation == null)
            {
                _overlayListener = overlayListener;

                // The window manager is fixed for this showing, and the states and request
                // controllers use it until Hide.
                CurrentWindowManager = _canvasManager.GetCurrentWindowManager();
                _navigation = new OverlayNavigation(this);

                CurrentWindowManager.LoadCanvas().Done(canvas =>
                {
                    canvas.Open();

                    _navigation.Start(new LoadingScreenState());
                });
            }
        }

        public void Transition(IOverlayState nextState)
        {
            _navigation.Transition(nextState);
        }

        public void Close()
        {
            Hide();

            if (_overlayListener != null)
            {
                // The listener receives whatever account the service holds once the states have
                // run, such as one stored by ReinitState.
                _overlayListener.OnOverlayClosed(elrerioIdService.Account);
            }
        }

        public void CloseDueNetworkError()
        {
            Hide();

            if (_overlayListener != null)
            {
                _overlayListener.OnOverlayError("No connection error");
            }
        }

        public IPromise<ServerResponse<T>> CreateServerRequestController<T>(IServerRequest<T> request)
        {
            // The third argument, true here, is the only difference from the NonCancelable
            // variant, which passes false.
            return new ServerRequestController<T>(CurrentWindowManager, request, true);
        }

        public IPromise<ServerResponse<T>> CreateServerRequestControllerNonCancelable<T>(IServerRequest<T> request)
        {
            return new ServerRequestController<T>(CurrentWindowManager, request, false);
        }

        public IPromise<FacebookTokenResponse> CreateFacebookTokenRequestController()
        {
            FacebookTokenRequest request = new FacebookTokenRequest(_overlayListener);
            return new FacebookTokenRequestController(CurrentWindowManager, request);
        }

        public IPromise<AppleSignInResponse> CreateAppleSignInRequestController()
        {
            return new AppleSignInRequestController(CurrentWindowManager, elrerioIdService.appleSignInService);
        }

        public void OnFacebookUnlinked()
        {
            if (_overlayListener != null)
            {
                _overlayListener.OnFacebookUnlinked();
            }
        }

        public bool ShouldLoginScreenBeSplitted()
        {
            // Apple sign-in adds a second authentication option, so the count is 2 when it is
            // supported and 1 otherwise. The window manager decides from that count whether to
            // split the login screen.
            int authenticationOptionsCount = elrerioIdService.appleSignInService.IsSupported() 
                ? 2 
                : 1;

            return CurrentWindowManager.ShouldLoginScreenBeSplitted(authenticationOptionsCount);
        }

        private void Hide()
        {
            // Stopping runs the current state's OnExitState before the navigation is dropped.
            _navigation.Stop();
            _navigation = null;

            CurrentWindowManager.Canvas.Close();
        }
    }
}
