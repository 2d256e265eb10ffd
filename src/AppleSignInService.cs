/*
 * Wraps the Apple authentication plugin so the rest of the SDK sees one promise per login.
 * AppleSignInService builds the manager only when Apple auth is enabled in settings and the
 * platform supports it, and attaches a disabled updater component. Each AppleSignInRequest enables
 * the updater while it waits, so the manager is pumped every frame, and disables it again once
 * resolved. Success and failure both resolve with an AppleSignInResponse, so callers branch on
 * isError instead of handling a rejection.
 */
using System;
using AppleAuth;
using AppleAuth.Enums;
using AppleAuth.Interfaces;
using AppleAuth.IOS.NativeMessages;
using UnityEngine;

namespace BackOfficeSDK
{
	internal class AppleSignInResponse
	{
		public readonly string token;
		public readonly bool isError;

		/// <summary>
		/// The error form leaves token null and sets isError; the success form leaves isError
		/// false.
		/// </summary>
		private AppleSignInResponse()
		{
			isError = true;
		}

		private AppleSignInResponse(string token)
		{
			this.token = token;
		}

		public static AppleSignInResponse CreateErrorResponse()
		{
			return new AppleSignInResponse();
		}

		public static AppleSignInResponse CreateSuccessfulResponse(string token)
		{
			return new AppleSignInResponse(token);
		}
	}

	internal class AppleAuthManagerUpdater : MonoBehaviour
	{
		public IAppleAuthManager appleAuthManager;

		/// <summary>
		/// Unity calls Update only while the component is enabled, so the manager is pumped only
		/// during an active request.
		/// </summary>
		private void Update()
		{
			if (appleAuthManager != null)
			{
				appleAuthManager.Update();
			}
		}
	}

    internal class AppleSignInRequest : Promise<AppleSignInResponse>
    {
	    public AppleSignInRequest(IAppleAuthManager appleAuthManager, AppleAuthManagerUpdater updater)
	    {
		    // The updater must run before the login call so the plugin's callbacks can be
		    // delivered; the Done callback turns it off again once the request resolves.
		    updater.enabled = true;
		    var args = new AppleAuthLoginArgs(LoginOptions.IncludeEmail);
		    appleAuthManager.LoginWithAppleId(args, OnLoginSuccess, OnLoginError);
		    Done(() => { updater.enabled = false; });
	    }

	    private void OnLoginSuccess(ICredential credential)
	    {
		    LogReceivedCredentials(credential);

		    // Success needs an Apple ID credential with a non-null authorization code. A password
		    // credential or a missing code resolves with an error response even though the plugin
		    // reported success.
		    string authorizationCode = null;
		    var appleIdCredential = credential as IAppleIDCredential;
		    if (appleIdCredential != null)
		    {
			    var tokenBytes = appleIdCredential.AuthorizationCode;
			    if (tokenBytes != null)
			    {
				    // The authorization code arrives as bytes and is decoded as UTF-8 text before
				    // being sent on as the token.
				    authorizationCode = System.Text.Encoding.UTF8.GetString(tokenBytes);
			    }
		    }

		    if (authorizationCode != null)
		    {
			    Resolve(AppleSignInResponse.CreateSuccessfulResponse(authorizationCode));
		    }
		    else
		    {
			    Resolve(AppleSignInResponse.CreateErrorResponse());
		    }
	    }

	    /// <summary>
	    /// Plugin errors are logged and turned into an error response, so the promise still
	    /// resolves.
	    /// </summary>
	    private void OnLoginError(IAppleError error)
	    {
		    LogReceivedError(error);
		    Resolve(AppleSignInResponse.CreateErrorResponse());
	    }

	    private void LogReceivedCredentials(ICredential credential)
	    {
		    // Logging runs only when the debug switch is on; the Apple ID branch also writes the
		    // email and real-user status.
		    if (DorberoIdDebug.IsEnabled())
		    {
			    var appleIdCredential = credential as IAppleIDCredential;
			    var passwordCredential = credential as IPasswordCredential;
			    if (appleIdCredential != null)
			    {
				    var email = appleIdCredential.Email;
				    var realUserStatus = appleIdCredential.RealUserStatus;
				    var message = $"AppleSignIn Success User: {credential.User} Email: {email} Status: {realUserStatus}";
				    DorberoIdDebug.LogDebug(message);
			    }
			    else if (passwordCredential != null)
			    {
				    var message = $"AppleSignIn Success User: {credential.User}";
				    DorberoIdDebug.LogDebug(message);
			    }
			    else
			    {
				    var message = $"AppleSignIn Success User: {credential.User}";
				    DorberoIdDebug.LogDebug(message);
			    }
		    }
	    }

	    private void LogReceivedError(IAppleError error)
	    {
		    if (DorberoIdDebug.IsEnabled())
		    {
			    var message = $"AppleSignIn Error Code: {error.Code} Reason: {error.LocalizedFailureReason} Description: {error.LocalizedDescription}";
			    DorberoIdDebug.LogError(message);
		    }
	    }
    }

    internal class AppleSignInService : IAppleSignInService
	{
		private readonly IAppleAuthManager _appleAuthManager;
		private readonly AppleAuthManagerUpdater _updater;

		public AppleSignInService()
		{
			// Both conditions must hold, otherwise _appleAuthManager stays null and IsSupported
			// reports false.
			if (DorberoSettings.Instance.IsAppleAuthEnabled && AppleAuthManager.IsCurrentPlatformSupported)
			{
				var deserializer = new PayloadDeserializer();
				_appleAuthManager = new AppleAuthManager(deserializer);

				// The updater lives on the SDK's singleton game object and starts disabled, so
				// nothing runs per frame until a login begins.
				_updater = DorberoIdUnityComponent.Instance.gameObject.AddComponent<AppleAuthManagerUpdater>();
				_updater.appleAuthManager = _appleAuthManager;
				_updater.enabled = false;
			}
		}

		bool IAppleSignInService.IsSupported()
		{
			return _appleAuthManager != null;
		}

		IPromise<AppleSignInResponse> IAppleSignInService.Login()
		{
			// Login throws when support is missing, so callers must check IsSupported first, as
			// AuthController does.
			if (_appleAuthManager == null)
			{
				throw new NotSupportedException();
			}
			return new AppleSignInRequest(_appleAuthManager, _updater);
		}
	}
}
