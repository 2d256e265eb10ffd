/*
 * Asks the host app for a Facebook token. Send creates a promise, hands it to the overlay listener
 * as its callback and returns it. The listener answers through SendToken, SendCancelled or
 * SendError, which resolve the promise with a success, cancelled or error response.
 */
namespace BackOfficeSDK
{
    internal class FacebookTokenPromise : Promise<FacebookTokenResponse>, IFacebookTokenCallback
    {
        public void SendToken(string token)
        {
            Resolve(FacebookTokenResponse.CreateSuccessfulResponse(token));
        }

        public void SendCancelled()
        {
            Resolve(FacebookTokenResponse.CreateCancelledResponse());
        }

        public void SendError()
        {
            Resolve(FacebookTokenResponse.CreateErrorResponse());
        }
    }

    internal class FacebookTokenRequest
    {
        private readonly IDorberoIdOverlayListener _overlayListener;

        public FacebookTokenRequest(IDorberoIdOverlayListener overlayListener)
        {
            _overlayListener = overlayListener;
        }
        
        public FacebookTokenPromise Send()
        {
            var promise = new FacebookTokenPromise();
            
            _overlayListener.OnFacebookLoginRequired(promise);

            return promise;
        }
    }
}
