/*
 * Declares creation of response-typed server requests for a URL, by GET or POST.
 */
namespace BackOfficeSDK
{
	internal interface IServerRequestFactory
	{
		IServerRequest<TResp> CreateGetRequest<TResp>(string url);
		IServerRequest<TResp> CreatePostRequest<TReq, TResp>(string url, TReq postData);
	}
}
