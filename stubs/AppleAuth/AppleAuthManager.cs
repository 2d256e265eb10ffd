// Stand-in for the Sign in with Apple plugin's manager (AppleAuth): supported on the Apple
// platforms of Application.platform; a login signs in the user named in the setting APPLE_ID_USER
// (read at login time) and is answered by the next Update(), as the plugin does; none set is an
// Apple error.
using System;
using System.Collections.Generic;
using System.Text;
using AppleAuth.Enums;
using AppleAuth.Interfaces;
using AppleAuth.IOS.NativeMessages;
using UnityEngine;

namespace AppleAuth
{
	public class AppleAuthManager : IAppleAuthManager
	{
		const int ErrorCanceled = 1001;

		readonly Queue<Action> _answers = new Queue<Action>();

		public AppleAuthManager(IPayloadDeserializer payloadDeserializer)
		{
		}

		public static bool IsCurrentPlatformSupported
		{
			get
			{
				var platform = Application.platform;
				return platform == RuntimePlatform.IPhonePlayer || platform == RuntimePlatform.OSXPlayer || platform == RuntimePlatform.tvOS;
			}
		}

		public void LoginWithAppleId(AppleAuthLoginArgs loginArgs, Action<ICredential> successCallback, Action<IAppleError> errorCallback)
		{
			var user = Environment.GetEnvironmentVariable("APPLE_ID_USER");
			if (string.IsNullOrEmpty(user))
			{
				var error = new AppleError(ErrorCanceled, "The user canceled the authorization attempt.", "No Apple ID is signed in.");
				_answers.Enqueue(() => errorCallback(error));
				return;
			}
			var email = (loginArgs.Options & LoginOptions.IncludeEmail) != 0 ? user + "@privaterelay.appleid.example" : null;
			var credential = new AppleIDCredential(user, email, Encoding.UTF8.GetBytes("apple-code:" + user));
			_answers.Enqueue(() => successCallback(credential));
		}

		public void Update()
		{
			for (int count = _answers.Count; count > 0; count--)
			{
				_answers.Dequeue()();
			}
		}
	}

	public struct AppleAuthLoginArgs
	{
		public readonly LoginOptions Options;

		public AppleAuthLoginArgs(LoginOptions options)
		{
			Options = options;
		}
	}
}
