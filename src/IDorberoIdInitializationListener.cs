namespace BackOfficeSDK
{
    public interface IDorberoIdInitializationListener
    {
        void OnInitialized(Account account);

        /// <summary>
        /// The account is whatever the service holds at that moment, possibly null.
        /// </summary>
        void OnInitializationFailed(Account account, string reason);
    }
}
