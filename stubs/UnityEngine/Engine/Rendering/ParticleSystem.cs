// Stand-in for the Unity engine: ParticleSystem; it keeps its settings and counts what it is asked to emit, nothing is drawn.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		// playing, and the particles emitted since the last Stop
		internal bool isPlaying = true;
		internal int particleCount;
		internal float rateOverTime = 10f;

		public float emissionRate
		{
			get { return rateOverTime; }
			set { rateOverTime = value; }
		}

		public float playbackSpeed = 1f;
		public Color startColor = Color.white;
		public float startLifetime = 5f;
		public float startSize = 1f;
		public float startSpeed = 5f;

		public MainModule main
		{
			get { return new MainModule(this); }
		}

		public EmissionModule emission
		{
			get { return new EmissionModule(this); }
		}

		public void Play()
		{
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
			particleCount = 0;
		}

		public void Emit(int count)
		{
			particleCount += count;
		}

		public void Emit(EmitParams emitParams, int count)
		{
			particleCount += count;
		}

		// the system's main settings; a copy still changes the system, as in Unity
		public struct MainModule
		{
			private readonly ParticleSystem system;

			internal MainModule(ParticleSystem system)
			{
				this.system = system;
			}

			public MinMaxCurve startSpeed
			{
				get { return system.startSpeed; }
				set { system.startSpeed = value.constant; }
			}
		}

		public struct EmissionModule
		{
			private readonly ParticleSystem system;

			internal EmissionModule(ParticleSystem system)
			{
				this.system = system;
			}

			public MinMaxCurve rateOverTime
			{
				get { return system.rateOverTime; }
				set { system.rateOverTime = value.constant; }
			}
		}

		public struct MinMaxCurve
		{
			public float constant;

			private MinMaxCurve(float constant)
			{
				this.constant = constant;
			}

			public static implicit operator MinMaxCurve(float constant)
			{
				return new MinMaxCurve(constant);
			}
		}

		// the settings of particles emitted by hand
		public struct EmitParams
		{
			public Vector3 position;
			public Vector3 velocity;
			public float startSize;
			public float startLifetime;
			public Color32 startColor;
		}
	}
}
