// Part of the Unity engine stand-in: WWW does real HTTP with HttpClient; the setting GAME_SERVER_HOST (e.g. "127.0.0.1:5123")
// sends each request for a host that is not a loopback address to that address instead, keeping its path and query.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient();

		volatile bool done;
		byte[] data = new byte[0];
		string failure;
		Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		AssetBundle bundle;

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
		{
		}

		public WWW(string url, byte[] postData) : this(url, postData, new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } })
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Run(url, postData, headers, null);
		}

		WWW(string url, string cacheKey)
		{
			this.url = url;
			byte[] cached;
			if (Caching.bundles.TryGetValue(cacheKey, out cached))
			{
				data = cached;
				done = true;
			}
			else
			{
				Run(url, null, null, cacheKey);
			}
		}

		// A bundle already downloaded under this version comes from the cache without a request.
		public static WWW LoadFromCacheOrDownload(string url, Hash128 hash)
		{
			return new WWW(url, url + "#" + hash);
		}

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url, url + "#" + version);
		}

		internal static Uri Route(string url)
		{
			Uri uri = new Uri(url);
			string server = Environment.GetEnvironmentVariable("GAME_SERVER_HOST");
			if (string.IsNullOrEmpty(server) || uri.IsLoopback) return uri;
			return new Uri("http://" + server + uri.PathAndQuery);
		}

		async void Run(string url, byte[] postData, Dictionary<string, string> requestHeaders, string cacheKey)
		{
			try
			{
				HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, Route(url));
				if (postData != null) request.Content = new ByteArrayContent(postData);
				if (requestHeaders != null)
				{
					foreach (KeyValuePair<string, string> header in requestHeaders)
					{
						if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
						{
							request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
						}
					}
				}
				using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
				{
					data = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					headers["STATUS"] = "HTTP/" + response.Version.ToString(2) + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
					foreach (KeyValuePair<string, IEnumerable<string>> header in response.Headers.Concat(response.Content.Headers))
					{
						headers[header.Key] = string.Join(", ", header.Value);
					}
					if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
					else if (cacheKey != null) Caching.bundles[cacheKey] = data;
				}
			}
			catch (Exception e)
			{
				failure = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
			done = true;
		}

		public string url { get; private set; }
		public bool isDone { get { return done; } }
		/// <summary>
		/// Jumps from 0 straight to 1 when the request ends; Unity's WWW reports the share
		/// downloaded so far in between.
		/// </summary>
		public float progress { get { return done ? 1f : 0f; } }
		public override bool keepWaiting { get { return !done; } }
		public string error { get { return failure; } }
		public byte[] bytes { get { return data; } }
		public Dictionary<string, string> responseHeaders { get { return headers; } }

		// The body as UTF-8, without a byte order mark.
		public string text
		{
			get
			{
				int start = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
				// Always decodes as UTF-8, whatever charset the response's Content-Type names,
				// while Unity takes the encoding from that charset and falls back to UTF-8 only
				// without one.
				return Encoding.UTF8.GetString(data, start, data.Length - start);
			}
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (bundle == null && done && failure == null) bundle = AssetBundle.Read(data);
				return bundle;
			}
		}

		/// <summary>
		/// Empty in this stub, so a request still running goes on to its end; Unity's Dispose
		/// aborts such a request and frees its data.
		/// </summary>
		public void Dispose()
		{
		}
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}

		public byte[] data
		{
			get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)))); }
		}

		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}
	}
}
