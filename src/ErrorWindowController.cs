/*
 * Shows an error window with the error's code and message, and resolves Promise once the player
 * closes it.
 */
namespace BackOfficeSDK
{
    internal class ErrorWindowController
    {
        private readonly IErrorWindow _errorWindow;
        private readonly Promise _promise = new Promise();

        public ErrorWindowController(IErrorWindow errorWindow, ErrorData errorData)
        {
            _errorWindow = errorWindow;

            _errorWindow.Open();
            _errorWindow.UpdateText(errorData.code, errorData.msg);
            _errorWindow.CloseButtonClickEvent += OnCloseButtonClick;
        }

        public IPromise Promise => _promise;

        private void OnCloseButtonClick()
        {
            // The handler is removed before resolving, so a further click no longer reaches it to
            // close the window or resolve the promise again.
            _errorWindow.CloseButtonClickEvent -= OnCloseButtonClick;
            _errorWindow.Close();

            _promise.Resolve();
        }
    }
}
