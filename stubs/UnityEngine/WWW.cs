// Stand-in for the Unity engine (UnityEngine): WWW and WWWForm, real HTTP through one shared HttpClient (default proxy).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine {
	public class WWWForm {
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
	}

	public class WWW {
		static HttpClient client;
		/// <summary>
		/// This cache lives in memory only and is lost when the process ends, unlike Unity's cache,
		/// which is kept on disk between runs.
		/// </summary>
		static readonly Dictionary<string, byte[]> bundleCache = new Dictionary<string, byte[]>();
		volatile bool done;
		byte[] data;
		string err;
		AssetBundle bundle;
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		public readonly string url;

		public WWW(string url) : this(url, new HttpRequestMessage(HttpMethod.Get, url), null) { }
		public WWW(string url, WWWForm form) : this(url, new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(form.fields) }, null) { }
		WWW(string url, HttpRequestMessage request, string cacheKey) {
			this.url = url;
			if (request == null) return;
			if (client == null) client = new HttpClient();
			Task.Run(async () => {
				try {
					using (HttpResponseMessage response = await client.SendAsync(request, cancel.Token)) {
						data = await response.Content.ReadAsByteArrayAsync(cancel.Token);
						if (!response.IsSuccessStatusCode) err = (int)response.StatusCode + " " + response.ReasonPhrase;
						else if (cacheKey != null) lock (bundleCache) bundleCache[cacheKey] = data;
					}
				} catch (Exception e) {
					err = e.Message;
				}
				done = true;
			});
		}

		public bool isDone { get { return done; } }
		public string error { get { return done ? err : null; } }
		public byte[] bytes { get { return done && data != null ? data : new byte[0]; } }
		public string text { get { return done && data != null ? System.Text.Encoding.UTF8.GetString(data) : ""; } }
		public AssetBundle assetBundle {
			get { return bundle ?? (done && err == null && data != null ? bundle = new AssetBundle(data) { name = url } : null); }
		}

		// Stops a request still under way.
		public void Dispose() { cancel.Cancel(); }

		// Like Uri.EscapeDataString, but spaces become '+'.
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }

		// Downloads once per url and version; later calls are answered from memory.
		public static WWW LoadFromCacheOrDownload(string url, int version) {
			string key = url + "#" + version;
			lock (bundleCache)
				if (bundleCache.TryGetValue(key, out byte[] cached))
					return new WWW(url, null, null) { data = cached, done = true };
			return new WWW(url, new HttpRequestMessage(HttpMethod.Get, url), key);
		}
	}
}
