/*
 * Shows a success window after a connection. When the user accepts, it moves to the main window
 * with the same user data. The accept handler is attached when the window loads, and on exit it is
 * detached before the window closes and the exit promise resolves.
 */
namespace BackOfficeSDK
{
    internal class SuccessfulConnectionWindowState : BaseWindowState
    {
        private readonly UserResponseData _userResponseData;

        private ISuccessfulConnectionWindow _window;

        public SuccessfulConnectionWindowState(UserResponseData userResponseData)
        {
            _userResponseData = userResponseData;
        }

        public override void OnEnterState(OverlayController overlay)
        {
            base.OnEnterState(overlay);

            _overlay.CurrentWindowManager.LoadWindow<ISuccessfulConnectionWindow>("SuccessfulConnection").Done(OnLoad);

            void OnLoad(ISuccessfulConnectionWindow window)
            {
                _window = window;
                _window.Open();
                _window.AcceptButtonClickEvent += OnAcceptButtonClick;
            }
        }

        public override void OnExitState()
        {
            _window.AcceptButtonClickEvent -= OnAcceptButtonClick;
            _window.Close();

            base.OnExitState();
            _exitPromise.Resolve();
        }

        private void OnAcceptButtonClick()
        {
            // Accept has no busy check, because this state starts no requests.
            _overlay.Transition(new MainWindowState(_userResponseData));
        }
    }
}
