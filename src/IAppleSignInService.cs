namespace BackOfficeSDK
{
	internal interface IAppleSignInService
	{
		bool IsSupported();
		IPromise<AppleSignInResponse> Login();
	}
}
