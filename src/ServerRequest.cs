/*
 * Sends one HTTP request through UnityWebRequest and turns the outcome into a ServerResponse.
 * Subclasses choose the verb and, through GetBody, an optional JSON body. Send resolves the
 * returned promise from the completion callback after disposing of the web request, and each
 * outcome is logged through the optional logger.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using UnityEngine.Networking;

namespace BackOfficeSDK
{
	/// <summary>
	/// Each Send makes a new web request and a new promise, so a request can be sent again after a
	/// failure. HTTP 200 gives data, HTTP 400 with an error body gives internalClientError, and
	/// anything else is a network error.
	/// </summary>
	internal abstract class ServerRequest<TResp> : IServerRequest<TResp>
	{
		private const string CONTENT_TYPE = "application/json";

		private readonly string _url;
		private readonly string _method;
		private readonly string _userAgent;
		private readonly ILogger _logger;

		protected ServerRequest(string url, string method, string userAgent, ILogger logger)
		{
			_url = url;
			_method = method;
			_userAgent = userAgent;
			_logger = logger;
		}

		public IPromise<ServerResponse<TResp>> Send()
		{
			var promise = new Promise<ServerResponse<TResp>>();
			var body = GetBody();

			var webRequest = new UnityWebRequest(_url, _method);
			webRequest.downloadHandler = new DownloadHandlerBuffer();
			webRequest.SetRequestHeader("User-Agent", _userAgent);
			// The upload handler and Content-Type are set only when there is a body, so a GET goes
			// out without them.
			if (body != null)
			{
				webRequest.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(body));
				webRequest.uploadHandler.contentType = CONTENT_TYPE;
				webRequest.SetRequestHeader("Content-Type", CONTENT_TYPE);
			}

			if (_logger != null)
			{
				_logger.LogDebug($"Request {_method} {_url}\n{body}");
			}

			// The response is built before Dispose because CreateResponse reads the download
			// handler's text; resolving last means callbacks see a finished, disposed request.
			webRequest.SendWebRequest().completed += operation =>
			{
				var response = CreateResponse(webRequest);
				webRequest.Dispose();
				promise.Resolve(response);
			};

			return promise;
		}

		/// <summary>
		/// Null sends no body.
		/// </summary>
		protected virtual string GetBody()
		{
			return null;
		}

		private ServerResponse<TResp> CreateResponse(UnityWebRequest webRequest)
		{
			var response = new ServerResponse<TResp>();
			var text = webRequest.downloadHandler.text;

			// Only exactly 200 counts as success, so a 201 or 204 falls into the error branch.
			if (webRequest.responseCode == 200)
			{
				try
				{
					// A parse failure turns even a 200 into an error response with no
					// internalClientError, and the raw text is logged.
					response.data = JsonConvert.DeserializeObject<TResp>(text);
				}
				catch (Exception e)
				{
					response.isError = true;
					LogError($"Response {webRequest.responseCode} {_url} can't be parsed: {e.Message}\n{text}");
					return response;
				}
				if (_logger != null)
				{
					_logger.LogDebug($"Response {webRequest.responseCode} {_url}\n{text}");
				}
				return response;
			}

			response.isError = true;
			// A 400 body that fails to parse is ignored, leaving internalClientError null.
			if (webRequest.responseCode == 400)
			{
				try
				{
					response.internalClientError = JsonConvert.DeserializeObject<ErrorData>(text);
				}
				catch
				{
				}
			}
			LogError($"Response {webRequest.responseCode} {_url} error: {webRequest.error}\n{text}");
			return response;
		}

		private void LogError(string message)
		{
			if (_logger != null)
			{
				_logger.LogError(message);
			}
		}
	}
}
