// Stand-in for the Facebook plugin's login (Facebook.Unity): the login dialog logs in with the
// token in the setting FACEBOOK_ACCESS_TOKEN, read at login time; an empty or missing one is the
// player cancelling the dialog. Callbacks run at once.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void Init(Action onInitComplete)
		{
			IsInitialized = true;
			onInitComplete?.Invoke();
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<ILoginResult> callback)
		{
			if (!IsInitialized)
			{
				throw new InvalidOperationException("FB.Init has not been called");
			}
			var token = Environment.GetEnvironmentVariable("FACEBOOK_ACCESS_TOKEN");
			var cancelled = string.IsNullOrEmpty(token);
			AccessToken.CurrentAccessToken = cancelled ? null : new AccessToken(token);
			callback?.Invoke(new LoginResult(cancelled));
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}

		class LoginResult : ILoginResult
		{
			public LoginResult(bool cancelled)
			{
				Cancelled = cancelled;
			}

			public bool Cancelled { get; }
		}
	}

	public interface ILoginResult
	{
		bool Cancelled { get; }
	}

	public class AccessToken
	{
		internal AccessToken(string tokenString)
		{
			TokenString = tokenString;
		}

		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; }
	}
}
