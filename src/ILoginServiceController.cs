namespace BackOfficeSDK
{
	internal interface ILoginServiceController
	{
		string GetServiceType();
		IPromise<string> GetLinkToken();
		IPromise<ServerResponse<UserServiceData>> LinkService(string linkToken);
		IPromise<ServerResponse<object>> UnlinkService(string id);
	}
}
