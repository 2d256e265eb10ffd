namespace BackOfficeSDK
{
	internal interface IServerRequest<T>
	{
		IPromise<ServerResponse<T>> Send();
	}
}
