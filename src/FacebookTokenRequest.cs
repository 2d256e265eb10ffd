namespace BackOfficeSDK
{
    internal class FacebookTokenPromise : Promise<FacebookTokenResponse>, IFacebookTokenCallback
    {
        public void SendToken(string token)
        {
            var response = FacebookTokenResponse.CreateSuccessfulResponse(token);
            Resolve(response);
        }

        public void SendCancelled()
        {
            var response = FacebookTokenResponse.CreateCancelledResponse();
            Resolve(response);
        }

        public void SendError()
        {
            var response = FacebookTokenResponse.CreateErrorResponse();
            Resolve(response);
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
