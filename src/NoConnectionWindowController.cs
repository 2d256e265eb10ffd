/*
 * Shows a no-connection window and reports the player's choice through Promise as Retry or Close.
 * The cancelable flag reaches the window before the buttons are wired. Whichever button is pressed
 * first closes the window and unhooks both handlers, so the promise gets a single answer per
 * window.
 */
namespace BackOfficeSDK
{
    internal class NoConnectionWindowController
    {
        private readonly INoConnectionWindow _noConnectionWindow;
        private readonly Promise<WindowCallbackType> _promise = new Promise<WindowCallbackType>();

        public NoConnectionWindowController(INoConnectionWindow noConnectionWindow, bool cancelable)
        {
            _noConnectionWindow = noConnectionWindow;

            _noConnectionWindow.Open();
            _noConnectionWindow.SetCancelable(cancelable);
            _noConnectionWindow.RetryButtonClickEvent += OnRetryButtonClick;
            _noConnectionWindow.CloseButtonClickEvent += OnCloseButtonClick;
        }

        public IPromise<WindowCallbackType> Promise => _promise;

        private void OnRetryButtonClick()
        {
            CloseWindow();

            _promise.Resolve(WindowCallbackType.Retry);
        }

        private void OnCloseButtonClick()
        {
            CloseWindow();

            _promise.Resolve(WindowCallbackType.Close);
        }

        /// <summary>
        /// Both handlers are removed before closing, so a late click on the other button no longer
        /// reaches a handler that would resolve the promise again.
        /// </summary>
        private void CloseWindow()
        {
            _noConnectionWindow.RetryButtonClickEvent -= OnRetryButtonClick;
            _noConnectionWindow.CloseButtonClickEvent -= OnCloseButtonClick;

            _noConnectionWindow.Close();
        }
    }
}
