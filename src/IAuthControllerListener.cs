namespace BackOfficeSDK
{
	internal interface IAuthControllerListener
	{
		void StartAuthLoading();
		void FinishAuthLoading();
		void AuthSuccess(UserResponseData userResponseData);
		void FacebookNotLinked(string linkToken);
	}
}
