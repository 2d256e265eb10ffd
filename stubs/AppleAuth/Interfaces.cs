// Stand-in for the Sign in with Apple plugin's interfaces and enums (AppleAuth.Interfaces,
// AppleAuth.Enums): the members the SDK reads, with the plugin's values.
using System;
using AppleAuth.Enums;

namespace AppleAuth.Interfaces
{
	public interface IAppleAuthManager
	{
		void LoginWithAppleId(AppleAuthLoginArgs loginArgs, Action<ICredential> successCallback, Action<IAppleError> errorCallback);
		void Update();
	}

	public interface IPayloadDeserializer
	{
	}

	public interface ICredential
	{
		string User { get; }
	}

	public interface IAppleIDCredential : ICredential
	{
		byte[] AuthorizationCode { get; }
		string Email { get; }
		RealUserStatus RealUserStatus { get; }
	}

	public interface IPasswordCredential : ICredential
	{
	}

	public interface IAppleError
	{
		int Code { get; }
		string LocalizedDescription { get; }
		string LocalizedFailureReason { get; }
	}
}

namespace AppleAuth.Enums
{
	[Flags]
	public enum LoginOptions
	{
		IncludeEmail = 1 << 1,
	}

	public enum RealUserStatus
	{
		LikelyReal = 2,
	}
}
