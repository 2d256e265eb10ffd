/*
 * Shared constants for the SDK: its version, server addresses, the error codes it compares
 * against, the service type names used when unlinking, and a User-Agent string built once and
 * reused.
 */
using UnityEngine;

namespace BackOfficeSDK
{
	public static class DorberoIdConstants
	{
		public const string DORBERO_ID_VERSION = "1.0.3";

		internal const string TEST_SERVER_URL = "https://id-test.dorbero.com/";
		internal const string PROD_SERVER_URL = "https://id.dorbero.com/";

		internal const int ERROR_INVALID_INPUT = 1;
		internal const int ERROR_REQUEST_EXPIRED = 2;
		internal const int ERROR_CODE_NOT_VALID = 3;
		internal const int ERROR_CODE_EXPIRED = 4;
		internal const int ERROR_APP_ID_NOT_VALID = 5;
		internal const int ERROR_FACEBOOK_TOKEN_IS_NOT_VALID = 6;
		internal const int ERROR_INVALID_OR_EXPIRED_TOKEN = 7;
		internal const int ERROR_ANOTHER_SERVICE_ACCOUNT_LINKED = 8;
		internal const int ERROR_SERVICE_ACCOUNT_ALREADY_LINKED_TO_ANOTHER_USER = 9;
        internal const int ERROR_APPLE_TOKEN_IS_NOT_VALID = 10;
		/// <summary>
		/// These strings go to UnlinkService as the service type, one for each login controller.
		/// </summary>
		internal const string SERVICE_TYPE_FACEBOOK = "facebook";
        internal const string SERVICE_TYPE_APPLE_ID = "appleid";

		static string _userAgentString = null;

		/// <summary>
		/// Built on first use and cached. For example, SDK version "1.0.3" gives "DorberoID/1.0.3
		/// BackOfficeSDK/…" followed by the back-office version and the Unity version.
		/// </summary>
		internal static string GetUserAgentString()
		{
			if (_userAgentString == null)
			{
				_userAgentString = string.Format("DorberoID/{0} BackOfficeSDK/{1} Unity/{2}", DORBERO_ID_VERSION, BackOffice.GetVersion(), Application.unityVersion);
			}
			return _userAgentString;
		}
	}
}
