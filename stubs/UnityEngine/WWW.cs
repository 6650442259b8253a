// Stand-in for the engine's downloads (UnityEngine.WWW): real HTTP through HttpClient, which honours
// http_proxy. Asset bundles are art that can't be read here: their main asset is the placeholder the
// host hands in.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
	}

	public sealed class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		internal static int inFlight;

		readonly Task download;
		readonly string url;
		readonly int cachedVersion;
		string _text = string.Empty;
		string _error;

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form) : this(url, form, -1) { }

		WWW(string url, WWWForm form, int cachedVersion)
		{
			this.url = url;
			this.cachedVersion = cachedVersion;
			Interlocked.Increment(ref inFlight);
			download = Download(form);
		}

		async Task Download(WWWForm form)
		{
			try
			{
				HttpResponseMessage response = form == null ? await client.GetAsync(url)
					: await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
				_text = await response.Content.ReadAsStringAsync();
				if (!response.IsSuccessStatusCode) _error = (int)response.StatusCode + " " + response.ReasonPhrase;
				else if (cachedVersion >= 0) Caching.Remember(url, cachedVersion);
			}
			catch (Exception e)
			{
				_error = e.Message;
			}
			finally
			{
				Interlocked.Decrement(ref inFlight);
			}
		}

		public bool isDone { get { return download.IsCompleted; } }
		/// <summary>
		/// Jumps from 0 to 1 on completion. Unity's WWW reports fractional progress while a
		/// download runs.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public string error { get { return isDone ? _error : null; } }
		public string text { get { return isDone ? _text : string.Empty; } }
		public AssetBundle assetBundle { get { return isDone && _error == null ? new AssetBundle() : null; } }

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url, null, version);
		}

		/// <summary>
		/// Empty here. Unity's Dispose aborts a running download.
		/// </summary>
		public void Dispose() { }
	}

	public static class Caching
	{
		static readonly HashSet<string> cached = new HashSet<string>();

		internal static void Remember(string url, int version) { lock (cached) cached.Add(version + " " + url); }

		public static bool IsVersionCached(string url, int version) { lock (cached) return cached.Contains(version + " " + url); }
	}

	public sealed class AssetBundle
	{
		/// <summary>The blank placeholder object that every downloaded bundle holds here.</summary>
		public static Object placeholder;

		public Object mainAsset { get { return placeholder; } }
	}
}
