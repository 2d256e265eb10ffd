/*
 * Builds the remote configs User-Agent string from this module's version, the SDK version and the
 * Unity version on first use, then returns the cached text.
 */
using UnityEngine;

namespace BackOfficeSDK
{
	public static class RemoteConfigsConstants
	{
		public const string REMOTE_CONFIGS_VERSION = "1.0.1";

		static string _userAgentString = null;

		internal static string GetUserAgentString()
		{
			if (_userAgentString == null)
			{
				_userAgentString = string.Format("RemoteConfigs/{0} BackOfficeSDK/{1} Unity/{2}", REMOTE_CONFIGS_VERSION, BackOffice.GetVersion(), Application.unityVersion);
			}
			return _userAgentString;
		}
	}
}
