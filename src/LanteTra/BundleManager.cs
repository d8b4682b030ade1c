/*
 * Keeps a name-keyed registry of asset bundles that are downloaded asynchronously through
 * Asset.Get and shared by reference count. BundleManager.Init must run first, because every other
 * static method reads the dictionary it creates. LoadBundle creates a BundleDescription on the
 * first request for a name and only adds a lock on later ones, while callbacks wait on onComplited
 * until the download arrives. UnloadBundle removes one lock at a time and unloads only at zero,
 * and BundleDescription.Unload throws unless BundleManager has raised unloadAllow around the call.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LanteTra.Net.Request;
using LanteTra.Develop;

namespace LanteTra
{
	/// <summary>
	/// Асинхронное представление асеет бандла. при получении вызывается колбек
	/// Разрушение бесполезно, т.к. не чейгда не будет доступен в этом классе после загрузки
	/// </summary>
	public class BundleDescription
	{
		public readonly string url, name;
		public bool loaded;
		/// <summary>
		/// Counts holders beyond the first: it starts at 0 and each repeated LoadBundle adds one,
		/// so a bundle loaded twice needs two UnloadBundle calls before it is really unloaded.
		/// </summary>
		public int lockCount = 0;
		private AssetBundle bundle;
		private UnityEngine.Object _mainAsset;
		private bool unloadDisabled;

		#region работа/загрузка
		public BundleDescription(string url, string name, bool lowPriority)
		{
			this.url = url;
			this.name = name;
			Asset.Get (url, (AssetBundle asset) => {
				// On a failed download the entry is forced out of the registry by zeroing its
				// locks. onComplited still fires with loaded left false, so subscribers must check
				// loaded before touching the bundle.
				if (asset == null) {
					DevTools.Report ("Asset bundle is null ", "URL: " + this.url, ReportLevel.warning);
					if (BundleManager.BundleExists (this.name)) {
						lockCount = 0;
						BundleManager.UnloadBundle (this.name);
					}
					if (onComplited != null) {
						onComplited (this);
					}
					return;
				}
				bundle = asset;
				loaded = true;
				if (onComplited != null) {
					onComplited (this);
				}
				return ;
			}, false, null,AssetLoadingErrorReporting.everything, lowPriority);
		}

		public AssetBundle GetBundle ()
		{
			if (!loaded) {
				throw new Exception ("Try get bundle '" + url + "' until loading complite");
			}
			return bundle;
		}

		public void PrewarmLoad ()
		{
			if (!loaded) {
				throw new Exception ("Try prewarm '" + url + "' until loading complite");
			}
			UnityEngine.Object[] all = bundle.LoadAllAssets ();
		}

		public string[] GetAssetsNames ()
		{
			if (!loaded) {
				throw new Exception ("Try get names from bundle '" + url + " until loading complite");
			}
			return bundle.GetAllAssetNames ();
		}

		public T GetObject<T> (string name) where T:UnityEngine.Object
		{
			if (!loaded) {
				throw new Exception ("Try load object from bundle '" + url + "'->" + name + " until loading complite");
			}
			T result = bundle.LoadAsset<T> (name);
			if (result == null) {
				throw new Exception ("Object " + name + " not exists in bundle " + url);
			}
			return result;
		}

		public T[] GetAllObjects<T> () where T:UnityEngine.Object
		{
			if (!loaded) {
				throw new Exception ("Try load object from bundle '" + url + "'->" + name + " until loading complite");
			}
			var result = bundle.LoadAllAssets<T> ();
			return result;
		}

		public T GetObjectOrNull<T> (string name) where T:UnityEngine.Object
		{
			if (!loaded) {
				throw new Exception ("Try load object from bundle '" + url + "'->" + name + " until loading complite");
			}
			// Checks the name first, so a missing asset returns null where GetObject would throw.
			if (!bundle.Contains (name)) {
				return null;
			}
			var result = bundle.LoadAsset<T> (name);
			return result;
		}

		public UnityEngine.Object mainAsset {
			get {
				if (!loaded) {
					throw new Exception ("Try get main asset '" + url + "' until loading complite");
				}
				if (bundle == null) {
					throw new Exception ("Try get main asset '" + url + "' with no bundle");
				}
				// The main asset is read from the bundle once and then served from _mainAsset.
				if (_mainAsset != null)
					return _mainAsset;
				_mainAsset = bundle.mainAsset;
				return _mainAsset;
			}
		}

		public void DisableFullUnload ()
		{
			// Makes Unload pass false to AssetBundle.Unload, so objects already loaded from this
			// bundle stay alive while the bundle itself is released.
			unloadDisabled = true;
		}

		public void Unload ()
		{
			// Only UnloadBundle and UnloadAllAssets set unloadAllow, so calling Unload directly
			// from anywhere else throws.
			if (!BundleManager.unloadAllow) {
				throw new Exception ("Cant't remove used asset bundle");
			}
			if (bundle != null) {
				bundle.Unload (!unloadDisabled);
				GameObject.Destroy (bundle);
			}
		}
		#endregion
		public event Action<BundleDescription> onComplited;

	}

	/// <summary>
	/// Управляет скачанными  AssetBundle
	/// </summary>
	public static class BundleManager
	{
		private static Dictionary<string, BundleDescription> bundles;

		public static void Init ()
		{
			if (bundles != null)
				return;
			bundles = new Dictionary<string, BundleDescription> (50);
		}
		/// <summary>
		/// Загружает AssetBundle (если его не было до этого, получает его асинхронно)
		/// </summary>
		/// <param name="url">Где на сервере лежит Бандл (прим: "assets/generated/lodable.unity3d"</param>
		/// <param name="name">Имя бандла внутри игры (Определяется если бы мы получали его в одном месте для разных целей ( в апк меняется тип компрессии )</param>
		/// <param name="onComplite">Колбек на окончание загрузки</param>	
		public static void LoadBundle (string url, string name, Action<BundleDescription> onComplite=null, bool lowPriority = false)
		{		
			// A repeat load for an existing name ignores url and lowPriority and adds a lock. It
			// then either queues the callback or runs it at once if the bundle is ready.
			if (bundles.ContainsKey (name)) {
				BundleDescription lBundle = bundles [name];
				lBundle.lockCount ++;
				if (!lBundle.loaded) {
					lBundle.onComplited += onComplite;
				} else {
					if (onComplite != null)
						onComplite (lBundle);
				}

				return;
			}
			BundleDescription nBundle = new BundleDescription (url, name, lowPriority);
			if (onComplite != null) {
				nBundle.onComplited += onComplite;
			}
			// Registered under name before the download finishes, so BundleExists is true and
			// later LoadBundle calls join this entry.
			bundles.Add (name, nBundle);
			
		}

		public static bool BundleExists(string name)
		{
			return bundles.ContainsKey(name);
		}


		/// <summary>
		/// Получает асет бандл
		/// </summary>
		/// <returns>The bundle.</returns>
		/// <param name="name">Name.</param>
		/// <exception cref="Exception">Exception.</exception>
		public static BundleDescription GetBundle (string name)
		{
			// Throws both for an unknown name and for a bundle still downloading; the callback
			// overload can wait instead.
			if (bundles.ContainsKey (name)) {
				BundleDescription bundle = bundles [name];
				if (!bundle.loaded) {
					throw new Exception ("Asset bundle " + name + " try using until loading complited");
				}
				return bundle;
			}
			throw new Exception ("Asset bundle " + name + " not loaded");
			
		}
		/// <summary>
		/// Get the specified name and loaded.
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="loaded">Если загружено -> true, Если ещё нет ->In Progress</param>
		public static void GetBundle (string name, Action<BundleDescription> loaded)
		{
			if (bundles.ContainsKey (name)) {
				BundleDescription bundle = bundles [name];
				// Only the immediate call is guarded; a callback queued here later runs from the
				// completion handler without this try/catch.
				if (!bundle.loaded) {
					bundle.onComplited += loaded;
				} else {
					try {
						loaded (bundle);
					} catch (System.Exception e) {
						LanteTra.Develop.DevTools.Report ("Bundle process exception. name " + name + " " + e.Message, "Stack:" + e.StackTrace, LanteTra.Develop.ReportLevel.error);
						Metrics.LogError ("Bundle process exception. name: " + name + " msg:" + e.Message, e.StackTrace);
					}
				}
				return;
			}
			throw new Exception ("Asset bundle " + name + " not loaded");
		}

		private static bool _removeAllow = false;

		public static bool unloadAllow {
			get { return _removeAllow; }
		}

		public static void UnloadBundle (BundleDescription bundle)
		{
			UnloadBundle (bundle.name);
		}
		/// <summary>
		/// Выгружает бандл
		/// </summary>
		/// <param name="name">Name.</param>
		/// <exception cref="Exception">Exception.</exception>
		public static void UnloadBundle (string name)
		{
			if (bundles.ContainsKey (name)) {
				BundleDescription bundle = bundles [name];
				// Example: after two LoadBundle calls lockCount is 1. The first UnloadBundle
				// lowers it to 0, and the second unloads the bundle and removes the entry.
				if (bundle.lockCount == 0) {
					_removeAllow = true;
					bundle.Unload ();
					_removeAllow = false;
					bundles.Remove (name);
				} else {
					bundle.lockCount--;
				}
			} else {
				// An unknown name does not throw here; it is only logged as a metrics event.
				Metrics.LogEvent ("issue", new MetricEventParam ("bundles", new MetricEventParam ("async unload", name)));
			}
		}
		/// <summary>
		/// Выгружает все AssetBundle
		/// </summary>
		public static void UnloadAllAssets ()
		{
			// Unloads every registered bundle whatever its lockCount and empties the registry.
			_removeAllow = true;
			foreach (BundleDescription desc in bundles.Values) {

				desc.Unload ();
						
			}
			bundles.Clear ();
			_removeAllow = false;

		}



	}
}
