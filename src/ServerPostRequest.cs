/*
 * POST request whose body is postData, serialized to JSON with Json.NET on each Send.
 */
using Newtonsoft.Json;
using UnityEngine.Networking;

namespace BackOfficeSDK
{
	internal class ServerPostRequest<TReq, TResp> : ServerRequest<TResp>
	{
		private readonly TReq _postData;

		public ServerPostRequest(string url, TReq postData, string userAgent, ILogger logger)
			: base(url, UnityWebRequest.kHttpVerbPOST, userAgent, logger)
		{
			_postData = postData;
		}

		protected override string GetBody()
		{
			// A null postData serializes to the text null, so a body is still sent.
			return JsonConvert.SerializeObject(_postData);
		}
	}
}
