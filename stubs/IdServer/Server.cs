// Stand-in for the sign-in server and the configs server: an HTTP server on 127.0.0.1 that keeps
// users, tokens, code requests and links in memory, reads configs from a data file, and answers
// the SDK's requests in the wire protocol of design.md.
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IdServer
{
	public class Server : IDisposable
	{
		const int ErrorInvalidInput = 1;
		const int ErrorRequestExpired = 2;
		const int ErrorCodeNotValid = 3;
		const int ErrorCodeExpired = 4;
		const int ErrorAppIdNotValid = 5;
		const int ErrorFacebookTokenNotValid = 6;
		const int ErrorInvalidOrExpiredToken = 7;
		const int ErrorServiceAlreadyLinked = 8;
		const int ErrorServiceAccountOfAnotherUser = 9;
		const int ErrorAppleTokenNotValid = 10;

		const string Facebook = "facebook";
		const string AppleId = "appleid";
		const string AppleCodePrefix = "apple-code:";
		const string AppleEmailDomain = "@privaterelay.appleid.example";
		const int ConfigsFlagKeep = 1;

		static readonly (short id, string title, string package)[] Apps =
		{
			(1, "Game One", "com.example.game1"),
			(2, "Game Two", "com.example.game2"),
			(3, "Game Three", "com.example.game3"),
		};

		static readonly Regex EmailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s.]+$");
		static readonly byte[] BlankIcon = MakeBlankPng();

		class User
		{
			public long Id;
			public string Email;
			public readonly HashSet<short> Apps = new HashSet<short>();
			public readonly List<Link> Links = new List<Link>();
		}

		class Link
		{
			public string Id;
			public string Type;
			public string Name;
		}

		class Token
		{
			public User User;
			public short App;
			public bool Recovery;
		}

		class CodeRequest
		{
			public string Email;
			public uint Code;
			public DateTime SentAt;
			public short App;
			public User Guest;
			public string FacebookId;
		}

		class ApiError : Exception
		{
			public readonly int Code;

			public ApiError(int code, string message) : base(message)
			{
				Code = code;
			}
		}

		readonly string _configsPath;
		readonly object _lock = new object();
		readonly Random _random = new Random();
		readonly Dictionary<string, Func<JObject, HttpListenerRequest, JObject>> _routes;

		readonly Dictionary<string, User> _usersByEmail = new Dictionary<string, User>(StringComparer.OrdinalIgnoreCase);
		readonly List<User> _users = new List<User>();
		readonly Dictionary<string, Token> _tokens = new Dictionary<string, Token>();
		readonly Dictionary<string, CodeRequest> _codeRequests = new Dictionary<string, CodeRequest>();
		readonly Dictionary<string, string> _facebookLinkTokens = new Dictionary<string, string>();
		readonly Dictionary<string, string> _sentCodes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<int, int> _abAssignments = new Dictionary<int, int>();
		long _nextUserId = 1000;

		HttpListener _listener;

		public Server(string configsPath = null)
		{
			_configsPath = configsPath ?? Path.Combine(AppContext.BaseDirectory, "configs.json");
			_routes = new Dictionary<string, Func<JObject, HttpListenerRequest, JObject>>
			{
				["/"] = FetchConfigs,
				["/v1/init"] = Init,
				["/v1/auth"] = Auth,
				["/v1/code"] = SubmitCode,
				["/v1/me"] = Me,
				["/v1/facebook"] = FacebookAuth,
				["/v1/apple"] = AppleAuth,
				["/v1/facebook-link"] = FacebookLink,
				["/v1/apple-link"] = AppleLink,
				["/v1/service-unlink"] = ServiceUnlink,
				["/v1/logout"] = LogOut,
			};
		}

		public TimeSpan CodeLifetime { get; set; } = TimeSpan.FromMinutes(10);

		public IReadOnlyDictionary<string, string> SentCodes
		{
			get
			{
				lock (_lock)
				{
					return new Dictionary<string, string>(_sentCodes, StringComparer.OrdinalIgnoreCase);
				}
			}
		}

		public int Start(int port = 0)
		{
			if (port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			_listener = new HttpListener();
			_listener.Prefixes.Add($"http://127.0.0.1:{port}/");
			_listener.Start();
			_ = Task.Run(Listen);
			return port;
		}

		public void Dispose()
		{
			var listener = _listener;
			_listener = null;
			listener?.Close();
		}

		async Task Listen()
		{
			var listener = _listener;
			while (listener != null && listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await listener.GetContextAsync();
				}
				catch (Exception)
				{
					if (_listener != listener)
					{
						return;
					}
					continue;
				}
				_ = Task.Run(() => Handle(context));
			}
		}

		void Handle(HttpListenerContext context)
		{
			var request = context.Request;
			var response = context.Response;
			int status = 200;
			string contentType = "application/json";
			byte[] body;
			try
			{
				var path = request.Url.AbsolutePath;
				if (request.HttpMethod == "GET" && IsIconPath(path))
				{
					contentType = "image/png";
					body = BlankIcon;
				}
				else if (request.HttpMethod == "POST" && _routes.TryGetValue(path, out var route))
				{
					var data = ReadBody(request);
					JObject answer;
					lock (_lock)
					{
						answer = route(data, request);
					}
					body = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
				}
				else
				{
					status = 404;
					body = Encoding.UTF8.GetBytes($"{{\"msg\":\"no route {request.HttpMethod} {path}\"}}");
				}
			}
			catch (ApiError error)
			{
				status = 400;
				body = Encoding.UTF8.GetBytes(new JObject { ["code"] = error.Code, ["msg"] = error.Message }.ToString(Formatting.None));
			}
			catch (Exception exception)
			{
				Console.Error.WriteLine($"[IdServer] {request.Url}: {exception}");
				status = 500;
				body = Encoding.UTF8.GetBytes(new JObject { ["msg"] = exception.Message }.ToString(Formatting.None));
			}

			try
			{
				response.StatusCode = status;
				response.ContentType = contentType;
				response.ContentLength64 = body.Length;
				response.OutputStream.Write(body, 0, body.Length);
				response.Close();
			}
			catch (Exception)
			{
				// The client went away, or the server is being disposed.
			}
		}

		static bool IsIconPath(string path)
		{
			var match = Regex.Match(path, @"^/icons/(\d+)\.png$");
			return match.Success && Apps.Any(a => a.id.ToString() == match.Groups[1].Value);
		}

		static JObject ReadBody(HttpListenerRequest request)
		{
			string text;
			using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
			{
				text = reader.ReadToEnd();
			}
			if (string.IsNullOrWhiteSpace(text))
			{
				return new JObject();
			}
			try
			{
				return JObject.Parse(text);
			}
			catch (JsonException)
			{
				throw new ApiError(ErrorInvalidInput, "the body is no JSON object");
			}
		}

		// ---- sign-in ----

		JObject Init(JObject data, HttpListenerRequest request)
		{
			var app = RequireApp(data);
			RequireText(data, "id", "device id");
			var tokenText = Text(data, "tk");
			if (tokenText != null && _tokens.TryGetValue(tokenText, out var token) && !token.Recovery)
			{
				var registered = token.User.Email != null;
				if (registered)
				{
					token.User.Apps.Add(app);
				}
				return new JObject { ["id"] = token.User.Id, ["tk"] = tokenText, ["on"] = registered };
			}
			var guest = NewUser(null);
			return new JObject { ["id"] = guest.Id, ["tk"] = NewToken(guest, app, false), ["on"] = false };
		}

		JObject Auth(JObject data, HttpListenerRequest request)
		{
			var email = Text(data, "email")?.Trim();
			if (email == null || !EmailPattern.IsMatch(email))
			{
				throw new ApiError(ErrorInvalidInput, "malformed e-mail");
			}
			var app = RequireApp(data);

			User guest = null;
			var tokenText = Text(data, "tk");
			if (tokenText != null && _tokens.TryGetValue(tokenText, out var token) && !token.Recovery && token.User.Email == null)
			{
				guest = token.User;
			}

			string facebookId = null;
			var linkToken = Text(data, "ltk");
			if (linkToken != null && !_facebookLinkTokens.TryGetValue(linkToken, out facebookId))
			{
				throw new ApiError(ErrorInvalidInput, "unknown link token");
			}

			foreach (var old in _codeRequests.Where(r => string.Equals(r.Value.Email, email, StringComparison.OrdinalIgnoreCase)).ToList())
			{
				_codeRequests.Remove(old.Key);
			}
			var code = (uint)_random.Next(100000, 1000000);
			var requestId = NewId();
			_codeRequests[requestId] = new CodeRequest
			{
				Email = email, Code = code, SentAt = DateTime.UtcNow, App = app, Guest = guest, FacebookId = facebookId
			};
			_sentCodes[email] = code.ToString();
			Console.WriteLine($"[mail] to {email}: code {code}");
			return new JObject { ["req"] = requestId };
		}

		JObject SubmitCode(JObject data, HttpListenerRequest request)
		{
			var requestId = Text(data, "req");
			if (requestId == null || !_codeRequests.TryGetValue(requestId, out var codeRequest))
			{
				throw new ApiError(ErrorRequestExpired, "unknown code request");
			}
			if (DateTime.UtcNow - codeRequest.SentAt > CodeLifetime)
			{
				_codeRequests.Remove(requestId);
				throw new ApiError(ErrorCodeExpired, "the code has expired");
			}
			var code = data["code"];
			if (code == null || code.Type != JTokenType.Integer || (long)code != codeRequest.Code)
			{
				throw new ApiError(ErrorCodeNotValid, "wrong code");
			}
			_codeRequests.Remove(requestId);

			if (!_usersByEmail.TryGetValue(codeRequest.Email, out var user))
			{
				if (codeRequest.Guest != null && codeRequest.Guest.Email == null)
				{
					user = codeRequest.Guest;
					user.Email = codeRequest.Email;
					_usersByEmail[user.Email] = user;
				}
				else
				{
					user = NewUser(codeRequest.Email);
				}
			}

			if (codeRequest.FacebookId != null)
			{
				if (!user.Links.Any(l => l.Type == Facebook) && FindLinkedUser(Facebook, codeRequest.FacebookId) == null)
				{
					user.Links.Add(NewLink(Facebook, codeRequest.FacebookId));
				}
				foreach (var used in _facebookLinkTokens.Where(t => t.Value == codeRequest.FacebookId).ToList())
				{
					_facebookLinkTokens.Remove(used.Key);
				}
			}

			user.Apps.Add(codeRequest.App);
			return UserAnswer(user, NewToken(user, codeRequest.App, false), codeRequest.App, request);
		}

		JObject Me(JObject data, HttpListenerRequest request)
		{
			var tokenText = Text(data, "tk");
			if (tokenText == null || !_tokens.TryGetValue(tokenText, out var token))
			{
				throw new ApiError(ErrorInvalidOrExpiredToken, "unknown or ended token");
			}
			return UserAnswer(token.User, NewToken(token.User, token.App, false), token.App, request);
		}

		JObject FacebookAuth(JObject data, HttpListenerRequest request)
		{
			var facebookId = Text(data, "fb");
			if (string.IsNullOrEmpty(facebookId))
			{
				throw new ApiError(ErrorFacebookTokenNotValid, "empty Facebook token");
			}
			var app = RequireApp(data);
			var user = FindLinkedUser(Facebook, facebookId);
			if (user != null)
			{
				user.Apps.Add(app);
				return new JObject { ["tk"] = NewToken(user, app, false), ["email"] = user.Email };
			}
			var linkToken = NewId();
			_facebookLinkTokens[linkToken] = facebookId;
			return new JObject { ["ltk"] = linkToken };
		}

		JObject AppleAuth(JObject data, HttpListenerRequest request)
		{
			var appleUser = AppleUserOf(data);
			var app = RequireApp(data);
			var user = FindLinkedUser(AppleId, appleUser);
			if (user == null)
			{
				var email = appleUser + AppleEmailDomain;
				if (!_usersByEmail.TryGetValue(email, out user))
				{
					user = NewUser(email);
				}
				user.Links.Add(NewLink(AppleId, appleUser));
			}
			user.Apps.Add(app);
			return UserAnswer(user, NewToken(user, app, false), app, request);
		}

		JObject FacebookLink(JObject data, HttpListenerRequest request)
		{
			var user = SessionUser(data);
			var facebookId = Text(data, "fb");
			if (string.IsNullOrEmpty(facebookId))
			{
				throw new ApiError(ErrorFacebookTokenNotValid, "empty Facebook token");
			}
			return AddLink(user, Facebook, facebookId);
		}

		JObject AppleLink(JObject data, HttpListenerRequest request)
		{
			var user = SessionUser(data);
			return AddLink(user, AppleId, AppleUserOf(data));
		}

		JObject ServiceUnlink(JObject data, HttpListenerRequest request)
		{
			var user = SessionUser(data);
			var id = Text(data, "id");
			var type = Text(data, "type");
			var link = user.Links.FirstOrDefault(l => l.Id == id && l.Type == type);
			if (link == null)
			{
				throw new ApiError(ErrorInvalidInput, "no such link");
			}
			user.Links.Remove(link);
			return new JObject();
		}

		JObject LogOut(JObject data, HttpListenerRequest request)
		{
			var tokenText = Text(data, "tk");
			if (tokenText == null || !_tokens.TryGetValue(tokenText, out var token) || token.Recovery)
			{
				throw new ApiError(ErrorInvalidOrExpiredToken, "unknown or ended token");
			}
			RequireText(data, "id", "device id");

			var all = data["all"]?.Type == JTokenType.Boolean && (bool)data["all"];
			if (all)
			{
				foreach (var ended in _tokens.Where(t => t.Value.User == token.User).ToList())
				{
					_tokens.Remove(ended.Key);
				}
			}
			else
			{
				_tokens.Remove(tokenText);
			}

			var guest = NewUser(null);
			return new JObject
			{
				["rtk"] = NewToken(token.User, token.App, true),
				["id"] = guest.Id,
				["tk"] = NewToken(guest, token.App, false),
			};
		}

		User NewUser(string email)
		{
			var user = new User { Id = _nextUserId++, Email = email };
			_users.Add(user);
			if (email != null)
			{
				_usersByEmail[email] = user;
			}
			return user;
		}

		string NewToken(User user, short app, bool recovery)
		{
			var text = NewId();
			_tokens[text] = new Token { User = user, App = app, Recovery = recovery };
			return text;
		}

		static string NewId()
		{
			return Guid.NewGuid().ToString("N");
		}

		User SessionUser(JObject data)
		{
			var tokenText = Text(data, "tk");
			if (tokenText == null || !_tokens.TryGetValue(tokenText, out var token) || token.Recovery)
			{
				throw new ApiError(ErrorInvalidOrExpiredToken, "unknown or ended token");
			}
			return token.User;
		}

		User FindLinkedUser(string type, string id)
		{
			return _users.FirstOrDefault(u => u.Links.Any(l => l.Type == type && l.Id == id));
		}

		JObject AddLink(User user, string type, string id)
		{
			if (user.Links.Any(l => l.Type == type))
			{
				throw new ApiError(ErrorServiceAlreadyLinked, $"the user has a {type} link already");
			}
			if (FindLinkedUser(type, id) != null)
			{
				throw new ApiError(ErrorServiceAccountOfAnotherUser, $"this {type} account belongs to another user");
			}
			var link = NewLink(type, id);
			user.Links.Add(link);
			return LinkAnswer(link);
		}

		static Link NewLink(string type, string id)
		{
			return new Link { Id = id, Type = type, Name = type == AppleId ? id + AppleEmailDomain : id };
		}

		static JObject LinkAnswer(Link link)
		{
			return new JObject { ["id"] = link.Id, ["type"] = link.Type, ["name"] = link.Name };
		}

		static string AppleUserOf(JObject data)
		{
			var code = Text(data, "code");
			if (code == null || !code.StartsWith(AppleCodePrefix, StringComparison.Ordinal) || code.Length == AppleCodePrefix.Length)
			{
				throw new ApiError(ErrorAppleTokenNotValid, "bad Apple authorization code");
			}
			return code.Substring(AppleCodePrefix.Length);
		}

		static JObject UserAnswer(User user, string token, short app, HttpListenerRequest request)
		{
			var host = request.UserHostName;
			return new JObject
			{
				["id"] = user.Id,
				["app"] = app,
				["tk"] = token,
				["email"] = user.Email,
				["apps"] = new JArray(Apps.Select(a => new JObject
				{
					["id"] = a.id,
					["title"] = a.title,
					["platformId"] = a.package,
					["on"] = user.Apps.Contains(a.id),
					["ico"] = $"http://{host}/icons/{a.id}.png",
				})),
				["links"] = new JArray(user.Links.Select(LinkAnswer)),
			};
		}

		static short RequireApp(JObject data)
		{
			var app = data["app"];
			if (app == null || app.Type != JTokenType.Integer || !Apps.Any(a => a.id == (long)app))
			{
				throw new ApiError(ErrorAppIdNotValid, "unknown app");
			}
			return (short)app;
		}

		static string RequireText(JObject data, string key, string what)
		{
			var text = Text(data, key);
			if (string.IsNullOrEmpty(text))
			{
				throw new ApiError(ErrorInvalidInput, $"missing {what}");
			}
			return text;
		}

		static string Text(JObject data, string key)
		{
			var value = data[key];
			return value != null && value.Type == JTokenType.String ? (string)value : null;
		}

		// ---- configs ----

		JObject FetchConfigs(JObject data, HttpListenerRequest request)
		{
			var app = data["#"];
			if (app == null || app.Type != JTokenType.Integer || !Apps.Any(a => a.id == (long)app))
			{
				throw new ApiError(ErrorAppIdNotValid, "unknown app");
			}
			var clientSync = data["$"]?.Type == JTokenType.Integer ? (ulong)data["$"] : 0;
			var file = JObject.Parse(File.ReadAllText(_configsPath));

			ulong sync = 0;
			var changed = new JObject();
			foreach (var config in (file["configs"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
			{
				var configSync = (ulong?)config.Value["sync"] ?? 0;
				sync = Math.Max(sync, configSync);
				if (configSync > clientSync)
				{
					changed[config.Name] = config.Value["value"]?.DeepClone() ?? JValue.CreateNull();
				}
			}

			var answer = new JObject { ["$"] = sync, ["f"] = 0, ["configs"] = changed };
			var test = file["ab"] as JObject;
			var groups = (test?["groups"] as JArray)?.OfType<JObject>().ToList();
			var endUnixTime = (long?)test?["endUnixTime"] ?? 0;
			if (groups == null || groups.Count == 0 || (endUnixTime != 0 && endUnixTime <= DateTimeOffset.UtcNow.ToUnixTimeSeconds()))
			{
				return answer;
			}

			var clientGroup = data["ab"]?.Type == JTokenType.Integer ? (int?)data["ab"] : null;
			if (clientGroup != null && groups.Any(g => (int?)g["gid"] == clientGroup))
			{
				answer["f"] = ConfigsFlagKeep;
				return answer;
			}

			var testId = (int?)test["id"] ?? 0;
			_abAssignments.TryGetValue(testId, out var assigned);
			_abAssignments[testId] = assigned + 1;
			var group = groups[assigned % groups.Count];
			answer["ab"] = new JObject
			{
				["id"] = testId,
				["key"] = test["key"],
				["gid"] = group["gid"],
				["g"] = group["g"],
				["u"] = endUnixTime,
				["v"] = group["values"]?.DeepClone() ?? new JObject(),
			};
			return answer;
		}

		// ---- icon ----

		static byte[] MakeBlankPng()
		{
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			WritePngChunk(png, "IHDR", new byte[] { 0, 0, 0, 1, 0, 0, 0, 1, 8, 2, 0, 0, 0 });
			var pixels = new MemoryStream();
			using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
			{
				zlib.Write(new byte[] { 0, 200, 200, 200 });
			}
			WritePngChunk(png, "IDAT", pixels.ToArray());
			WritePngChunk(png, "IEND", Array.Empty<byte>());
			return png.ToArray();
		}

		static void WritePngChunk(Stream png, string type, byte[] data)
		{
			var typeAndData = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			WriteBigEndian(png, (uint)data.Length);
			png.Write(typeAndData);
			WriteBigEndian(png, Crc32(typeAndData));
		}

		static void WriteBigEndian(Stream stream, uint value)
		{
			stream.Write(new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value });
		}

		static uint Crc32(byte[] bytes)
		{
			uint crc = 0xFFFFFFFF;
			foreach (var b in bytes)
			{
				crc ^= b;
				for (int bit = 0; bit < 8; bit++)
				{
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
				}
			}
			return ~crc;
		}
	}
}
