// Stand-in for the engine's UnityEngine.Networking: real HTTP through one shared HttpClient on a
// background task; the answer is applied and `completed` raised during a frame (EngineHost).
// UNITY_WEB_REQUEST_HOST (e.g. http://127.0.0.1:5080), read when a request is sent, replaces the
// scheme, host and port of every URL; path and query are kept.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class UnityWebRequest : IDisposable
	{
		public const string kHttpVerbGET = "GET";
		public const string kHttpVerbPOST = "POST";

		public enum Result
		{
			InProgress,
			Success,
			ConnectionError,
			ProtocolError,
			DataProcessingError,
		}

		private static readonly HttpClient s_Client = new HttpClient();

		private readonly string m_Method;
		private readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
		private Task<Answer> m_Answer;

		public UnityWebRequest(string url, string method)
		{
			this.url = url;
			m_Method = method;
		}

		public string url { get; set; }

		public UploadHandler uploadHandler { get; set; }

		public DownloadHandler downloadHandler { get; set; }

		public long responseCode { get; private set; }

		public Result result { get; private set; }

		public string error { get; private set; }

		public bool isDone { get; private set; }

		internal bool IsAnswered
		{
			get { return m_Answer.IsCompleted; }
		}

		public void SetRequestHeader(string name, string value)
		{
			m_Headers[name] = value;
		}

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (m_Answer != null)
			{
				throw new InvalidOperationException("UnityWebRequest has already been sent; create a new one.");
			}
			var message = CreateMessage();
			m_Answer = Task.Run(() => Send(message));
			var operation = new UnityWebRequestAsyncOperation(this);
			EngineHost.s_WebRequests.Add(operation);
			return operation;
		}

		/// <summary>
		/// Empty in this stub, so a request stays usable after Dispose and keeps its handlers;
		/// Unity's Dispose releases the request together with its upload and download handlers.
		/// </summary>
		public void Dispose()
		{
		}

		private HttpRequestMessage CreateMessage()
		{
			var target = url;
			var host = Environment.GetEnvironmentVariable("UNITY_WEB_REQUEST_HOST");
			if (!string.IsNullOrEmpty(host) && Uri.TryCreate(url, UriKind.Absolute, out var uri))
			{
				target = host.TrimEnd('/') + uri.PathAndQuery;
			}
			var message = new HttpRequestMessage(new HttpMethod(m_Method), target);
			if (uploadHandler != null && uploadHandler.data != null)
			{
				message.Content = new ByteArrayContent(uploadHandler.data);
				if (!string.IsNullOrEmpty(uploadHandler.contentType))
				{
					message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(uploadHandler.contentType);
				}
			}
			foreach (var header in m_Headers)
			{
				if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
				{
					message.Content.Headers.Remove(header.Key);
					message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}
			}
			return message;
		}

		private static async Task<Answer> Send(HttpRequestMessage message)
		{
			try
			{
				using (message)
				using (var response = await s_Client.SendAsync(message).ConfigureAwait(false))
				{
					var body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					return new Answer
					{
						Code = (long)response.StatusCode,
						Status = $"HTTP/{response.Version} {(int)response.StatusCode} {response.ReasonPhrase}",
						Body = body,
					};
				}
			}
			catch (Exception e)
			{
				return new Answer { Failure = e.InnerException?.Message ?? e.Message };
			}
		}

		internal void Finish()
		{
			var answer = m_Answer.Result;
			isDone = true;
			if (answer.Failure != null)
			{
				responseCode = 0;
				result = Result.ConnectionError;
				error = "Cannot connect to destination host: " + answer.Failure;
				return;
			}
			responseCode = answer.Code;
			result = answer.Code >= 400 ? Result.ProtocolError : Result.Success;
			error = answer.Code >= 400 ? answer.Status : null;
			if (downloadHandler != null && !downloadHandler.ReceiveData(answer.Body) && result == Result.Success)
			{
				result = Result.DataProcessingError;
				error = "The downloaded data could not be processed";
			}
		}

		private sealed class Answer
		{
			public long Code;
			public string Status;
			public byte[] Body;
			public string Failure;
		}
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		internal UnityWebRequestAsyncOperation(UnityWebRequest webRequest)
		{
			this.webRequest = webRequest;
		}

		public UnityWebRequest webRequest { get; }
	}

	public class UploadHandler
	{
		internal byte[] m_Data;

		public string contentType { get; set; }

		internal byte[] data
		{
			get { return m_Data; }
		}
	}

	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data)
		{
			m_Data = data;
		}
	}

	public class DownloadHandler
	{
		private byte[] m_Data;

		public byte[] data
		{
			get { return m_Data; }
		}

		public string text
		{
			// Always decoded as UTF-8 here; Unity takes the encoding from the charset in the
			// response's Content-Type header when one is given and falls back to UTF-8 otherwise.
			get { return m_Data == null ? null : System.Text.Encoding.UTF8.GetString(m_Data); }
		}

		internal virtual bool ReceiveData(byte[] body)
		{
			m_Data = body;
			return true;
		}
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
	}

	public sealed class DownloadHandlerTexture : DownloadHandler
	{
		public Texture2D texture { get; private set; }

		public static Texture2D GetContent(UnityWebRequest www)
		{
			return ((DownloadHandlerTexture)www.downloadHandler).texture;
		}

		internal override bool ReceiveData(byte[] body)
		{
			base.ReceiveData(body);
			var loaded = new Texture2D(2, 2);
			if (!loaded.LoadImage(body))
			{
				return false;
			}
			texture = loaded;
			return true;
		}
	}

	public static class UnityWebRequestTexture
	{
		public static UnityWebRequest GetTexture(string url)
		{
			return new UnityWebRequest(url, UnityWebRequest.kHttpVerbGET) { downloadHandler = new DownloadHandlerTexture() };
		}
	}
}
