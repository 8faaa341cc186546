// Stand-in for the Java HTTP plug-in (VHttpPlugin) that VHttp reaches through AndroidJavaObject: real HTTP with HttpClient on a thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Plugins
{
	[JavaStandIn("com.voltage.VHttpPlugin")]
	public class VHttpPlugin
	{
		/// <summary>HttpURLConnection's answer when no HTTP reply came.</summary>
		public const int NO_RESPONSE = -1;
		public const int TIMEOUT = 408;

		static readonly HttpClient client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

		int state;
		float progress;
		byte[] response;

		/// <summary>Starts the request on a thread: POST of the params as a form when jsonParam holds any, else GET.</summary>
		public void vhttpRequest(string url, int timeout, string jsonHeader, string jsonParam)
		{
			Interlocked.Increment(ref EngineHost.HttpInFlight);
			Task.Run(() => Run(WWW.Redirect(url), timeout, jsonHeader, jsonParam));
		}

		/// <summary>0 while the request runs, then the HTTP status (408 on timeout, -1 without reply).</summary>
		public int vhttpGetState() { return Volatile.Read(ref state); }

		public float vhttpGetProgress() { return progress; }

		public byte[] vhttpGetResponse() { return response; }

		async Task Run(string url, int timeout, string jsonHeader, string jsonParam)
		{
			int code = NO_RESPONSE;
			try {
				using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(timeout > 0 ? timeout : 8))) {
					var param = ReadMap(jsonParam);
					var req = new HttpRequestMessage(param.Count > 0 ? HttpMethod.Post : HttpMethod.Get, url);
					if (param.Count > 0) {
						req.Content = new FormUrlEncodedContent(param);
					}
					foreach (var h in ReadMap(jsonHeader)) {
						if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null) {
							req.Content.Headers.Remove(h.Key);
							req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					}
					using (var res = await client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, cts.Token)) {
						long total = res.Content.Headers.ContentLength ?? -1;
						var body = new MemoryStream();
						using (var stream = await res.Content.ReadAsStreamAsync(cts.Token)) {
							var buf = new byte[16384];
							int n;
							while ((n = await stream.ReadAsync(buf, 0, buf.Length, cts.Token)) > 0) {
								body.Write(buf, 0, n);
								if (total > 0) progress = (float)body.Length / total;
							}
						}
						response = body.ToArray();
						progress = 1f;
						code = (int)res.StatusCode;
					}
				}
			} catch (OperationCanceledException) {
				code = TIMEOUT;
			} catch (Exception e) {
				Console.Error.WriteLine("[VHttpPlugin] " + url + " : " + e.Message);
				code = NO_RESPONSE;
			} finally {
				Volatile.Write(ref state, code);
				Interlocked.Decrement(ref EngineHost.HttpInFlight);
			}
		}

		static Dictionary<string, string> ReadMap(string json)
		{
			var map = new Dictionary<string, string>();
			if (string.IsNullOrEmpty(json)) return map;
			using (var doc = JsonDocument.Parse(json)) {
				foreach (var p in doc.RootElement.EnumerateObject()) {
					map[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString()
						: p.Value.ValueKind == JsonValueKind.Null ? string.Empty : p.Value.GetRawText();
				}
			}
			return map;
		}
	}
}
