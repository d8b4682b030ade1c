/*
 * Plays background music through two looping AudioSources on one GameObject and crossfades between
 * them. Init must run before any other call, since it creates the sources, the clip cache and the
 * updater. Play by name loads a clip from a bundle on first use and caches it. Play(clip), Disable
 * and the volume properties only choose a state. Update is registered with Application just while
 * a fade runs; it moves stateProgress from 0 to 1, then unregisters itself on reaching loop or
 * mute. source[0] holds the current track, and source[1] holds the outgoing one during a switch.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LanteTra.Develop;

namespace LanteTra.UI
{
	public class MusicManager
	{
		#region Singleton
		enum PlayerState{fadeIn, fadeOut, switchTrack, loop, mute}

		/// <summary>
		/// Maps a music name to a clip loaded earlier, so a repeated Play skips bundle loading.
		/// </summary>
		static Dictionary<string, AudioClip> cash;
		static PlayerState playerState;
		static GameObject musicEmmiter ;
		static AudioSource[] source;
		/// <summary>
		/// Runs from 0 to 1 within the current fade. At rates of 0.5 and 0.3 per second, a fade-in
		/// or fade-out takes 2 s and a switch about 3.3 s.
		/// </summary>
		static float stateProgress;
		static UpdatableObject updater;
		/// <summary>
		/// Guards against registering the updater twice while a fade is already running.
		/// </summary>
		static bool updaterBinded;
		static float _currentVolume;
		static float _globalVolume = 1;
		public static void Init()
		{
			musicEmmiter = new GameObject("music Emmiter");
			source = new AudioSource[2];
			playerState = PlayerState.mute;
			for(int a = 0; a < source.Length; a++)
			{
				AudioSource s = musicEmmiter.AddComponent<AudioSource>();
				s.volume = 0;
				s.loop = true;
				s.priority = 180;
				source[a] = s;
			}
			cash = new Dictionary<string,AudioClip>(10);
			updater = new UpdatableObject(Update);
			updaterBinded = false;
			_currentVolume = 1;
		}

		public static void RemoveManager()
		{
			Application.RemoveUpdatableObject(updater);
			UnityEngine.Object.Destroy(musicEmmiter);
		}

		public static void Play(string name, Action readyToPlay = null)
		{
			if(cash.ContainsKey(name))
			{
				Play(cash[name]);
				if(readyToPlay != null)
					readyToPlay();
			}
			else
			{
				// On a cache miss, loads the bundle "music/music-<name>". If its main asset is not
				// an AudioClip, a warning is reported, nothing plays and readyToPlay is not
				// called.
				BundleManager.LoadBundle("music/music-" + name, "music-" + name, (BundleDescription bundle)=>
				{
					AudioClip cl = bundle.mainAsset as AudioClip;
					if(cl == null)
					{
						DevTools.Report("Not audio clip assset. On Music "+name, " ", ReportLevel.warning);
						return;
					}
					cash[name] = cl;
					Play(cl);
					if(readyToPlay != null)
						readyToPlay();
				});
			}
		}

		public static void Play(AudioClip clip)
		{
			// An empty source[0] means nothing is playing, so the new clip starts with a plain
			// fade-in.
			if(source[0].clip == null)
			{
				source[0].clip = clip;
				source[0].volume = 0;
				playerState = PlayerState.fadeIn;
				stateProgress = 0;
				source[0].Play();
				if(!updaterBinded)
				{
					Application.RegisterUpdatableObject(updater);
					updaterBinded = true;
				}
			}
			else if(source[0].clip == clip)
			{
				// Asking for the same clip during a fade-out turns it back into a fade-in from the
				// present volume. At fade-out progress 0.3 the volume factor is 0.7, and the new
				// progress of 0.7 gives the same factor.
				if(playerState == PlayerState.fadeOut)
				{
					playerState = PlayerState.fadeIn;
					stateProgress = 1 - stateProgress;
				}
				return;
			}
			else
			{
				// Swaps the sources so the old track becomes source[1] and keeps playing while it
				// fades out.
				AudioSource tmpSrc = source[0];
				source[0] = source[1];
				source[1] = tmpSrc;
				source[0].clip = clip;
				source[0].volume = 0;
				playerState = PlayerState.switchTrack;
				stateProgress = 0;
				source[0].Play();
				if(!updaterBinded)
				{
					Application.RegisterUpdatableObject(updater);
					updaterBinded = true;
				}
			}
		}

		public static void Disable(bool forced = false)
		{
			if(source[0].clip == null)
				return;
			// During a switch, the outgoing track is silenced at once so only source[0] fades.
			if(playerState == PlayerState.switchTrack)
			{
				source[1].volume = 0;
				source[1].Stop();
			}
			// With forced, progress starts at 1, so the next Update ends the fade-out immediately.
			stateProgress = forced ? 1 : 0;
			playerState = PlayerState.fadeOut;
			if(!updaterBinded)
			{
				Application.RegisterUpdatableObject(updater);
				updaterBinded = true;
			}
		}

		/// <summary>
		/// The new value reaches the source directly only in loop. During fades, Update multiplies
		/// it in each frame.
		/// </summary>
		public static float correntVolume
		{
			get{ return _currentVolume;}
			set{
				_currentVolume = value;
				if(playerState == PlayerState.loop)
					source[0].volume = _currentVolume * _globalVolume;
			}
		}

		public static float globalVolume
		{
			set{
				_globalVolume = value;
				if(playerState == PlayerState.loop)
					source[0].volume = _currentVolume * _globalVolume;
			}
		}

		static void StopUpdating()
		{
			Application.RemoveUpdatableObject(updater);
			updaterBinded = false;
		}

		public static void Update(float deltaTime)
		{
			switch(playerState)
			{
			case PlayerState.fadeIn:
				stateProgress += deltaTime * 0.5f;
				if(stateProgress < 1)
					source[0].volume = stateProgress * _currentVolume * _globalVolume;
				else
				{
					source[0].volume = _currentVolume * _globalVolume;
					playerState = PlayerState.loop;
					StopUpdating();
				}
				break;
			case PlayerState.fadeOut:
				stateProgress += deltaTime * 0.5f;
				if(stateProgress < 1)
					source[0].volume = (1 - stateProgress) * _currentVolume * _globalVolume;
				else
				{
					// Clearing the clip marks the manager idle, so the next Play starts with a
					// fade-in rather than a switch.
					source[0].volume = 0;
					source[0].clip = null;
					playerState = PlayerState.mute;
					StopUpdating();
				}
				break;
			case PlayerState.switchTrack:
				stateProgress += deltaTime * 0.3f;
				if(stateProgress < 1)
				{
					source[0].volume = stateProgress * _currentVolume * _globalVolume;
					source[1].volume = (1-stateProgress) * _currentVolume * _globalVolume;
				}
				else
				{
					source[0].volume = _currentVolume * _globalVolume;
					source[1].volume = 0;
					playerState = PlayerState.loop;
					StopUpdating();
				}
				break;
			}
		}

		#endregion		
	}
}
