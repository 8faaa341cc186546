// Stand-in for the game's API and download server: answers the client's envelope from api/<name>.json and serves files/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
	public static class Server
	{
		static HttpListener listener;
		static string baseUrl;
		static readonly object gate = new object();

		/// <summary>Remaining forced failures per api name (GAME_SERVER_FAIL).</summary>
		static readonly Dictionary<string, (int times, int code)> failures = new Dictionary<string, (int, int)>();
		/// <summary>Parameters added to every API request (GAME_SERVER_PARAMS = k=v[&amp;k2=v2]), for a test's variant files.</summary>
		static readonly Dictionary<string, string> extraParams = new Dictionary<string, string>();
		/// <summary>Users who answered their room's message (post_compel_message_api): myroom_top_api no longer offers it to them.</summary>
		static readonly HashSet<string> compelAnswered = new HashSet<string>();

		/// <summary>The folder holding api/ and files/.</summary>
		public static string Root = FindRoot();

		/// <summary>Starts the server once on a free port of 127.0.0.1 and returns its base URL.</summary>
		public static string Start()
		{
			lock (gate) {
				if (listener != null) return baseUrl;
				ReadFailures(Environment.GetEnvironmentVariable("GAME_SERVER_FAIL"));
				foreach (var pair in (Environment.GetEnvironmentVariable("GAME_SERVER_PARAMS") ?? "").Split('&', StringSplitOptions.RemoveEmptyEntries)) {
					int eq = pair.IndexOf('=');
					if (eq > 0) extraParams[pair.Substring(0, eq)] = pair.Substring(eq + 1);
				}
				for (int attempt = 0; ; attempt++) {
					var probe = new TcpListener(IPAddress.Loopback, 0);
					probe.Start();
					int port = ((IPEndPoint)probe.LocalEndpoint).Port;
					probe.Stop();
					var l = new HttpListener();
					l.Prefixes.Add("http://127.0.0.1:" + port + "/");
					try {
						l.Start();
					} catch (HttpListenerException) when (attempt < 5) {
						continue;
					}
					listener = l;
					baseUrl = "http://127.0.0.1:" + port;
					break;
				}
				new Thread(Loop) { IsBackground = true, Name = "GameServer" }.Start();
				return baseUrl;
			}
		}

		static string FindRoot()
		{
			foreach (var dir in new[] { AppContext.BaseDirectory, Path.GetDirectoryName(typeof(Server).Assembly.Location) }) {
				if (!string.IsNullOrEmpty(dir) && Directory.Exists(Path.Combine(dir, "api"))) return dir;
			}
			return AppContext.BaseDirectory;
		}

		/// <summary>GAME_SERVER_FAIL = name[:times[:code]],...  (times 0 or none: always).</summary>
		static void ReadFailures(string spec)
		{
			if (string.IsNullOrEmpty(spec)) return;
			foreach (var item in spec.Split(',', StringSplitOptions.RemoveEmptyEntries)) {
				var p = item.Trim().Split(':');
				int times = p.Length > 1 ? int.Parse(p[1]) : 0;
				int code = p.Length > 2 ? int.Parse(p[2]) : 500;
				failures[p[0]] = (times <= 0 ? int.MaxValue : times, code);
			}
		}

		static void Loop()
		{
			while (listener.IsListening) {
				HttpListenerContext ctx;
				try {
					ctx = listener.GetContext();
				} catch (Exception) {
					return;
				}
				Task.Run(() => Handle(ctx));
			}
		}

		static void Handle(HttpListenerContext ctx)
		{
			try {
				string path = ctx.Request.Url.AbsolutePath;
				if (path.EndsWith(".php", StringComparison.OrdinalIgnoreCase)) {
					Api(ctx, Path.GetFileNameWithoutExtension(path));
				} else {
					Download(ctx, path);
				}
			} catch (Exception e) {
				Console.Error.WriteLine("[GameServer] " + ctx.Request.Url + " : " + e);
				try { Reply(ctx, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message)); } catch (Exception) { }
			}
		}

		// ------------------------------------------------------------------ API

		static void Api(HttpListenerContext ctx, string name)
		{
			var form = ReadParams(ctx.Request);
			if (!form.TryGetValue("param", out string param)) {
				// 平打ち: the file as it stands, no envelope.
				string plain = LoadApi(name, form);
				Console.Error.WriteLine("[GameServer] plain " + name + (plain == null ? " (no file)" : ""));
				if (plain == null) Reply(ctx, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
				else Reply(ctx, 200, "application/json", Encoding.UTF8.GetBytes(Fill(plain, new Dictionary<string, string>(), form)));
				return;
			}

			form.TryGetValue("dlap_uid", out string uid);
			var request = Envelope.Open(param, uid);
			if (request == null) {
				Console.Error.WriteLine("[GameServer] " + name + ": param does not decrypt");
				Reply(ctx, 200, "application/json", Envelope.Error(9999, "param could not be read"));
				return;
			}
			foreach (var q in form) {
				if (q.Key != "param" && !request.ContainsKey(q.Key)) request[q.Key] = q.Value;
			}
			foreach (var e in extraParams) {
				if (!request.ContainsKey(e.Key)) request[e.Key] = e.Value;
			}

			lock (gate) {
				if (failures.TryGetValue(name, out var f) && f.times > 0) {
					failures[name] = (f.times - 1, f.code);
					Console.Error.WriteLine("[GameServer] " + name + ": forced error " + f.code);
					Reply(ctx, 200, "application/json", Envelope.Error(f.code, FailMessage(f.code)));
					return;
				}
			}

			var vars = new Dictionary<string, string>();
			vars["uid"] = request.TryGetValue("dlap_uid", out string u) ? u : string.Empty;
			string text = LoadApi(name, request);
			if (text == null) {
				Console.Error.WriteLine("[GameServer] " + name + ": no api/" + name + ".json");
				Reply(ctx, 200, "application/json", Envelope.Error(404, string.Empty));
				return;
			}
			// A reply that hands out a secret key hands out an account (registration, a transfer that matched).
			if (text.Contains("{{secret_key}}")) {
				Register(vars);
			}
			var data = JsonNode.Parse(Fill(text, vars, request), documentOptions: new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
			if (name == "download_api") {
				DlcList(data, request);
			}
			if (name == "get_search_result_api") {
				Search(data, request);
			}
			lock (gate) {
				if (name == "post_compel_message_api") compelAnswered.Add(vars["uid"]);
				if (name == "myroom_top_api" && compelAnswered.Contains(vars["uid"]) && data?["myroom_data"]?["chara_info"] is JsonObject chara) chara["compel_message_flag"] = false;
			}
			Console.Error.WriteLine("[GameServer] " + name + " ok (uid " + vars["uid"] + ")");
			Reply(ctx, 200, "application/json", Envelope.Ok(data));
		}

		/// <summary>The notice a server sends with its maintenance codes (7000: all, 7001: a part); other forced errors carry none.</summary>
		static string FailMessage(int code)
		{
			return code == 7000 ? "The server is under maintenance. Please try again later."
				: code == 7001 ? "This feature is under maintenance. Please try again later." : string.Empty;
		}

		/// <summary>A new user: uid, install token and the AES key the client uses from now on.</summary>
		static void Register(Dictionary<string, string> vars)
		{
			// The client keeps the uid as handed out and decodes it (Base64) where it needs the number.
			string uid = Convert.ToBase64String(Encoding.UTF8.GetBytes(RandomNumberGenerator.GetInt32(100000000, 999999999).ToString()));
			string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
			vars["uid"] = uid;
			vars["install_token"] = token;
			vars["secret_key"] = Envelope.UserKey(uid);
		}

		/// <summary>Keeps the dlc_list items of the asked download groups and fills each empty hash with the file's MD5.</summary>
		static void DlcList(JsonNode data, Dictionary<string, string> request)
		{
			if (data?["dlc_list"] is not JsonArray list) return;
			var groups = new HashSet<string>();
			if (request.TryGetValue("download_group_list", out string g) && g.StartsWith("[")) {
				foreach (var e in JsonNode.Parse(g).AsArray()) groups.Add(e.ToString());
			}
			foreach (var item in list.ToList()) {
				if (groups.Count > 0 && !groups.Contains(item["download_group"]?.ToString())) {
					list.Remove(item);
					continue;
				}
				if (string.IsNullOrEmpty(item["hash"]?.ToString())) {
					string rel = "/dlc/" + item["file_dir"] + item["file_path"];
					byte[] bytes = FileBytes(rel);
					item["hash"] = bytes == null ? string.Empty : Convert.ToHexString(MD5.HashData(bytes));
				}
			}
		}

		/// <summary>
		/// Fills the search's three lists from top_api.json's master data: a title, story or character is a hit when each
		/// free word stands in its name (a title's kana and characters' names, a story's character's name count too) and
		/// each tag is its own or its title's (a character: its route story's). A page is limit_max hits from limit_min.
		/// </summary>
		static void Search(JsonNode data, Dictionary<string, string> request)
		{
			var master = JsonNode.Parse(LoadApi("top_api", new Dictionary<string, string>()), documentOptions: new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true })["common_master_data"];
			string[] Words(string key) => request.TryGetValue(key, out string v) && v.StartsWith("[") ? JsonNode.Parse(v).AsArray().Select(w => w.ToString()).ToArray() : new string[0];
			string[] words = Words("free_words"), tags = Words("tags").Select(t => t.TrimStart('#')).ToArray();
			var tagIds = master["m_tag"].AsArray().Where(t => tags.Contains(t["name"].ToString())).Select(t => (int)t["tag"]).ToList();
			if (tagIds.Count < tags.Length) tagIds.Add(-1);   // a tag the master does not know matches nothing
			var titles = master["m_title"].AsArray();
			var stories = master["m_gstory"].AsObject().Select(kv => kv.Value).ToList();
			var charas = master["m_chara"].AsArray();
			IEnumerable<int> TitleTags(int tid) => master["r_title_tag"].AsArray().Where(r => (int)r["tid"] == tid).Select(r => (int)r["tag"]);
			IEnumerable<int> StoryTags(JsonNode g) => master["r_gstory_tag"].AsArray().Where(r => (int)r["gsid"] == (int)g["gsid"]).Select(r => (int)r["tag"]).Concat(TitleTags((int)g["tid"]));
			string CharaName(int cid) => charas.FirstOrDefault(c => (int)c["cid"] == cid)?["name"]?.ToString() ?? "";
			bool Hit(string text, IEnumerable<int> own) => words.All(w => text.Contains(w, StringComparison.OrdinalIgnoreCase)) && tagIds.All(own.Contains);
			JsonNode TitleOf(JsonNode g) => titles.First(t => (int)t["tid"] == (int)g["tid"]);
			JsonObject Item(string idKey, int id, string name, string date, string caption, IEnumerable<JsonNode> rated) => new JsonObject {
				[idKey] = id, ["target_name"] = name, ["target_release_date"] = date, ["caption"] = caption,
				["total_rating_avg"] = Math.Round(rated.Average(g => (double)g["ra"]), 1), ["total_rating_count"] = rated.Sum(g => (int)g["rc"]) };
			var hits = new Dictionary<string, List<JsonObject>> {
				["title_list"] = titles.Where(t => Hit(t["name"] + " " + t["kana"] + " " + string.Join(" ", charas.Where(c => (int)c["tid"] == (int)t["tid"]).Select(c => c["name"])), TitleTags((int)t["tid"])))
					.Select(t => Item("m_title_id", (int)t["tid"], t["name"].ToString(), t["release_date"].ToString(), t["cptn"].ToString(), stories.Where(g => (int)g["tid"] == (int)t["tid"]))).ToList(),
				["gstory_list"] = stories.Where(g => Hit(g["name"] + " " + CharaName((int)g["cid"]), StoryTags(g)))
					.Select(g => Item("m_gstory_id", (int)g["gsid"], g["name"].ToString(), TitleOf(g)["release_date"].ToString(), g["detail"].ToString() != "" ? g["detail"].ToString() : "A route of " + TitleOf(g)["name"] + ".", new[] { g })).ToList(),
				["chara_list"] = charas.Select(c => (c, g: stories.FirstOrDefault(g => (int)g["cid"] == (int)c["cid"]))).Where(cg => cg.g != null && Hit(cg.c["name"].ToString(), StoryTags(cg.g)))
					.Select(cg => { var item = Item("m_chara_id", (int)cg.c["cid"], cg.c["name"].ToString(), TitleOf(cg.g)["release_date"].ToString(), "", new[] { cg.g }); item["m_gstory_id"] = (int)cg.g["gsid"]; return item; }).ToList(),
			};
			int Number(string key, int none) => request.TryGetValue(key, out string v) ? int.Parse(v) : none;
			int min = Number("limit_min", 0), max = Number("limit_max", 10);
			foreach (var kv in hits) {
				data[kv.Key] = new JsonObject { ["limit_min"] = min, ["limit_max"] = max, ["sort_type"] = Number("sort_type", 1), ["order_type"] = Number("order_type", 0),
					["list"] = new JsonArray(kv.Value.Skip(min).Take(max).ToArray()) };
			}
		}

		/// <summary>api/&lt;name&gt;@k=v[&amp;k2=v2].json when every k=v matches the request (the most pairs win), else api/&lt;name&gt;.json.</summary>
		static string LoadApi(string name, Dictionary<string, string> request)
		{
			string dir = Path.Combine(Root, "api");
			string best = null;
			int bestCount = 0;
			if (Directory.Exists(dir)) {
				foreach (string file in Directory.GetFiles(dir, name + "@*.json")) {
					string spec = Path.GetFileNameWithoutExtension(file).Substring(name.Length + 1);
					var pairs = spec.Split('&');
					bool all = pairs.All(pair => {
						int eq = pair.IndexOf('=');
						return eq > 0 && request.TryGetValue(pair.Substring(0, eq), out string v) && v == pair.Substring(eq + 1);
					});
					if (all && pairs.Length > bestCount) {
						best = file;
						bestCount = pairs.Length;
					}
				}
			}
			if (best != null) Console.Error.WriteLine("[GameServer] " + name + " answers " + Path.GetFileName(best));
			best = best ?? Path.Combine(dir, name + ".json");
			return File.Exists(best) ? File.ReadAllText(best) : null;
		}

		/// <summary>{{name}} in the file: uid, install_token, secret_key, now (unix seconds), today (yyyy-MM-dd HH:mm:ss) or a request parameter.</summary>
		static string Fill(string text, Dictionary<string, string> vars, Dictionary<string, string> request)
		{
			if (!text.Contains("{{")) return text;
			var sb = new StringBuilder();
			int pos = 0;
			while (true) {
				int start = text.IndexOf("{{", pos, StringComparison.Ordinal);
				int end = start < 0 ? -1 : text.IndexOf("}}", start, StringComparison.Ordinal);
				if (end < 0) { sb.Append(text, pos, text.Length - pos); break; }
				sb.Append(text, pos, start - pos);
				string key = text.Substring(start + 2, end - start - 2).Trim();
				string value;
				if (!vars.TryGetValue(key, out value) && !request.TryGetValue(key, out value)) {
					value = key == "now" ? DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString()
						: key == "today" ? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") : string.Empty;
				}
				string escaped = JsonSerializer.Serialize(value ?? string.Empty);
				sb.Append(escaped, 1, escaped.Length - 2);
				pos = end + 2;
			}
			return sb.ToString();
		}

		static Dictionary<string, string> ReadParams(HttpListenerRequest req)
		{
			var map = new Dictionary<string, string>();
			AddQuery(map, req.Url.Query.TrimStart('?'));
			if (!req.HasEntityBody) return map;
			string body;
			using (var reader = new StreamReader(req.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
			if ((req.ContentType ?? string.Empty).Contains("json")) {
				foreach (var p in JsonNode.Parse(body).AsObject()) map[p.Key] = Envelope.Text(p.Value);
			} else {
				AddQuery(map, body);
			}
			return map;
		}

		static void AddQuery(Dictionary<string, string> map, string query)
		{
			foreach (var pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries)) {
				int eq = pair.IndexOf('=');
				string k = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
				map[k] = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
			}
		}

		// ------------------------------------------------------------------ downloads

		static void Download(HttpListenerContext ctx, string path)
		{
			byte[] bytes = FileBytes(path);
			Console.Error.WriteLine("[GameServer] file " + path + (bytes == null ? " 404" : ""));
			if (bytes == null) Reply(ctx, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
			else Reply(ctx, 200, "application/octet-stream", bytes);
		}

		/// <summary>files/&lt;path&gt;, or a blank placeholder for an image or sound that has no file.</summary>
		static byte[] FileBytes(string path)
		{
			string rel = Uri.UnescapeDataString(path).TrimStart('/');
			if (rel.Contains("..")) return null;
			string file = Path.Combine(Root, "files", rel);
			if (File.Exists(file)) return File.ReadAllBytes(file);
			switch (Path.GetExtension(rel).ToLowerInvariant()) {
			case ".png":
			case ".jpg":
			case ".jpeg":
				return Placeholder.Png;
			case ".wav":
			case ".ogg":
			case ".mp3":
				return Placeholder.Wav;
			default:
				return null;
			}
		}

		static void Reply(HttpListenerContext ctx, int status, string type, byte[] body)
		{
			ctx.Response.StatusCode = status;
			ctx.Response.ContentType = type;
			ctx.Response.ContentLength64 = body.Length;
			ctx.Response.OutputStream.Write(body, 0, body.Length);
			ctx.Response.Close();
		}
	}
}
