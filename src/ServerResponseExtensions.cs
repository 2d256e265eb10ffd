/*
 * True only when a client error exists and its code is TokenExpired; any other case gives false.
 */
namespace BackOfficeSDK
{
    internal static class ServerResponseExtensions
    {
	    public static bool IsTokenExpiredError<T>(this ServerResponse<T> response)
	    {
		    return response.internalClientError != null && response.internalClientError.code == ErrorCode.TokenExpired;
	    }
    }
}
