// Stand-in for the Unity engine: AudioSource, AudioClip and AudioListener; they keep their state and play nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		internal float _length;

		// seconds; a blank clip is silent and empty
		public float length
		{
			get { return _length; }
		}
	}

	public class AudioBehaviour : Behaviour
	{
	}

	public class AudioSource : AudioBehaviour
	{
		private bool _isPlaying;
		private float startTime;
		private readonly Dictionary<AudioSourceCurveType, AnimationCurve> curves = new Dictionary<AudioSourceCurveType, AnimationCurve>();

		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		public float spread;
		public int priority = 128;
		public float spatialBlend;
		public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;

		// from Play until Stop, or until a clip that does not loop has run its length (game time, at the pitch)
		public bool isPlaying
		{
			get
			{
				if (!_isPlaying || (object)clip == null) return false;
				return loop || (Time.time - startTime) * Mathf.Abs(pitch) < clip.length;
			}
		}

		public void Play()
		{
			_isPlaying = true;
			startTime = Time.time;
		}

		public void Stop()
		{
			_isPlaying = false;
		}

		public void SetCustomCurve(AudioSourceCurveType type, AnimationCurve curve)
		{
			curves[type] = curve;
		}
	}

	public class AudioListener : AudioBehaviour
	{
		public static bool pause;
		public static float volume = 1f;
	}

	public enum AudioRolloffMode
	{
		Logarithmic,
		Linear,
		Custom
	}

	public enum AudioSourceCurveType
	{
		CustomRolloff,
		SpatialBlend,
		ReverbZoneMix,
		Spread
	}
}
