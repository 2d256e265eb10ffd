/*
 * Sends a FacebookTokenRequest as soon as it is built, and is itself the promise that yields the
 * final response. A failed response that was not cancelled opens a no-connection window that the
 * player may close. Retry there sends the request again, while close resolves with that failed
 * response. Outside the Unity editor an overlay button on the canvas lets the player cancel the
 * pending request.
 */
using UnityEngine;

namespace BackOfficeSDK
{
    internal class FacebookTokenRequestController : Promise<FacebookTokenResponse>
    {
        private readonly IWindowManager _windowManager;
        private readonly FacebookTokenRequest _request;

        public FacebookTokenRequestController(IWindowManager windowManager, FacebookTokenRequest request)
        {
            _windowManager = windowManager;
            _request = request;

            Send();
        }

        private void Send()
        {
            // Each call, including each retry, starts a fresh request promise, and only an attempt
            // that ends without a retry resolves this controller.
            FacebookTokenPromise promise = _request.Send();

            promise.Done(response =>
            {
                if (response.isError && !response.isCancelled)
                {
                    // Resolution waits on the player's choice in the no-connection window.
                    OpenNoConnectionWindow(() => Resolve(response));
                }
                else
                {
                    Resolve(response);
                }
            });

            if (!Application.isEditor)
            {
                ICanvasWindow canvas = _windowManager.Canvas;
                canvas.UpdateOverlayButtonVisibility(true);
                // A click calls SendCancelled on this attempt's promise.
                canvas.OverlayButtonClickEvent += promise.SendCancelled;

                // When the attempt completes by any path, the button is hidden and unhooked, so
                // the next retry hooks only its own promise.
                promise.Done(() =>
                {
                    canvas.UpdateOverlayButtonVisibility(false);
                    canvas.OverlayButtonClickEvent -= promise.SendCancelled;
                });
            }
        }

        private void OpenNoConnectionWindow(System.Action callback)
        {
            _windowManager.LoadWindow<INoConnectionWindow>("NoConnection").Done(window =>
            {
                // true reaches the window's SetCancelable, so the player may close the window
                // instead of retrying.
                var noConnectionWindowController = new NoConnectionWindowController(window, true);
                noConnectionWindowController.Promise.Done(callbackType =>
                {
                    if (callbackType == WindowCallbackType.Retry)
                    {
                        Send();
                    }
                    else
                    {
                        callback.Invoke();
                    }
                });
            });
        }
    }
}
