// Stand-in for the maker's game server (version check, user data, ad condition, receipt check, more-games list and images): a small HTTP server on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	/// <summary>Answers the requests the game sends through WWW once GAME_SERVER_URL points here. Routes match the path only.</summary>
	public class Server
	{
		// Settings. ServerVersion null: the version check answers the client's own version.
		public string ServerVersion;
		public bool UpgradeRequired;
		public bool CoinAdOffered = true;
		public bool ItemAdOffered = true;
		public bool AcceptReceipts;
		// More-games entries (MoreGameListJSONAtom objects, dictionaries or JSON strings); empty unless set.
		public List<object> MoreGames = new List<object>();
		public Action<string> Log = Console.WriteLine;
		public int Port { get; private set; }
		public string Url { get { return "http://127.0.0.1:" + Port; } }

		private HttpListener listener;
		private readonly object gate = new object();
		private readonly Dictionary<string, JObject> userData = new Dictionary<string, JObject>();
		private readonly Dictionary<string, HashSet<string>> adsWatched = new Dictionary<string, HashSet<string>>();

		/// <summary>Starts listening on http://127.0.0.1:port/ (port 0: a free one). Reads GAME_SERVER_VERSION and GAME_SERVER_UPGRADE_REQUIRED.</summary>
		public static Server Start(int port)
		{
			Server server = new Server();
			server.ServerVersion = Environment.GetEnvironmentVariable("GAME_SERVER_VERSION");
			if (string.IsNullOrEmpty(server.ServerVersion)) server.ServerVersion = null;
			server.UpgradeRequired = Environment.GetEnvironmentVariable("GAME_SERVER_UPGRADE_REQUIRED") == "1";
			if (port == 0) {
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			server.Port = port;
			server.listener = new HttpListener();
			server.listener.Prefixes.Add(server.Url + "/");
			server.listener.Start();
			Thread thread = new Thread(server.Loop);
			thread.IsBackground = true;
			thread.Start();
			return server;
		}

		public void Stop()
		{
			if (listener == null) return;
			listener.Close();
			listener = null;
		}

		private void Loop()
		{
			HttpListener l = listener;
			while (l != null && l.IsListening) {
				HttpListenerContext context;
				try { context = l.GetContext(); } catch (Exception) { return; }
				try { Handle(context); } catch (Exception e) { Reply(context, 500, e.Message); }
			}
		}

		private void Handle(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			string method = request.HttpMethod;
			string path = request.Url.AbsolutePath;
			Log("server: " + method + " " + path);
			string body;
			using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
			// GET carries the token in the query, POST in the header.
			string token = (method == "GET" ? request.QueryString["x-bribevel-token"] : request.Headers["X-BRIBEVEL-TOKEN"]) ?? string.Empty;
			bool get = method == "GET", post = method == "POST";
			lock (gate) {
				if (path == "/version" && get) VersionCheck(context);
				else if (path.EndsWith("-gamedata") && (get || post)) UserData(context, token, post ? body : null);
				else if (path.EndsWith("-ad") && (get || post)) AdCondition(context, token, post ? body : null);
				else if (path.EndsWith("-receipt") && post) Receipt(context, body);
				else if (path.EndsWith("/index") && get) MoreGameList(context);
				else if (path.EndsWith("/setUserApp") && get) Reply(context, 200, "{}");
				else if ((path.EndsWith(".png") || path.EndsWith(".jpg")) && get) Reply(context, 200, ""); // the more-games images: blank art
				else Reply(context, 404, "no route");
			}
		}

		// GET /version?version=V&os=O -> {server_version, client_version, upgrade_required}
		private void VersionCheck(HttpListenerContext context)
		{
			string client = context.Request.QueryString["version"];
			if (string.IsNullOrEmpty(client)) { Reply(context, 400, "no version"); return; }
			JObject reply = new JObject();
			reply["server_version"] = ServerVersion ?? client;
			reply["client_version"] = client;
			reply["upgrade_required"] = UpgradeRequired;
			Reply(context, 200, reply.ToString(Formatting.None));
		}

		// GET: the user data stored for the token ("{}" when none). POST: a UserInfo, or {"userOptionInfo": …}; its fields replace the stored ones.
		private void UserData(HttpListenerContext context, string token, string body)
		{
			JObject stored;
			userData.TryGetValue(token, out stored);
			if (body == null) { Reply(context, 200, stored != null ? stored.ToString(Formatting.None) : "{}"); return; }
			JObject posted;
			try { posted = JObject.Parse(body); } catch (JsonException) { Reply(context, 400, "bad json"); return; }
			if (stored == null) userData[token] = stored = new JObject();
			foreach (JProperty property in posted.Properties()) stored[property.Name] = property.Value;
			if (posted["saveCount"] != null) Log("server: stored user data, saveCount " + posted["saveCount"]);
			Reply(context, 200, "{}");
		}

		// GET -> {item, coin}: offered and not yet watched by this token. POST {"type": "coin"|"item"} marks one watched.
		private void AdCondition(HttpListenerContext context, string token, string body)
		{
			HashSet<string> watched;
			if (!adsWatched.TryGetValue(token, out watched)) adsWatched[token] = watched = new HashSet<string>();
			if (body != null) {
				string type = null;
				try { type = (string)JObject.Parse(body)["type"]; } catch (Exception) { }
				if (type != "coin" && type != "item") { Reply(context, 400, "bad type"); return; }
				watched.Add(type);
			}
			JObject reply = new JObject();
			reply["item"] = ItemAdOffered && !watched.Contains("item");
			reply["coin"] = CoinAdOffered && !watched.Contains("coin");
			Reply(context, 200, reply.ToString(Formatting.None));
		}

		// POST {premiumPackageBuy, premiumPackageReceipt, premiumPackageToken}: refused (403) unless AcceptReceipts.
		private void Receipt(HttpListenerContext context, string body)
		{
			if (AcceptReceipts) Reply(context, 200, "{}");
			else Reply(context, 403, "receipt refused");
		}

		// GET …/index?app_id&locale&adset_type&member_id -> {"content_list": [...]}
		private void MoreGameList(HttpListenerContext context)
		{
			JArray list = new JArray();
			foreach (object item in MoreGames) list.Add(item is string ? JToken.Parse((string)item) : JToken.FromObject(item));
			JObject reply = new JObject();
			reply["content_list"] = list;
			Reply(context, 200, reply.ToString(Formatting.None));
		}

		private static void Reply(HttpListenerContext context, int status, string text)
		{
			try {
				byte[] bytes = Encoding.UTF8.GetBytes(text);
				context.Response.StatusCode = status;
				context.Response.ContentType = status == 200 ? "application/json" : "text/plain";
				context.Response.ContentLength64 = bytes.Length;
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			} catch (Exception) { }
		}
	}
}
