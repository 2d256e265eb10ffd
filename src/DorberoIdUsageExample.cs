/*
 * Sample integration of the SDK into a game. It installs itself as the SDK logger, initializes the
 * SDK, sets the overlay language and shows the overlay. When the overlay asks for Facebook login,
 * it uses the Facebook SDK: it logs out any existing session, initializes the SDK if needed, then
 * logs in. It reports exactly one of token, cancellation or error through the callback it
 * received. The other listener methods are left empty.
 */
using Facebook.Unity;
using System.Collections.Generic;
using BackOfficeSDK;
using UnityEngine;

public class DorberoIdUsageExample : IDorberoIdInitializationListener, IDorberoIdOverlayListener, BackOfficeSDK.ILogger
{
	public void Init()
	{
		// The logger is installed before Init, so messages produced during initialization already
		// go through it.
		DorberoId.SetLogger(this);
		DorberoId.Init(this);
	}

	public bool IsInitialized()
	{
		return DorberoId.IsInitialized;
	}

	public Account GetAccount()
	{
		return DorberoId.CurrentAccount;
	}

    public void ShowOverlay()
    {
	    UpdateOverlayLanguage();
	    DorberoId.Show(this);
	}

	#region IDorberoIdInitializationListener

	void IDorberoIdInitializationListener.OnInitialized(Account account)
	{

	}

	void IDorberoIdInitializationListener.OnInitializationFailed(Account account, string reason)
	{

	}

	#endregion

	#region IDorberoIdOverlayListener

	void IDorberoIdOverlayListener.OnOverlayClosed(Account account)
	{
		
	}

	void IDorberoIdOverlayListener.OnOverlayError(string reason)
	{
		
	}

	void IDorberoIdOverlayListener.OnFacebookLoginRequired(IFacebookTokenCallback facebookTokenCallback)
	{
		// An existing session is logged out first, so the token sent back comes from a fresh
		// login.
		if (FB.IsLoggedIn)
		{
			FB.LogOut();
		}

		if (FB.IsInitialized)
		{
			LoginToFacebook(facebookTokenCallback);
		}
		else
		{
			// Without a finished FB.Init the login call cannot run, so the login waits in the init
			// callback.
			FB.Init(() => { LoginToFacebook(facebookTokenCallback); });
		}
	}
	void IDorberoIdOverlayListener.OnFacebookUnlinked()
	{

	}

	#endregion

	#region ILogger

	void BackOfficeSDK.ILogger.LogDebug(string message)
	{
		// Every SDK message gets the same prefix so it can be filtered in the Unity console.
		Debug.LogFormat("[DORBERO ID] {0}", message);
	}

	void BackOfficeSDK.ILogger.LogError(string message)
	{
		Debug.LogErrorFormat("[DORBERO ID] {0}", message);
	}

	#endregion

	void UpdateOverlayLanguage()
	{
		string language = "en";
		if (!DorberoId.SetLanguage(language))
		{
		}
	}

	void LoginToFacebook(IFacebookTokenCallback facebookTokenCallback)
	{
		// These read permissions are requested on each login; the result callback carries the
		// overlay's callback along through the lambda.
		var permissions = new List<string>() { "public_profile", "email", "user_friends" };
		FB.LogInWithReadPermissions(permissions, result => FbAuthCallback(result, facebookTokenCallback));
	}

	void FbAuthCallback(ILoginResult result, IFacebookTokenCallback facebookTokenCallback)
	{
		// Login state is checked first, then cancellation. Any other outcome is reported as an
		// error, so the overlay always gets an answer.
		if (FB.IsLoggedIn)
		{
			facebookTokenCallback.SendToken(AccessToken.CurrentAccessToken.TokenString);
		}
		else if (result.Cancelled)
		{
			facebookTokenCallback.SendCancelled();
		}
		else
		{
			facebookTokenCallback.SendError();
		}
	}
}
