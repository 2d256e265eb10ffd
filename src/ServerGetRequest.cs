/*
 * GET request with no body, since it keeps the base's null GetBody.
 */
using UnityEngine.Networking;

namespace BackOfficeSDK
{
	internal class ServerGetRequest<TResp> : ServerRequest<TResp>
	{
		public ServerGetRequest(string url, string userAgent, ILogger logger)
			: base(url, UnityWebRequest.kHttpVerbGET, userAgent, logger)
		{
		}
	}
}
