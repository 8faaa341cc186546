// Stand-in for the engine's WWW: real HTTP with HttpClient on a thread (sent to API_SERVER's host when set), file: URLs read from disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		volatile bool done;
		byte[] data;
		string err;
		Dictionary<string, string> headersIn = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		CancellationTokenSource cts = new CancellationTokenSource();

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form?.data, form?.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			// file: URLs are read synchronously right here, so the request is already done when
			// the constructor returns; Unity loads them in the background.
			if (url != null && url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) { ReadFile(url); return; }
			Interlocked.Increment(ref EngineHost.HttpInFlight);
			var token = cts.Token;
			Task.Run(async () =>
			{
				try
				{
					var req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, Redirect(url));
					if (postData != null)
					{
						req.Content = new ByteArrayContent(postData);
						string ct = null;
						if (headers != null) headers.TryGetValue("Content-Type", out ct);
						req.Content.Headers.TryAddWithoutValidation("Content-Type", ct ?? "application/x-www-form-urlencoded");
					}
					if (headers != null)
						foreach (var h in headers)
							if (!h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) req.Headers.TryAddWithoutValidation(h.Key, h.Value);
					using (var res = await client.SendAsync(req, token))
					{
						var body = await res.Content.ReadAsByteArrayAsync(token);
						var hs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
						hs["STATUS"] = "HTTP/" + res.Version + " " + (int)res.StatusCode + " " + res.ReasonPhrase;
						foreach (var h in res.Headers) hs[h.Key] = string.Join(", ", h.Value);
						foreach (var h in res.Content.Headers) hs[h.Key] = string.Join(", ", h.Value);
						headersIn = hs;
						data = body;
						if (!res.IsSuccessStatusCode) err = (int)res.StatusCode + " " + res.ReasonPhrase;
					}
				}
				catch (Exception e) { err = e is TaskCanceledException ? "Request aborted" : e.Message; data = new byte[0]; }
				finally { done = true; Interlocked.Decrement(ref EngineHost.HttpInFlight); }
			});
		}

		// API_SERVER があればその host:port へ送る (path と query はそのまま)
		internal static string Redirect(string url)
		{
			string api = Environment.GetEnvironmentVariable("API_SERVER");
			if (string.IsNullOrEmpty(api) || !Uri.TryCreate(url, UriKind.Absolute, out var u) || (u.Scheme != "http" && u.Scheme != "https")) return url;
			if (!Uri.TryCreate(api, UriKind.Absolute, out var a)) return url;
			return new UriBuilder(u) { Scheme = a.Scheme, Host = a.Host, Port = a.Port }.Uri.ToString();
		}

		void ReadFile(string u)
		{
			string path = u.Substring(5);
			if (path.StartsWith("///")) path = path.Substring(2);
			else if (path.StartsWith("//")) path = path.Substring(2);
			path = Uri.UnescapeDataString(path);
			try { data = File.ReadAllBytes(path); }
			catch (Exception e) { data = new byte[0]; err = e is FileNotFoundException || e is DirectoryNotFoundException ? "Couldn't open file " + path : e.Message; }
			done = true;
		}

		public string url { get; private set; }
		public bool isDone => done;
		public override bool keepWaiting => !done;
		/// <summary>
		/// Progress jumps from 0 to 1 when the request finishes; Unity reports fractional progress
		/// while downloading.
		/// </summary>
		public float progress => done ? 1f : 0f;
		public float uploadProgress => done ? 1f : 0f;
		public int bytesDownloaded => done && data != null ? data.Length : 0;
		public string error => done ? err : null;
		public byte[] bytes => done ? data ?? new byte[0] : new byte[0];
		public int size => bytes.Length;
		public string text => done && data != null ? Encoding.UTF8.GetString(data) : "";
		public Dictionary<string, string> responseHeaders => done ? headersIn : new Dictionary<string, string>();
		public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
		public Texture2D textureNonReadable => texture;
		public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }
		string ClipName { get { try { return Path.GetFileNameWithoutExtension(new Uri(url, UriKind.RelativeOrAbsolute).IsAbsoluteUri ? new Uri(url).AbsolutePath : url); } catch { return ""; } } }
		public AudioClip GetAudioClip() => AudioClip.FromBytes(ClipName, bytes);
		/// <summary>
		/// The 3D, streaming and audio type arguments of these overloads are ignored, and all of
		/// them give the same clip; Unity uses them when it creates the clip.
		/// </summary>
		public AudioClip GetAudioClip(bool threeD) => GetAudioClip();
		public AudioClip GetAudioClip(bool threeD, bool stream) => GetAudioClip();
		public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType) => GetAudioClip();
		public AudioClip GetAudioClipCompressed() => GetAudioClip();
		public AudioClip GetAudioClipCompressed(bool threeD) => GetAudioClip();
		public AudioClip GetAudioClipCompressed(bool threeD, AudioType audioType) => GetAudioClip();

		public void Dispose() { if (!done) cts.Cancel(); }

		public static string EscapeURL(string s) => s == null ? null : WebUtility.UrlEncode(s);
		/// <summary>
		/// The encoding argument is ignored and the text is always escaped as UTF-8 by WebUtility;
		/// Unity escapes with the encoding given.
		/// </summary>
		public static string EscapeURL(string s, Encoding e) => EscapeURL(s);
		public static string UnEscapeURL(string s) => s == null ? null : WebUtility.UrlDecode(s);
		public static string UnEscapeURL(string s, Encoding e) => UnEscapeURL(s);
	}


	public class WWWForm
	{
		readonly List<(string name, byte[] data, string file, string mime)> fields = new List<(string, byte[], string, string)>();
		bool multipart;
		readonly string boundary = "----WWWForm" + Guid.NewGuid().ToString("N");
		public void AddField(string fieldName, string value) => AddField(fieldName, value, Encoding.UTF8);
		public void AddField(string fieldName, string value, Encoding e) => fields.Add((fieldName, e.GetBytes(value ?? ""), null, "text/plain; charset=\"utf-8\""));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
		public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, "file.dat", null);
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) => AddBinaryData(fieldName, contents, fileName, null);
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) { multipart = true; fields.Add((fieldName, contents ?? new byte[0], fileName ?? "file.dat", mimeType ?? "application/octet-stream")); }
		public Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", multipart ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded" } };
		public byte[] data
		{
			get
			{
				var o = new MemoryStream();
				if (!multipart)
				{
					var sb = new StringBuilder();
					foreach (var f in fields) { if (sb.Length > 0) sb.Append('&'); sb.Append(WebUtility.UrlEncode(f.name)).Append('=').Append(WebUtility.UrlEncode(Encoding.UTF8.GetString(f.data))); }
					return Encoding.UTF8.GetBytes(sb.ToString());
				}
				foreach (var f in fields)
				{
					var h = "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"" + (f.file != null ? "; filename=\"" + f.file + "\"" : "") + "\r\nContent-Type: " + f.mime + "\r\n\r\n";
					o.Write(Encoding.UTF8.GetBytes(h)); o.Write(f.data); o.Write(Encoding.UTF8.GetBytes("\r\n"));
				}
				o.Write(Encoding.UTF8.GetBytes("--" + boundary + "--\r\n"));
				return o.ToArray();
			}
		}
	}
}
