/*
 * Downloads asset bundles through Unity's versioned WWW cache, merges concurrent requests for the
 * same URL and runs at most four downloads at once. Get first joins an active request for the URL,
 * then serves a bundle already held in memory, and only otherwise builds a new Asset, which starts
 * at once or waits in requestQueue. When its WWW finishes, Update hands the bundle, or null on
 * failure, to every assetLoaded subscriber, and Close passes the freed slot to the next queued
 * request.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanteTra.Develop;

namespace LanteTra.Net.Request
{
	[Flags]
	public enum AssetLoadingErrorReporting
	{
		/// <summary>
		/// Bit flags: downloadError is 1, parseError is 2, and everything sets both (3).
		/// </summary>
		downloadError = 1,
		parseError = 2,
		everything = downloadError | parseError
	}

	/// <summary>
	/// Загрузчик asset-бандлов с ignite
	/// не рабочий класс, используйте вместо его BundleManager
	/// </summary>
	public class Asset : Request
	{
		/// <summary>
		/// Запрашиваем бандл 
		/// </summary>
		/// <param name="url">URL запроса</param>
		/// <param name="callback">Колбэк по окончанию</param>
		/// <param name="cashing">Хранить ассет бандл после execute</param>
		/// <param name="onStatusChange">Метод исполниться при загрузке или закачки из интернета</param>
		public static Asset Get (string url, Action<AssetBundle> callback, bool cashing = true, Action<Asset> onStatusChange = null, AssetLoadingErrorReporting errorReporting = AssetLoadingErrorReporting.everything, bool lowPriority = false)
		{
			Asset request = null;
			if (activeRequest.ContainsKey (url)) {
				request = activeRequest [url];
				// A second Get for a URL still in flight adds its callback to that request; its
				// own cashing, errorReporting and lowPriority are ignored.
				request.assetLoaded += callback;
				if (onStatusChange != null) {
					request.statusChange += onStatusChange;
				}
				return request;
			}
			if (cashing && cashedAsset.ContainsKey (url)) {
				try {
					// A bundle already held in memory is handed over synchronously, and the method
					// returns null because no request object exists on this path.
					callback (cashedAsset [url]);
				} catch (Exception e) {
					DevTools.Report ("AssetBoundle processing exception: " + e.Message, "Asset " + url + "\n" + e.StackTrace, ReportLevel.warning);				
				}
				return request;
			}
			request = new Asset (url, cashing, errorReporting, lowPriority);
			request.assetLoaded += callback;
			activeRequest.Add (url, request);
			if (onStatusChange != null) {
				request.statusChange += onStatusChange;
			}
			return request;
		}
		private string fullURL;

		private event Action<AssetBundle> assetLoaded;

		private event Action<Asset> statusChange;

		private bool cashing;
		private bool lowPriority;
		private AssetLoadingErrorReporting errorReporting;
		private bool emulateProgress;
		//Активные асет запросы (в процессе работы) чтобы проверять не стоит ли такой запрос в очереди
		private static Dictionary<string, Asset> activeRequest;
		//закэшированные в диск ассеты
		private static Dictionary<string, AssetBundle> cashedAsset;
		//Версии эссетов определяющие файли в кэше диска
		private static Dictionary<string, int> assetVersions;
		//Ограничения на одновременные запросы
		private static Queue<Asset> requestQueue;
		private static int parallelRequest = 0;
		private static object criticalSection;
		private Asset (string url, bool cashing, AssetLoadingErrorReporting errorReporting = AssetLoadingErrorReporting.everything, bool lowPriority = false)
		{
			this.url = url;
			this.cashing = cashing;
			this.lowPriority = lowPriority;
			this.errorReporting = errorReporting;
			
			// With fewer than four running, the request takes a slot and Init starts the WWW now.
			// Otherwise it waits with www still null, so Update does nothing for it until another
			// request's Close dequeues it.
			lock (criticalSection) {
				if (parallelRequest < 4) {
					parallelRequest++;
					Init ();
				} else {
					requestQueue.Enqueue (this);
				}
			}
		}

		static Asset ()
		{
			activeRequest = new Dictionary<string, Asset> (10);
			cashedAsset = new Dictionary<string, AssetBundle> (200);
			assetVersions = new Dictionary<string, int> (1000);
			requestQueue = new Queue<Asset> (10);
			parallelRequest = 0;
			criticalSection = new object ();
		}
		#region реализация
		
		private void Init ()
		{
			string server = RequestManager.GetBestStaticServer ();
			fullURL = server + "/" + RequestManager.assetBoundlePrefix + url;
			// The version comes from AddAssetInBase and defaults to 1 for a URL never registered;
			// LoadFromCacheOrDownload uses it to pick the disk cache entry.
			int version = assetVersions.ContainsKey (url) ? assetVersions [url] : 1;
			int nameInd = url.LastIndexOf ('/');
			string fileName = nameInd != -1 ? url.Substring (nameInd) : url;
			
			// A bundle already cached on disk reports a fixed progress of 0.5 instead of the WWW's
			// own progress.
			if (Caching.IsVersionCached (fullURL, version)) {
				emulateProgress = true;
				if (statusChange != null) {
					statusChange (this);
				}
			}
			www = WWW.LoadFromCacheOrDownload (fullURL, version);
			if (lowPriority)
				www.threadPriority = ThreadPriority.Low;
		}

		public override void Update ()
		{
			base.Update ();
			if (www != null) {
				if (statusChange != null) {
					statusChange (this);
				}
				if (www.isDone) {
					bool error = false;
					if (www.error != null) {
						if ((errorReporting & AssetLoadingErrorReporting.downloadError) != 0) {
							DevTools.Report ("AssetBoundle '" + fullURL + "' download fail", "Reason " + url + "\n" + www.error, ReportLevel.warning);
						}
						error = true;
					}
					AssetBundle bundle = null;
					try {
						if (!error) {
							// A failed download or a failed decode leaves bundle null, and
							// subscribers are still called with that null.
							bundle = www.assetBundle;
							if (bundle == null && ((errorReporting & AssetLoadingErrorReporting.parseError) != 0)) {	
								DevTools.Report ("AssetBoundle '" + fullURL + "' decode fail", " ", ReportLevel.warning);
							}
						}
					} catch (Exception e) {
						DevTools.Report ("AssetBoundle '" + fullURL + "' decode exception", "Exception: " + e.Message + "\nstack" + e.StackTrace, ReportLevel.warning);
					}
					if (cashing && bundle != null) {
						cashedAsset [url] = bundle;
					}
					// A throwing subscriber is reported and the request still closes, so its slot
					// is released either way.
					try {
						assetLoaded (bundle);
					} catch (Exception e) {
						DevTools.Report ("AssetBoundle '" + fullURL + "' processing exception", "Exception: " + e.Message + "\nstack" + e.StackTrace, ReportLevel.error);
						Close ();
						return;
					}
					Close ();
				}
			}
		}

		internal override void Close ()
		{
			base.Close ();
			activeRequest.Remove (url);
			lock (criticalSection) {
				// Passes the freed slot straight to the next queued request without decrementing,
				// so at most four stay running.
				if (requestQueue.Count == 0) {
					parallelRequest--;
				} else {
					Asset request = requestQueue.Dequeue ();
					request.Init ();
				}
			}
		}
				#endregion
		/// <summary>
		/// Выгружает все кэширующиеся бандлы
		/// </summary>
		public static void UnloadAllAssets ()
		{
			AssetBundle ass;
			foreach (var h in cashedAsset) {
				ass = h.Value;
				if (ass) {
					ass.Unload (true);
				}
			}
			cashedAsset.Clear ();
			// Clearing versions means later requests fall back to version 1 until AddAssetInBase
			// runs again.
			assetVersions.Clear ();
		}

		/// <summary>
		/// Returns false when the URL already has a version, because Dictionary.Add throws on
		/// duplicates. Otherwise it reports whether that version is already in Unity's disk cache.
		/// </summary>
		public static bool AddAssetInBase (string url, int version)
		{
			try {
				assetVersions.Add (url, version);
			} catch (Exception e) {
				Debug.Log ("Exception on adding into database " + url + " " + version + "  " + e.Message);
				return false;
			}
			string server = RequestManager.GetBestStaticServer ();
			string fullURL = server + "/" + RequestManager.assetBoundlePrefix + url;
			return Caching.IsVersionCached (fullURL, version);
		}

		public Asset OnStatusChange (Action<Asset> onStatusChange)
		{
			statusChange += onStatusChange;
			return this;
		}

		public float progress {
			get {
				if (emulateProgress)
					return 0.5f;
				else
					return closed ? 1 : www.progress;
			}
		}
	}
}
