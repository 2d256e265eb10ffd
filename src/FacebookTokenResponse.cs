/*
 * Read-only result of a Facebook token request, built only through its three factory methods.
 */
namespace BackOfficeSDK
{
    internal class FacebookTokenResponse
    {
        public readonly string token;
        public readonly bool isError;
        public readonly bool isCancelled;

        /// <summary>
        /// Both failure kinds go through this constructor, so a cancelled response also has isError
        /// set to true; check isCancelled to tell a cancel from a real error. A success sets only
        /// token and leaves both flags false.
        /// </summary>
        private FacebookTokenResponse(bool isCancelled)
        {
            this.isError = true;
            this.isCancelled = isCancelled;
        }

        private FacebookTokenResponse(string token)
        {
            this.token = token;
        }
        
        public static FacebookTokenResponse CreateErrorResponse()
        {
            return new FacebookTokenResponse(false);
        }

        public static FacebookTokenResponse CreateCancelledResponse()
        {
            return new FacebookTokenResponse(true);
        }

        public static FacebookTokenResponse CreateSuccessfulResponse(string token)
        {
            return new FacebookTokenResponse(token);
        }
    }
}
