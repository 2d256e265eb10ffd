/*
 * Handles entry of the code for a pending e-mail login request. The request id and optional link
 * token come from LoginWithEmailWindowState or from a code request that LoadingScreenState found
 * in storage, and submitting sends the code with that id. Success registers the account, opens the
 * successful-connection state and deletes the saved request. An expired request or code, cancel or
 * back returns to e-mail entry and also deletes it, so a later start will not resume this screen.
 */
namespace BackOfficeSDK
{
    internal class CodeEnteringWindowState : BaseWindowState
    {
        private readonly string _email;
        /// <summary>
        /// Server id of the code request; SubmitCode pairs it with the typed code.
        /// </summary>
        private readonly string _requestId;
        /// <summary>
        /// Carried through unchanged so that returning to e-mail entry keeps the pending link; it
        /// may be null.
        /// </summary>
        private readonly string _facebookLinkToken;
        private ICodeEnteringWindow _window;

        public CodeEnteringWindowState(string email, string requestId, string facebookLinkToken)
        {
            _email = email;
            _requestId = requestId;
            _facebookLinkToken = facebookLinkToken;
        }

        public override void OnEnterState(OverlayController overlay)
        {
            base.OnEnterState(overlay);

            _overlay.CurrentWindowManager.LoadWindow<ICodeEnteringWindow>("CodeEntering").Done(window =>
            {
                _window = window;

                _window.Open();
                // The window's cancel button reuses the header's back handler, so both share the
                // busy check and the same return path.
                _window.CancelButtonClickEvent += OnBackButtonClick;
                _window.SubmitCodeButtonClickEvent += OnSubmitCodeButtonClick;
                _window.UpdateEmail(_email);

            });
        }

        public override void OnExitState()
        {
            _window.CancelButtonClickEvent -= OnBackButtonClick;
            _window.SubmitCodeButtonClickEvent -= OnSubmitCodeButtonClick;

            _window.Close();

            base.OnExitState();
            _exitPromise.Resolve();
        }

        /// <summary>
        /// Always true, so escape here means back rather than quit.
        /// </summary>
        protected override bool IsBackButtonVisible()
        {
            return true;
        }

        protected override void OnBackButtonClick()
        {
            if (IsBusy)
            {
                return;
            }

            TransitionToPreviousWindowState();
        }

        private void OnSubmitCodeButtonClick(uint code)
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            _window.StartCodeSubmitLoading();

            IServerRequest<UserResponseData> request = _overlay.elrerioIdService.Server.SubmitCode(_requestId, code);
            IPromise<ServerResponse<UserResponseData>> submitRequestController = _overlay.CreateServerRequestController(request);
            submitRequestController.Done(OnSubmitCodeRequestCompleted);
        }

        private void OnSubmitCodeRequestCompleted(ServerResponse<UserResponseData> response)
        {
            IsBusy = false;
            // Loading ends before the reply is examined, so the button is usable again in every
            // branch that keeps this window open.
            _window.FinishCodeSubmitLoading();

            // An expired request or code sends the player back to e-mail entry; other internal
            // errors leave this window open.
            if (response.internalClientError != null)
            {
                int internalErrorCode = response.internalClientError.code;
                if (internalErrorCode == DorberoIdConstants.ERROR_REQUEST_EXPIRED || internalErrorCode == DorberoIdConstants.ERROR_CODE_EXPIRED)
                {
                    TransitionToPreviousWindowState();
                }
            }
            else if (!response.isError)
            {
                // This runs only when there is no internal client error and no error flag. An
                // error without an internal client error matches neither branch and keeps the
                // window open for another code.
                _overlay.elrerioIdService.UpdateRegisteredAccount(response.data.id, response.data.token);
                _overlay.Transition(new SuccessfulConnectionWindowState(response.data));

                RemoveSavedCodeRequest();
            }
        }

        private void TransitionToPreviousWindowState()
        {
            // Returns to the e-mail form prefilled with the same address and link token.
            _overlay.Transition(new LoginWithEmailWindowState(_email, _facebookLinkToken));
            // Without this, LoadingScreenState would find the request in storage on the next start
            // and reopen code entry for it.
            RemoveSavedCodeRequest();
        }

        private void RemoveSavedCodeRequest()
        {
            _overlay.elrerioIdService.LocalStorage.RemoveCodeRequest();
        }
    }
}
