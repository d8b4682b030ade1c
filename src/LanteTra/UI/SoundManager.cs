/*
 * Plays interface sounds, each on its own temporary GameObject with an AudioSource. Every
 * successful PlayIntarface call adds a ClipState to activeClips and registers the updater if the
 * list was empty. Update adds elapsed time to each clip's progress, destroys non-looping clips
 * whose progress has reached their length, and unregisters itself once the list is empty. Looping
 * clips stay until Remove is called on them. Separate helpers pause the listener on focus loss and
 * create or release a shared listener object.
 */
using UnityEngine;
using LanteTra.Develop;
using System.Collections.Generic;
using System;

namespace LanteTra.UI
{
	public static class SoundManager
	{
		public class ClipState
		{
			public GameObject emitterGO;
			public AudioSource source;
			public float length;
			public float progress;
			public bool loop;

			bool _removed;

			public bool removed{
				get{ return _removed;}
			}

			/// <summary>
			/// Destroys the emitter object and drops this state from activeClips.
			/// </summary>
			public void Remove()
			{
				Destroy();
				SoundManager.RemoveClip(this);
			}

			internal void  Destroy()
			{
				if(emitterGO)
					UnityEngine.Object.Destroy(emitterGO);
			}
		}

		private static float _masterValume;

		private static List<ClipState> activeClips;
		private static UpdatableObject updater;

		private static GameObject sharedListener;

		static SoundManager()
		{
			updater = new UpdatableObject(Update);
			activeClips = new List<ClipState>(50);
			_masterValume = 1;
			_interfaceVolume = 1;
		}

		public static void SetApplicaionFocusState(bool state)
		{
			if(state)
			{
				AudioListener.volume = 1;
				AudioListener.pause = false;
			}
			else
			{
				// On focus loss only pause is set. The volume is put back to 1 when focus returns.
				AudioListener.pause = true;
			}
		}

		public static void CreateSharedListener()
		{
			sharedListener = new GameObject("sharedListener",typeof(AudioListener));
		}
		public static void ReleaseSharedListener()
		{
			if(sharedListener)
				UnityEngine.Object.Destroy(sharedListener);
		}

		public static float _interfaceVolume;

		public static float interfaceVolume
		{
			get{ return _interfaceVolume;}
			set{ _interfaceVolume =value;}
		}

		/// <summary>
		/// Looks the name up in CachManager. On a miss, the text before the first '.' is treated as
		/// the bundle to load, and nothing plays for this call.
		/// </summary>
		public static void PlayIntarface(string clip, float volume = 1, bool loop = false, float length = 0, float pitch = 1, bool playOnLoad = false)
		{
			if(CachManager.ContainsSound(clip))
				PlayIntarface(CachManager.GetSound(clip) ,volume , loop, length, pitch);
			else
			{
				string[] parts = clip.Split('.');
				DevTools.Report("Unknown bundle "+ parts[0] + ":" + parts[1], string.Empty, ReportLevel.warning);
				CachManager.LoadSoundAsset(parts[0],null);
			}
		}

		public static ClipState PlayIntarface(AudioClip clip, float volume = 1, bool loop = false, float length = 0, float pitch = 1)
		{
			// A zero interface or master volume skips playback and returns null.
			if(_interfaceVolume * _masterValume == 0)
				return null;
			
			if(!clip)
				return null;

			// A length of 0 means one pass of the clip. A requested length longer than the clip
			// turns looping on.
			if(length == 0)
			{
				length = clip.length;
			}
			else if(length > clip.length)
			{
				loop = true;
			}

			ClipState aud = new ClipState();
			aud.emitterGO = new GameObject("shotAudio");
			aud.loop = loop;
			aud.length = length;
			aud.source = aud.emitterGO.AddComponent<AudioSource>();

			aud.source.clip = clip;
			aud.source.volume = volume * _masterValume * _interfaceVolume;
			aud.source.pitch = pitch;
			aud.source.loop = loop;
			aud.source.priority = 255;
			aud.source.Play();
			lock(activeClips)
			{
				if(activeClips.Count == 0)
				{
					Application.RegisterUpdatableObject(updater);
				}
				activeClips.Add(aud);
			}
			return aud;
		}

		static void RemoveClip(ClipState clip)
		{
			lock(activeClips)
			{
				activeClips.Remove(clip);
			}
		}

		static void Update(float deltaTime)
		{
			for(int b = 0; b< activeClips.Count; b++)
			{
				ClipState aud = activeClips[b];
				if(!aud.loop && aud.progress >= aud.length)
				{
					aud.Destroy();
					activeClips.RemoveAt(b);
					// Steps back after RemoveAt so the element shifted into index b is not
					// skipped.
					b--;
				}
				else
				{
					aud.progress += deltaTime;
				}
			}
			if(activeClips.Count == 0)
			{
				Application.RemoveUpdatableObject(updater);
			}
		}
	}
}
