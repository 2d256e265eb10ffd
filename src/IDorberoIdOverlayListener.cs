namespace BackOfficeSDK
{
    public interface IDorberoIdOverlayListener
    {
        void OnOverlayClosed(Account account);
        void OnOverlayError(string reason);

        /// <summary>
        /// The game runs its own Facebook login and answers through the callback exactly once.
        /// </summary>
        void OnFacebookLoginRequired(IFacebookTokenCallback facebookTokenCallback);
        void OnFacebookUnlinked();
    }
}
