/*
 * Shows the saved accounts and lets the player resume one, forget one or add another. On entry it
 * fills the "ConnectedAccount" window from LocalStorage's saved e-mails. Picking one fetches the
 * user with that e-mail's saved token, and the reply leads to the main window, to re-entering the
 * e-mail, or to staying on this screen. Removing the last saved e-mail, or choosing to connect
 * another account, hands off to the login state that OverlayState picks. IsBusy, shared with
 * BaseWindowState, blocks every button while a user request is pending.
 */
namespace BackOfficeSDK
{
    internal class AccountSelectionWindowState : BaseWindowState
    {
        private IAccountSelectionWindow _window;

        public AccountSelectionWindowState()
        {
        }

        public override void OnEnterState(OverlayController overlay)
        {
            base.OnEnterState(overlay);
            _overlay.CurrentWindowManager.LoadWindow<IAccountSelectionWindow>("ConnectedAccount").Done(window =>
            {
                _window = window;

                _window.Open();
                _window.SelectAccountButtonClickEvent += OnSelectAccountButtonClick;
                _window.RemoveAccountButtonClickEvent += OnRemoveAccountButtonClick;
                _window.ConnectAccountButtonClickEvent += OnConnectAccountButtonClick;

                // The count is read again on every pass, and index i runs from 0 to count-1,
                // giving one row per saved e-mail.
                for(int i = 0; i < _overlay.elrerioIdService.LocalStorage.GetSavedEmailsCount(); i++)
                {
                    string email = _overlay.elrerioIdService.LocalStorage.GetSavedEmail(i);
                    _window.AddSavedAccount(email);
                }
            });

            // No account is signed in on this screen, so the header's e-mail field is hidden.
            HideEmail();
        }

        public override void OnExitState()
        {
            _window.SelectAccountButtonClickEvent -= OnSelectAccountButtonClick;
            _window.RemoveAccountButtonClickEvent -= OnRemoveAccountButtonClick;
            _window.ConnectAccountButtonClickEvent -= OnConnectAccountButtonClick;

            _window.Close();
            base.OnExitState();
            _exitPromise.Resolve();
        }

        private void OnSelectAccountButtonClick(string email)
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            _window.StartAccountLoading(email);

            // The saved token for that e-mail is what GetMyUser authenticates with, so neither an
            // e-mail nor a code is asked for here.
            string emailToken = _overlay.elrerioIdService.LocalStorage.GetSavedEmailToken(email);
            IServerRequest<UserResponseData> myUserRequest = _overlay.elrerioIdService.Server.GetMyUser(emailToken);
            IPromise<ServerResponse<UserResponseData>> myUserRequestController = _overlay.CreateServerRequestController(myUserRequest);
            myUserRequestController.Done(resp => OnMyUserRequestCompleted(email, resp));
        }

        private void OnRemoveAccountButtonClick(string email)
        {
            if (IsBusy)
            {
                return;
            }

            _overlay.elrerioIdService.LocalStorage.RemoveSavedEmail(email);

            // Storage is checked after the removal. With two saved e-mails, removing one leaves 1
            // and only the row goes; removing the last leaves 0 and a login screen replaces the
            // window.
            if(_overlay.elrerioIdService.LocalStorage.GetSavedEmailsCount() > 0)
            {
                _window.RemoveSavedAccount(email);
            }
            else
            {
                TransitionToLoginState();
            }
        }

        private void OnConnectAccountButtonClick()
        {
            if (IsBusy)
            {
                return;
            }

            TransitionToLoginState();
        }

        private void OnMyUserRequestCompleted(string email, ServerResponse<UserResponseData> response)
        {
            IsBusy = false;

            // An expired token makes the saved entry useless, so it is dropped and the player
            // re-enters the same e-mail, prefilled, with no link token.
            if (response.IsTokenExpiredError())
            {
                _overlay.elrerioIdService.LocalStorage.RemoveSavedEmail(email);
                _overlay.Transition(new LoginWithEmailWindowState(email, null));
            }
            else if (response.isError)
            {
                // Any other error only stops the row's loading indicator, leaving the list usable
                // for another try.
                _window.FinishAccountLoading(email);
            }
            else
            {
                // Success records this user as the registered account before the main window opens
                // with the fetched data.
                _overlay.elrerioIdService.UpdateRegisteredAccount(response.data.id, response.data.token);
                _overlay.Transition(new MainWindowState(response.data));
            }
        }
    }
}
