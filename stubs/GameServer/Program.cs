// Stands in for the game's servers (the game server under game/, its account service under live/, its content server under dlc/): HTTP on 127.0.0.1, players kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
	// One call as a handler sees it. A handler returns the call's data (or null) and may set Status
	// and Message to refuse, or add top-level fields of the reply to Extra.
	public sealed class Call
	{
		public string Path;
		public JsonObject Body = new JsonObject();   // game calls: the JSON body; account calls: the form and query fields
		public Player Player;                         // game calls that need a session: the player it names
		public int Status;                            // 0 is success; other values as the game's StatusCode
		public string Message = "OK";
		public Dictionary<string, object> Extra = new Dictionary<string, object>();

		// The field as text (a number as its digits); null when missing.
		public string Str(string key)
		{
			JsonNode n = Body[key];
			return n == null ? null : n.ToString();
		}

		public long Long(string key)
		{
			double v;
			return double.TryParse(Str(key), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v) ? (long)v : 0;
		}

		public object Refuse(int status, string message)
		{
			Status = status;
			Message = message;
			return null;
		}
	}

	/// <summary>
	/// Three kinds of call, as the game's HttpTask reads them:
	///  - Game (POST, JSON body, URL ends "&amp;GB_CHECKSUM=" + md5hex(body + salt)): the reply is the JSON
	///    { status_data: { status_no, status_message, time }, call_data, ...Extra } compressed with zlib,
	///    with header GB_CHECKSUM = md5hex(compressed bytes + salt). call_data is base64 of the handler's
	///    data as JSON, RC4-encoded with the session's e_token. A wrong session token is HTTP 403.
	///  - Plain (game/time): the handler's data as JSON, zlib-compressed, no checksum.
	///  - Account (live/..., form fields): the handler's data as plain JSON.
	/// Any other path under dlc/ is a file of the content folder, sent as it is.
	/// </summary>
	public static class Server
	{
		// The game's BH6Constants.SECURITY_SALT: both sides sign game calls with it.
		public const string SecuritySalt = "YOUR_SECURITY_SALT";

		public static readonly Players Players = new Players();

		// The content server: the configuration's dlc_base_url, and the folder whose files it serves
		// (GAME_CONTENT_PATH, default the Content folder that the build copies beside the program).
		public static string ContentUrl;
		static string s_contentFolder;

		static readonly Dictionary<string, Func<HttpListenerRequest, byte[], Reply>> s_routes = new Dictionary<string, Func<HttpListenerRequest, byte[], Reply>>();

		sealed class Reply
		{
			public int Code = 200;
			public byte[] Body = new byte[0];
			public Dictionary<string, string> Headers = new Dictionary<string, string>();
		}

		public static void Main(string[] args)
		{
			string portText = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
			Start(string.IsNullOrEmpty(portText) ? 8765 : int.Parse(portText)).Join();
		}

		// Listens on 127.0.0.1:port and serves calls on a background thread, which it returns.
		public static System.Threading.Thread Start(int port)
		{
			// Each group of calls registers its paths here.
			StartCalls.Register();
			CloudSaveCalls.Register();
			ShopCalls.Register(); GachaCalls.Register(); SocialCalls.Register(); InboxCalls.Register(); EventCalls.Register();

			string folder = Environment.GetEnvironmentVariable("GAME_CONTENT_PATH");
			s_contentFolder = string.IsNullOrEmpty(folder) ? Path.Combine(AppContext.BaseDirectory, "Content") : folder;
			ContentUrl = "http://127.0.0.1:" + port + "/dlc/";

			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			Console.WriteLine("game server on http://127.0.0.1:" + port + "/, content from " + Path.GetFullPath(s_contentFolder));
			System.Threading.Thread thread = new System.Threading.Thread(delegate ()
			{
				// One call at a time, in the order they come: handlers need no locks.
				while (true)
				{
					HttpListenerContext context = listener.GetContext();
					try
					{
						Serve(context);
					}
					catch (Exception e)
					{
						Console.WriteLine("error: " + e);
					}
				}
			});
			thread.IsBackground = true;
			thread.Start();
			return thread;
		}

		public static long Now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		public static string NewToken()
		{
			return Guid.NewGuid().ToString("N");
		}

		#region Registration
		// needsSession: the body's player_key and session_token must name a player's current session.
		public static void Game(string path, bool needsSession, Func<Call, object> handler)
		{
			s_routes[path] = delegate (HttpListenerRequest request, byte[] body)
			{
				Call call = new Call();
				call.Path = path;
				string sum = request.QueryString["GB_CHECKSUM"];
				JsonNode parsed = null;
				try
				{
					parsed = JsonNode.Parse(body);
				}
				catch (JsonException)
				{
				}
				object data = null;
				if (!(parsed is JsonObject))
					call.Refuse(11, "Body is not a JSON object");
				else if (string.IsNullOrEmpty(sum))
					call.Refuse(13, "Missing checksum");
				else if (sum != Checksum(body))
					call.Refuse(15, "Checksum mismatch");
				else
				{
					call.Body = (JsonObject)parsed;
					if (needsSession)
					{
						call.Player = Players.ByKey(call.Str("player_key"));
						if (call.Player == null)
							call.Refuse(108, "Unknown player key");
						else if (call.Player.SessionToken == null || call.Player.SessionToken != call.Str("session_token"))
						{
							Reply forbidden = new Reply();
							forbidden.Code = 403;
							forbidden.Headers["HTTP_CODE"] = "403";
							call.Status = 403;
							Log(request, call);
							return forbidden;
						}
					}
					if (call.Status == 0)
						data = handler(call);
				}

				Dictionary<string, object> json = new Dictionary<string, object>();
				Dictionary<string, object> status = new Dictionary<string, object>();
				status["status_no"] = call.Status;
				status["status_message"] = call.Message;
				status["time"] = (double)Now();
				json["status_data"] = status;
				if (data != null && call.Player != null && call.Player.EToken != null)
					json["call_data"] = Convert.ToBase64String(Rc4(call.Player.EToken, Encoding.UTF8.GetBytes(JsonSerializer.Serialize(data))));
				foreach (KeyValuePair<string, object> extra in call.Extra)
					json[extra.Key] = extra.Value;

				Reply reply = new Reply();
				reply.Body = Zlib(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(json)));
				reply.Headers["GB_CHECKSUM"] = Checksum(reply.Body);
				Log(request, call);
				return reply;
			};
		}

		public static void Plain(string path, Func<Call, object> handler)
		{
			s_routes[path] = delegate (HttpListenerRequest request, byte[] body)
			{
				Call call = new Call();
				call.Path = path;
				Reply reply = new Reply();
				reply.Body = Zlib(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(handler(call))));
				Log(request, call);
				return reply;
			};
		}

		public static void Account(string path, Func<Call, object> handler)
		{
			s_routes[path] = delegate (HttpListenerRequest request, byte[] body)
			{
				Call call = new Call();
				call.Path = path;
				AddFields(call.Body, request.Url.Query.TrimStart('?'));
				AddFields(call.Body, Encoding.UTF8.GetString(body));
				Reply reply = new Reply();
				reply.Body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(handler(call)));
				Log(request, call);
				return reply;
			};
		}
		#endregion

		static void Serve(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			MemoryStream body = new MemoryStream();
			request.InputStream.CopyTo(body);
			string path = request.Url.AbsolutePath.Trim('/');
			Func<HttpListenerRequest, byte[], Reply> route;
			Reply reply;
			string file = path.StartsWith("dlc/") ? Path.Combine(s_contentFolder, path.Substring(4)) : null;
			if (s_routes.TryGetValue(path, out route))
				reply = route(request, body.ToArray());
			else if (file != null && File.Exists(file))
			{
				reply = new Reply();
				reply.Body = File.ReadAllBytes(file);
				Console.WriteLine(request.HttpMethod + " " + path + " -> file");
			}
			else
			{
				reply = new Reply();
				reply.Code = 404;
				Console.WriteLine(request.HttpMethod + " " + path + " -> not served");
			}

			HttpListenerResponse response = context.Response;
			response.StatusCode = reply.Code;
			foreach (KeyValuePair<string, string> h in reply.Headers)
				response.AddHeader(h.Key, h.Value);
			response.ContentLength64 = reply.Body.Length;
			response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
			response.Close();
		}

		static void Log(HttpListenerRequest request, Call call)
		{
			Console.WriteLine(request.HttpMethod + " " + call.Path + " -> " + call.Status + (call.Player != null ? " (player " + call.Player.GameUserId + ")" : ""));
		}

		// "a=1&b=x%20y" into fields.
		static void AddFields(JsonObject fields, string text)
		{
			foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				string key = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
				fields[key] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
			}
		}

		#region Protocol encodings
		// Hex MD5 of the data followed by the salt (EvbeDorUtilities.calculateServerChecksum).
		public static string Checksum(byte[] data)
		{
			byte[] salt = Encoding.UTF8.GetBytes(SecuritySalt);
			byte[] all = new byte[data.Length + salt.Length];
			Buffer.BlockCopy(data, 0, all, 0, data.Length);
			Buffer.BlockCopy(salt, 0, all, data.Length, salt.Length);
			return Convert.ToHexString(MD5.HashData(all)).ToLowerInvariant();
		}

		public static byte[] Zlib(byte[] data)
		{
			MemoryStream m = new MemoryStream();
			using (ZLibStream z = new ZLibStream(m, CompressionLevel.Optimal, true))
				z.Write(data, 0, data.Length);
			return m.ToArray();
		}

		// RC4 keyed by the UTF-8 bytes of key; the same call encodes and decodes.
		public static byte[] Rc4(string key, byte[] data)
		{
			byte[] k = Encoding.UTF8.GetBytes(key);
			byte[] s = new byte[256];
			for (int i = 0; i < 256; i++)
				s[i] = (byte)i;
			for (int i = 0, j = 0; i < 256; i++)
			{
				j = (j + s[i] + k[i % k.Length]) & 0xFF;
				byte t = s[i]; s[i] = s[j]; s[j] = t;
			}
			byte[] result = new byte[data.Length];
			for (int n = 0, i = 0, j = 0; n < data.Length; n++)
			{
				i = (i + 1) & 0xFF;
				j = (j + s[i]) & 0xFF;
				byte t = s[i]; s[i] = s[j]; s[j] = t;
				result[n] = (byte)(data[n] ^ s[(s[i] + s[j]) & 0xFF]);
			}
			return result;
		}
		#endregion
	}
}
