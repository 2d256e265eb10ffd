/*
 * JSON shapes for the account service, written and read with Newtonsoft.Json. DorberoIdServer
 * fills the request types, and the response types come back through its requests. OptIn member
 * serialization means only fields marked JsonProperty are sent, each under a short wire key.
 * Fields marked DefaultValueHandling.Ignore are dropped while they hold their default (null for
 * strings, false for bools), so optional values appear only when set.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BackOfficeSDK
{
	[JsonObject(MemberSerialization.OptIn)]
	internal class AppleAuthRequestData
	{
		/// <summary>
		/// Carries the Apple token; DorberoIdServer.AppleAuth fills it.
		/// </summary>
		[JsonProperty(PropertyName = "code")]
		public string code;
        [JsonProperty(PropertyName = "app")]
		public Int16 applicationId;
        [JsonProperty(PropertyName = "p")]
		public byte platformId;
        /// <summary>
        /// The locale is optional: DorberoIdServer passes a null locale through, and Ignore drops
        /// it here.
        /// </summary>
        [JsonProperty(PropertyName="locale", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string locale;
	}

	[JsonObject(MemberSerialization.OptIn)]
	internal class AuthRequestData
	{
		[JsonProperty(PropertyName = "email")]
		public string email;
		[JsonProperty(PropertyName = "app")]
		public Int16 applicationId;
		[JsonProperty(PropertyName = "p")]
		public byte platformId;
        [JsonProperty(PropertyName="locale", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string locale;
		/// <summary>
		/// With Ignore, a null token or link token produces no tk or ltk key at all, rather than a
		/// JSON null.
		/// </summary>
		[JsonProperty(PropertyName = "tk", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string token;
		[JsonProperty(PropertyName = "ltk", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string linkToken;
	}

	[JsonObject(MemberSerialization.OptIn)]
	internal class FacebookAuthRequestData
	{
		[JsonProperty(PropertyName = "fb")]
		public string facebookToken;
		[JsonProperty(PropertyName = "app")]
		public Int16 applicationId;
		[JsonProperty(PropertyName = "p")]
		public byte platformId;
        [JsonProperty(PropertyName="locale", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string locale;
	}

	[JsonObject(MemberSerialization.OptIn)]
	internal class InitRequestData
	{
		[JsonProperty(PropertyName = "app")]
		public Int16 applicationId;
		[JsonProperty(PropertyName = "p")]
		public byte platformId;
		/// <summary>
		/// deviceId has no Ignore setting, so a null id is still written as null.
		/// </summary>
		[JsonProperty(PropertyName = "id")]
		public string deviceId;
		[JsonProperty(PropertyName = "adid", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string advertisingId;
		[JsonProperty(PropertyName = "locale", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string locale;
		[JsonProperty(PropertyName = "tk", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string token;
        [JsonProperty(PropertyName = "gp", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string googlePlayToken;
        [JsonProperty(PropertyName = "gc", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string gameCenterToken;
	}

	/// <summary>
	/// This class lacks the OptIn attribute, so Newtonsoft's default applies: public fields are
	/// serialized anyway, and both fields keep their JsonProperty names.
	/// </summary>
	internal class LinkAppleRequestData
	{
		[JsonProperty(PropertyName = "tk")]
		public string token;
		[JsonProperty(PropertyName = "code")]
		public string appleLinkToken;
	}

	[JsonObject(MemberSerialization.OptIn)]
	internal class LinkFacebookRequestData
	{
		[JsonProperty(PropertyName = "tk")]
		public string token;
		[JsonProperty(PropertyName = "fb")]
		public string facebookToken;
	}

	[JsonObject(MemberSerialization.OptIn)]
	internal class LogOutRequestData
	{
		[JsonProperty(PropertyName = "tk")]
		public string token;

		/// <summary>
		/// Example: false writes no all key, while true writes all: true.
		/// </summary>
		[JsonProperty(PropertyName = "all", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool logOutFromAllDevices;
		
		[JsonProperty(PropertyName = "id")]
		public string deviceId;
		[JsonProperty(PropertyName = "adid", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string advertisingId;
		[JsonProperty(PropertyName = "locale", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string locale;
	}

	[JsonObject(MemberSerialization.OptIn)]
	internal class SubmitCodeRequestData
	{
		[JsonProperty(PropertyName = "req")]
		public string requestId;
		/// <summary>
		/// Sent as an unsigned JSON number.
		/// </summary>
		[JsonProperty(PropertyName = "code")]
		public uint code;
	}

	[JsonObject(MemberSerialization.OptIn)]
	internal class UnlinkServiceRequestData
	{
		[JsonProperty(PropertyName = "tk")]
		public string token;
		[JsonProperty(PropertyName = "id")]
		public string serviceId;
		[JsonProperty(PropertyName = "type")]
		public string type;
	}

	[JsonObject(MemberSerialization.OptIn)]
	internal class UserRequestData
	{
		[JsonProperty(PropertyName = "tk")]
		public string token;
	}

	[JsonObject(MemberSerialization.OptIn)]
	internal class AuthResponseData
	{
		/// <summary>
		/// The id that SubmitCode later sends back as req, together with the code.
		/// </summary>
		[JsonProperty(PropertyName = "req")]
		public string requestId;
	}

	[JsonObject(MemberSerialization.OptIn)]
	internal class FacebookAuthResponseData
	{
		[JsonProperty(PropertyName = "tk")]
		public string token;
		/// <summary>
		/// Uses the same wire key as AuthRequestData.linkToken, which DorberoIdServer.Auth fills
		/// from its linkFacebookToken argument.
		/// </summary>
		[JsonProperty(PropertyName = "ltk")]
		public string linkToken;
		[JsonProperty(PropertyName = "email")]
		public string email;
	}

	[JsonObject(MemberSerialization.OptIn)]
	internal class InitResponseData
	{
		[JsonProperty(PropertyName = "id")]
		public long id;
		[JsonProperty(PropertyName = "tk")]
		public string token;
		/// <summary>
		/// Uses the same on key as UserApplicationData.isRegistered.
		/// </summary>
		[JsonProperty(PropertyName = "on")]
		public bool isRegistered;
	}

	[JsonObject(MemberSerialization.OptIn)]
	internal class LogOutResponseData
	{
		[JsonProperty(PropertyName = "rtk")]
		public string recoveryToken;
		[JsonProperty(PropertyName = "id")]
		public long id;
		[JsonProperty(PropertyName = "tk")]
		public string token;
	}

    /// <summary>
    /// Returned by SubmitCode, GetMyUser and AppleAuth.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    internal class UserResponseData
    {
        [JsonProperty(PropertyName = "id")]
        public long id;
        [JsonProperty(PropertyName = "app")]
        public Int16 applicationId;
        [JsonProperty(PropertyName = "tk")]
        public string token;
        [JsonProperty(PropertyName = "email")]
        public string email;
        /// <summary>
        /// Each entry is what ApplicationView displays and what the app services open.
        /// </summary>
        [JsonProperty(PropertyName = "apps")]
        public UserApplicationData[] applications;
        [JsonProperty(PropertyName = "links")]
        public List<UserServiceData> links;
    }

    /// <summary>
    /// Also marked Serializable, so besides JSON it can be held in Unity- or .NET-serialized
    /// fields.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
	internal class UserServiceData
	{
		[JsonProperty(PropertyName = "id")]
		public string id;
		[JsonProperty(PropertyName = "type")]
		public string type;
		[JsonProperty(PropertyName = "name")]
		public string userName;
	}

	[Serializable]
	[JsonObject(MemberSerialization.OptIn)]
	internal class UserApplicationData
	{
		/// <summary>
		/// Numeric app id, raised by ApplicationView's open and install events and put into the iOS
		/// URL scheme.
		/// </summary>
		[JsonProperty(PropertyName = "id")]
		public Int16 id;
		[JsonProperty(PropertyName = "title")]
		public string title;
		/// <summary>
		/// Store identifier as text; the Android and editor services put it into their store links.
		/// </summary>
		[JsonProperty(PropertyName = "platformId")]
		public string platformId;
		/// <summary>
		/// Controls whether ApplicationView shows its logo.
		/// </summary>
		[JsonProperty(PropertyName = "on")]
		public bool isRegistered;
		[JsonProperty(PropertyName = "ico")]
		public string iconUrl;
	}
}
