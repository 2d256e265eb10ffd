/*
 * Wraps a server request with the SDK's failure windows and resolves its own promise with the
 * final response. The constructor sends the request at once. On a client-side error the error
 * window opens, and on a failed request the no-connection window opens; in both cases the promise
 * resolves only after the user dismisses the window. Retry in the no-connection window sends the
 * same request again without resolving.
 */
using System;

namespace BackOfficeSDK
{
    internal class ServerRequestController<T> : Promise<ServerResponse<T>>
    {
        private readonly IWindowManager _windowManager;
        private readonly IServerRequest<T> _serverRequest;
        private readonly bool _cancelable;

        public ServerRequestController(
            IWindowManager windowManager,
            IServerRequest<T> serverRequest,
            bool cancelable)
        {
            _windowManager = windowManager;
            _serverRequest = serverRequest;
            _cancelable = cancelable;

            Send();
        }

        private void Send()
        {
            var sendPromise = _serverRequest.Send();

            sendPromise.Done((response) =>
            {
                // internalClientError is checked before isError, so a response that carries both
                // shows only the error window.
                if (response.internalClientError != null)
                {
                    OpenErrorWindow(response.internalClientError, () =>
                    {
                        Resolve(response);
                    });
                }
                else if (response.isError)
                {
                    OpenNoConnectionWindow(() =>
                    {
                        Resolve(response);
                    });
                }
                else
                {
                    Resolve(response);
                }
            });
        }

        private void OpenErrorWindow(ErrorData errorData, Action callback)
        {
            _windowManager.LoadWindow<IErrorWindow>("ErrorWindow").Done((window) =>
            {
                var controller = new ErrorWindowController(window, errorData);
                controller.Promise.Done(callback);
            });
        }

        private void OpenNoConnectionWindow(Action callback)
        {
            _windowManager.LoadWindow<INoConnectionWindow>("NoConnection").Done((window) =>
            {
                var controller = new NoConnectionWindowController(window, _cancelable);

                controller.Promise.Done((callbackType) =>
                {
                    if (callbackType == WindowCallbackType.Retry)
                    {
                        // Retry calls Send again with the same request object and can repeat any
                        // number of times; only the final outcome resolves the promise.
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
