/*
 * Base for the overlay window states that show the shared header. Entering loads the "Header"
 * window, shows or hides its back button from IsBackButtonVisible, and wires the header's back and
 * quit buttons plus the canvas's quit and escape buttons; exiting unwires them. Subclasses set
 * IsBusy while a request runs, and quit is ignored while it is set. Unlike OverlayState,
 * OnExitState here does not resolve the exit promise, so each subclass resolves it itself.
 */
namespace BackOfficeSDK
{
    internal abstract class BaseWindowState : OverlayState
    {
        private IHeaderWindow _header;

        protected BaseWindowState()
        {
        }

        /// <summary>
        /// Subclasses set this around server and auth requests, and handlers check it to drop
        /// clicks until the reply arrives.
        /// </summary>
        protected bool IsBusy { get; set; }

        public override void OnEnterState(OverlayController overlay)
        {
            base.OnEnterState(overlay);

            _overlay.CurrentWindowManager.LoadWindow<IHeaderWindow>("Header").Done(header =>
            {
                _header = header;
                _header.Open();
                _header.BackButtonClickEvent += OnBackButtonClick;
                _header.QuitButtonClickEvent += OnQuitButtonClick;

                // Canvas events are hooked with the header, so quit and escape cannot exit the
                // state before the header is there to unhook in OnExitState.
                _overlay.CurrentWindowManager.Canvas.QuitButtonClickEvent += OnQuitButtonClick;
                _overlay.CurrentWindowManager.Canvas.EscapeButtonClickEvent += OnEscapeButtonClick;

                // Visibility is decided once per entry, so an answer that depends on storage, such
                // as the saved e-mail count, reflects storage at entry time.
                if(IsBackButtonVisible())
                {
                    _header.ShowBackButton();
                }
                else
                {
                    _header.HideBackButton();
                }
            });
        }

        public override void OnExitState()
        {
            _header.BackButtonClickEvent -= OnBackButtonClick;
            _header.QuitButtonClickEvent -= OnQuitButtonClick;

            _overlay.CurrentWindowManager.Canvas.QuitButtonClickEvent -= OnQuitButtonClick;
            _overlay.CurrentWindowManager.Canvas.EscapeButtonClickEvent -= OnEscapeButtonClick;
        }

        protected virtual bool IsBackButtonVisible()
        {
            return false;
        }

        /// <summary>
        /// The default does nothing. With IsBackButtonVisible false the button is hidden and escape
        /// goes to quit instead.
        /// </summary>
        protected virtual void OnBackButtonClick()
        {
        }

        /// <summary>
        /// Goes through LoadWindow's promise instead of _header, so it does not depend on _header
        /// having been set by the entry callback.
        /// </summary>
        protected void UpdateEmail(string email)
        {
            _overlay.CurrentWindowManager.LoadWindow<IHeaderWindow>("Header").Done(header =>
            {
                header.UpdateEmail(email);
            });
        }

        protected void HideEmail()
        {
            _overlay.CurrentWindowManager.LoadWindow<IHeaderWindow>("Header").Done(header =>
            {
                header.HideEmail();
            });
        }

        private void OnQuitButtonClick()
        {
            if (IsBusy)
            {
                return;
            }

            // The header is closed first because both branches leave the window states behind.
            _overlay.CurrentWindowManager.LoadWindow("Header").Done(header => header.Close());

            // With no account at all, ReinitState obtains one from the server before the overlay
            // closes. Otherwise the overlay closes at once and the listener receives the current
            // account.
            if (_overlay.elrerioIdService.Account == null)
            {
                _overlay.Transition(new ReinitState());
            }
            else
            {
                _overlay.Close();
            }
        }

        private void OnEscapeButtonClick()
        {
            // Escape follows the back button when it is shown and acts as quit otherwise, so the
            // busy checks of both handlers still apply.
            if (IsBackButtonVisible())
            {
                OnBackButtonClick();
            }
            else
            {
                OnQuitButtonClick();
            }
        }
    }
}
