/*
 * Static, process-wide caches keyed by string hold textures, loaded sound bundles and single audio
 * clips. LoadSoundAsset marks a sound name as loading and asks BundleManager for the
 * "sound/snd-<name>" bundle. When it arrives, each clip is stored as "<name>.<clip>", the bundle
 * is stored under its path, and the caller's callback runs along with any callbacks queued by
 * callers that came while the load was in flight. UnloadSoundAsset undoes these steps, and lookups
 * of unknown textures or clips report a warning and return null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanteTra.Develop;

namespace LanteTra {

    public class CachManager {
		private static Dictionary<string, Texture> texturePool = new Dictionary<string, Texture>(50);
		private static Dictionary<string, BundleDescription> assetPool = new Dictionary<string, BundleDescription>(250);
		private static Dictionary<string, AudioClip> soundPool = new Dictionary<string, AudioClip>(250);
        private static Dictionary<string, bool> soundAssetLoading = new Dictionary<string, bool>(10);
        private static Dictionary<string, Action> soundAssetWaiting = new Dictionary<string, Action>(10);
		////////////////////////////////////////////////////Текстуры/////////////////////////////////////

		public static bool ContainsTexture(string texture) { return texturePool.ContainsKey(texture); }
		/// <summary>
		/// Callers that cannot accept null should check ContainsTexture first, because an unknown
		/// key gives a warning report and a null result.
		/// </summary>
		public static Texture GetTexture(string texture) { 			
			if(texturePool.ContainsKey(texture)){ return texturePool[texture]; }	

			DevTools.Report("Unknown texture: " + texture,"CachManager.GetTexture", ReportLevel.warning);
			return null; 
		}
		public static void SetTexture(string name,Texture texture) {
			// Assigning through the indexer replaces any texture already stored under the same
			// name instead of throwing.
			texturePool[name] = texture;
		}
		//////////////////////////////////////////////идлы////////////////////////////////////////////////////
		public static bool ContainsAsset(string asset){ return assetPool.ContainsKey(asset); }

        /// <summary>
        /// A name already in soundAssetLoading is either finished, when its bundle is in assetPool
        /// and the callback runs at once, or still loading, when the callback is added to the
        /// waiting list. Only the first request for a name starts a BundleManager load.
        /// </summary>
        public static void LoadSoundAsset(string name, Action readyAction = null) {
			lock (soundAssetLoading) {
				if (soundAssetLoading.ContainsKey(name)) {
					if (assetPool.ContainsKey("sound/snd-" + name)) {
						if (readyAction != null) { readyAction(); }
					} else if (readyAction != null) {
						Action waiting;
						soundAssetWaiting.TryGetValue(name, out waiting);
						// Combining delegates with + treats a missing entry (null) as empty, so
						// the first waiter becomes the whole list and later waiters are appended
						// in call order.
						soundAssetWaiting[name] = waiting + readyAction;
					}
					return;
				}
				soundAssetLoading[name] = true;
	            BundleManager.LoadBundle("sound/snd-" + name, "snd-" + name, (BundleDescription bundle) => {
		            foreach (var c in bundle.GetAllObjects<AudioClip>()) {
			            // The clip key is the sound name, a dot and the clip's own name, so name
			            // "ui" with clip "click" gives "ui.click". UnloadSoundAsset relies on this
			            // prefix.
			            SetSound(name + '.' + c.name, c);
		            }
		            assetPool.Add("sound/snd-" + name, bundle);
		            if (readyAction != null) { readyAction(); }
		            // Waiting callbacks are taken and removed under the lock, then invoked outside
		            // it, so a callback can call LoadSoundAsset again without running while the
		            // lock is held.
		            Action pending;
		            lock (soundAssetLoading) {
			            soundAssetWaiting.TryGetValue(name, out pending);
			            soundAssetWaiting.Remove(name);
		            }
		            if (pending != null) { pending(); }
	            }, false);
			}
        }
		/// <summary>
		/// Reverses LoadSoundAsset for one name. Afterwards its clips, bundle entry and loading
		/// mark are gone, so a later LoadSoundAsset starts a new load.
		/// </summary>
		public static void UnloadSoundAsset(string name) {
            var key = "sound/snd-" + name;
            if (assetPool.ContainsKey(key)) {
                // Matching keys are gathered first and removed afterwards, because removing from a
                // Dictionary while enumerating it throws InvalidOperationException.
                var remove = new List<string>(50);
                string prefix = name + '.';
                //Находим превиксы и удаляем всех кто имеет схожий префикс
                foreach(var p in soundPool) {
                    // IndexOf returning 0 means the key starts with the prefix. The trailing dot
                    // makes "ui." match "ui.click" but not "uix.click".
                    if(p.Key.IndexOf(prefix) == 0) {
                        remove.Add(p.Key);
                    }
                }
                for(int i = 0; i < remove.Count; i++) { soundPool.Remove(remove[i]); }
                BundleDescription d = assetPool[key];
				assetPool.Remove(key);
                soundAssetLoading.Remove(name);
				BundleManager.UnloadBundle(d);
			} else {
                UnityEngine.Debug.Log("Такой ассет отстуствует");
            }
		}
		/////////////////////////////////////////////звуки/////////////////////////////////////////////////////////

		public static void SetSound(string name,AudioClip clip) {
			soundPool[name] = clip;
		}
		public static bool ContainsSound(string clip) { return soundPool.ContainsKey(clip); }
		public static AudioClip GetSound(string clip) { 
			if(soundPool.ContainsKey(clip)) { return soundPool[clip]; }
			DevTools.Report("Unknown clip: " + clip, "CachManager.GetSound", ReportLevel.warning);
			return null; 
		}

        /// <summary>
        /// Only the bundle map and loading marks are cleared. Texture and sound pools and waiting
        /// callbacks stay, and no BundleManager unload is called.
        /// </summary>
        public static void UnloadAllAssets() {
            assetPool.Clear();
            soundAssetLoading.Clear();
        }
    }
}
