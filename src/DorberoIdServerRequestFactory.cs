/*
 * Creates GET and POST requests that share one user-agent string and the logger current at
 * creation time; POST requests also carry the body object.
 */
using UnityEngine;

namespace BackOfficeSDK
{
	internal class DorberoIdServerRequestFactory : IServerRequestFactory
	{
		IServerRequest<TResp> IServerRequestFactory.CreateGetRequest<TResp>(string url)
		{
			return new ServerGetRequest<TResp>(url, DorberoIdConstants.GetUserAgentString(), DorberoIdDebug.currentLogger);
		}

		IServerRequest<TResp> IServerRequestFactory.CreatePostRequest<TReq, TResp>(string url, TReq postData)
		{
			return new ServerPostRequest<TReq, TResp>(url, postData, DorberoIdConstants.GetUserAgentString(), DorberoIdDebug.currentLogger);
		}
	}
}
