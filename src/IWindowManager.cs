/*
 * Declares promise-based loading of the canvas and of windows by key, and the login-screen split
 * check.
 */
namespace BackOfficeSDK
{
    internal interface IWindowManager
    {
        ICanvasWindow Canvas { get; }

        IPromise<ICanvasWindow> LoadCanvas();
        IPromise<IWindow> LoadWindow(string key);
        IPromise<T> LoadWindow<T>(string key);
        bool ShouldLoginScreenBeSplitted(int authButtonsCount);
    }
}
