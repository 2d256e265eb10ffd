/*
 * Builds the POST request for each account-service endpoint by filling a request data object and
 * passing it, with the endpoint URL, to the injected factory. Device id, advertising id, locale
 * and platform id are read from NativeManager and BackOffice on every call. The session token sits
 * in one field set through SetToken and is copied into the init, auth, link, unlink and logout
 * requests, so SetToken must run first for those requests to carry it.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace BackOfficeSDK
{
	internal class DorberoIdServer
	{
		private const int LOCALE_MAX_LENGTH = 16;

		private readonly string _baseUrl;
		private readonly Int16 _applicationId;

		private readonly IServerRequestFactory _factory;

		private string _token;

		/// <summary>
		/// baseUrl is joined to paths such as v1/init without a separator, so it must end with a
		/// slash.
		/// </summary>
		public DorberoIdServer(string baseUrl, Int16 applicationId, IServerRequestFactory factory)
		{
			_baseUrl = baseUrl;
			_applicationId = applicationId;
			_factory = factory;
		}

		public void SetToken(string token)
		{
			_token = token;
		}

		public IServerRequest<InitResponseData> Init()
		{
			return _factory.CreatePostRequest<InitRequestData, InitResponseData>(_baseUrl + "v1/init", new InitRequestData()
			{
				applicationId = _applicationId,
				platformId = GetPlatformId(),
				deviceId = GetDeviceId(),
				advertisingId = GetAdvertiseId(),
				locale = GetLocale(),
				token = _token,
				
			});
		}

		/// <summary>
		/// linkFacebookToken goes out as ltk and, like the token, is left out of the JSON when
		/// null.
		/// </summary>
		public IServerRequest<AuthResponseData> Auth(string email, string linkFacebookToken)
		{
			return _factory.CreatePostRequest<AuthRequestData, AuthResponseData>(_baseUrl + "v1/auth", new AuthRequestData()
			{
				email = email,
				applicationId = _applicationId,
				platformId = GetPlatformId(),
				locale = GetLocale(),
				token = _token,
				linkToken = linkFacebookToken
			});
		}

		public IServerRequest<UserResponseData> SubmitCode(string requestId, uint code)
		{
			return _factory.CreatePostRequest<SubmitCodeRequestData, UserResponseData>(_baseUrl + "v1/code", new SubmitCodeRequestData()
			{
				requestId = requestId,
				code = code
			});
		}

		/// <summary>
		/// Uses the given token rather than the stored one, so it works before SetToken is called.
		/// </summary>
		public IServerRequest<UserResponseData> GetMyUser(string token)
		{
			return _factory.CreatePostRequest<UserRequestData, UserResponseData>(_baseUrl + "v1/me", new UserRequestData()
			{
				token = token
			});
		}

		public IServerRequest<UserServiceData> LinkFacebook(string facebookToken)
		{
			return _factory.CreatePostRequest<LinkFacebookRequestData, UserServiceData>(_baseUrl + "v1/facebook-link", new LinkFacebookRequestData() 
			{
				token = _token,
				facebookToken = facebookToken
			});
		}

		public IServerRequest<UserServiceData> LinkApple(string appleToken)
		{
			return _factory.CreatePostRequest<LinkAppleRequestData, UserServiceData>(_baseUrl + "v1/apple-link", new LinkAppleRequestData()
			{
				token = _token,
				appleLinkToken = appleToken
			});
		}

		public IServerRequest<object> UnlinkService(string serviceId, string type)
		{
			return _factory.CreatePostRequest<UnlinkServiceRequestData, object>(_baseUrl + "v1/service-unlink", new UnlinkServiceRequestData
			{
				token = _token,
				serviceId = serviceId,
				type = type
			});
		}

		public IServerRequest<FacebookAuthResponseData> FacebookAuth(string facebookToken)
		{
			return _factory.CreatePostRequest<FacebookAuthRequestData, FacebookAuthResponseData>(_baseUrl + "v1/facebook", new FacebookAuthRequestData()
			{
				facebookToken = facebookToken,
				applicationId = _applicationId,
				platformId = GetPlatformId(),
				locale = GetLocale(),
			});
		}

		/// <summary>
		/// The Apple token is sent in the request's code field.
		/// </summary>
		public IServerRequest<UserResponseData> AppleAuth(string appleToken)
		{
			return _factory.CreatePostRequest<AppleAuthRequestData, UserResponseData>(_baseUrl + "v1/apple", new AppleAuthRequestData()
			{
				code = appleToken,
				applicationId = _applicationId,
				platformId = GetPlatformId(),
				locale = GetLocale()
			});
		}

		/// <summary>
		/// When logOutFromAllDevices is false, the all key is omitted from the JSON.
		/// </summary>
		public IServerRequest<LogOutResponseData> LogOut(bool logOutFromAllDevices)
		{
			return _factory.CreatePostRequest<LogOutRequestData, LogOutResponseData>(_baseUrl + "v1/logout", new LogOutRequestData()
			{
				token = _token,
				logOutFromAllDevices = logOutFromAllDevices,
				deviceId = GetDeviceId(),
				advertisingId = GetAdvertiseId(),
				locale = GetLocale()
			});
		}

		private string GetDeviceId()
		{
			return NativeManager.GetDeviceId();
		}

		private string GetAdvertiseId()
		{
			return NativeManager.GetAdvertiseId();
		}

		/// <summary>
		/// Truncates to 16 characters: a 20-character locale keeps its first 16, a shorter one is
		/// unchanged, and null is returned as null, which the request types then leave out of the
		/// JSON.
		/// </summary>
		private string GetLocale()
		{
			string locale = NativeManager.GetLocale();
			if (locale != null)
			{
				if (locale.Length > LOCALE_MAX_LENGTH)
				{
					locale = locale.Substring(0, LOCALE_MAX_LENGTH);
				}
			}
			return locale;
		}

		private byte GetPlatformId()
		{
			return BackOffice.GetPlatformId();
		}
	}
}
