// Stand-in for the Sign in with Apple plugin's native messages (AppleAuth.IOS.NativeMessages):
// the deserializer the manager takes, and the credential and error that a login answers.
using AppleAuth.Enums;
using AppleAuth.Interfaces;

namespace AppleAuth.IOS.NativeMessages
{
	public class PayloadDeserializer : IPayloadDeserializer
	{
	}

	internal class AppleIDCredential : IAppleIDCredential
	{
		public AppleIDCredential(string user, string email, byte[] authorizationCode)
		{
			User = user;
			Email = email;
			AuthorizationCode = authorizationCode;
		}

		public string User { get; }
		public string Email { get; }
		public byte[] AuthorizationCode { get; }
		public RealUserStatus RealUserStatus => RealUserStatus.LikelyReal;
	}

	internal class AppleError : IAppleError
	{
		public AppleError(int code, string localizedDescription, string localizedFailureReason)
		{
			Code = code;
			LocalizedDescription = localizedDescription;
			LocalizedFailureReason = localizedFailureReason;
		}

		public int Code { get; }
		public string LocalizedDescription { get; }
		public string LocalizedFailureReason { get; }
	}
}
