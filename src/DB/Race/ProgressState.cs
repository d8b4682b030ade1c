using UnityEngine;
using DB.Physic.Car;
using DB.Race.Drag;

namespace DB.Race{
	/// <summary>
	/// Results for one member. The constructor calls Reset, so metrics start at -1.
	/// </summary>
	public class ProgressState {

		public bool raceEnded;

		public float raceTime;
		public float to100;
		public float	reaction;
		public float	rollout;
		public float	speed;
		/// <summary>
		/// перегонка шестерни с низов на верхи в удачный момент
		/// </summary>
		public int shiftingGood;
		/// <summary>
		/// перегонка шестерни с низов на верхи в оптимальный момент
		/// </summary>
		public int shiftingBest;

		/// <summary>
		/// показывает на сколько успешно был старт, записывается параметр
		/// ShiftingQuality 
		/// </summary>
		public int startingTier;

		public bool winner;

		/// <summary>
		/// прогрев в популярности сейчас
		/// </summary>
		public float	heatingState;

		public ProgressState()
		{
			Reset ();
		}

		public void Reset ()
		{
			raceEnded = false;
			winner = false;
			heatingState = 0;

			#region metric
			// -1 marks a metric not yet recorded. The shifting counters and startingTier are not
			// touched by Reset.
			raceTime = -1;
			to100 = -1;
			reaction = -1;
			rollout = -1;
			speed = -1;
			#endregion
		}
	}
}
