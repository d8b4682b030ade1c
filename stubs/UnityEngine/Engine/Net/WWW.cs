// Stand-in for the Unity engine: WWW, a download. It runs in the background (HttpClient, or the file
// of a file:// address); the game polls isDone each frame. LoadFromCacheOrDownload keeps what it
// downloads in the cache on disk (see Caching) and reads it from there the next time. GAME_HOSTS maps host
// names to addresses as a device's hosts file does (see StandInSettings); the cache keeps the game's address.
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
	public class WWW : IDisposable
	{
		private static readonly HttpClient client = new HttpClient();

		private readonly string _url;
		private readonly CancellationTokenSource cancel = new CancellationTokenSource();
		private volatile bool _isDone;
		private string _error;
		private byte[] _bytes = new byte[0];
		private Dictionary<string, string> _headers = new Dictionary<string, string>();
		private long received;
		private long expected = -1;
		private AssetBundle _assetBundle;
		private bool bundleRead;

		// the download's priority against other work; the machine's scheduler decides here
		public ThreadPriority threadPriority = ThreadPriority.Normal;

		public WWW(string url) : this(url, -1)
		{
		}

		// version >= 0: through the cache
		private WWW(string url, int version)
		{
			_url = url;
			Task.Run(() => Fetch(version));
		}

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url, version);
		}

		// the text with the characters an address can't hold written as %XX (a space as +)
		public static string EscapeURL(string s)
		{
			return WebUtility.UrlEncode(s);
		}

		public string url
		{
			get { return _url; }
		}

		public bool isDone
		{
			get { return _isDone; }
		}

		// null while loading and after success; else what went wrong ("404 Not Found", a network error)
		public string error
		{
			get { return _isDone ? _error : null; }
		}

		public float progress
		{
			get
			{
				if (_isDone) return 1f;
				long total = Interlocked.Read(ref expected);
				return total > 0 ? Math.Min(0.99f, (float)Interlocked.Read(ref received) / total) : 0f;
			}
		}

		public byte[] bytes
		{
			get { return _isDone ? _bytes : new byte[0]; }
		}

		public string text
		{
			get { return _isDone ? Encoding.UTF8.GetString(_bytes) : string.Empty; }
		}

		// the status line under "STATUS", the other headers by their names in capitals
		public Dictionary<string, string> responseHeaders
		{
			get { return _isDone ? _headers : new Dictionary<string, string>(); }
		}

		// the data as an image (PNG); data that is not an image gives a blank texture, as in Unity
		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				if (_isDone) t.LoadImage(_bytes);
				return t;
			}
		}

		public void LoadImageIntoTexture(Texture2D tex)
		{
			if (_isDone) tex.LoadImage(_bytes);
		}

		// the data as a bundle (AssetBundle's file format), made once; null when it is none
		public AssetBundle assetBundle
		{
			get
			{
				if (!_isDone || _error != null) return null;
				if (!bundleRead)
				{
					bundleRead = true;
					_assetBundle = AssetBundle.FromBytes(_bytes, _url);
				}
				return _assetBundle;
			}
		}

		public void Dispose()
		{
			cancel.Cancel();
		}

		// the address with its host replaced as GAME_HOSTS maps it ("host=address[:port],...")
		private static Uri Mapped(Uri uri)
		{
			foreach (string pair in StandInSettings.Get("GAME_HOSTS", string.Empty).Split(','))
			{
				string[] p = pair.Split('=');
				if (p.Length != 2 || !string.Equals(p[0].Trim(), uri.Host, StringComparison.OrdinalIgnoreCase)) continue;
				UriBuilder mapped = new UriBuilder(uri);
				string[] address = p[1].Trim().Split(':');
				mapped.Host = address[0];
				if (address.Length > 1) mapped.Port = int.Parse(address[1]);
				return mapped.Uri;
			}
			return uri;
		}

		private async Task Fetch(int version)
		{
			try
			{
				if (version >= 0 && Caching.IsVersionCached(_url, version))
				{
					_bytes = File.ReadAllBytes(Caching.FileOf(_url, version));
					_headers["STATUS"] = "HTTP/1.1 200 OK";
					return;
				}
				Uri uri = new Uri(_url);
				if (uri.IsFile)
				{
					if (!File.Exists(uri.LocalPath))
					{
						_error = "Couldn't open file " + uri.LocalPath;
						return;
					}
					_bytes = File.ReadAllBytes(uri.LocalPath);
					_headers["STATUS"] = "HTTP/1.1 200 OK";
				}
				else
				{
					using (HttpResponseMessage response = await client.GetAsync(Mapped(uri), HttpCompletionOption.ResponseHeadersRead, cancel.Token))
					{
						Dictionary<string, string> headers = new Dictionary<string, string>();
						headers["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
						foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers) headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers) headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						_headers = headers;
						Interlocked.Exchange(ref expected, response.Content.Headers.ContentLength ?? -1);
						MemoryStream body = new MemoryStream();
						using (Stream s = await response.Content.ReadAsStreamAsync(cancel.Token))
						{
							byte[] buffer = new byte[81920];
							int n;
							while ((n = await s.ReadAsync(buffer, 0, buffer.Length, cancel.Token)) > 0)
							{
								body.Write(buffer, 0, n);
								Interlocked.Add(ref received, n);
							}
						}
						_bytes = body.ToArray();
						if (!response.IsSuccessStatusCode)
						{
							_error = (int)response.StatusCode + " " + response.ReasonPhrase;
							return;
						}
					}
				}
				if (version >= 0) Caching.Store(_url, version, _bytes);
			}
			catch (OperationCanceledException)
			{
				_error = "aborted";
			}
			catch (Exception e)
			{
				_error = e.Message;
			}
			finally
			{
				_isDone = true;
			}
		}
	}

	public enum ThreadPriority
	{
		Low,
		BelowNormal,
		Normal,
		High
	}
}
