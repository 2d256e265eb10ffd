namespace BackOfficeSDK
{
    public interface IFacebookTokenCallback
    {
        /// <summary>
        /// Exactly one of these three is called for each Facebook login request.
        /// </summary>
        void SendToken(string token);
        void SendCancelled();
        void SendError();
    }
}
