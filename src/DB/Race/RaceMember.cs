/*
 * Per-participant race state: its car, physics, progress counters, a cubemap renderer and its slot
 * index. It also exposes hook events that let listeners adjust values passed by reference before
 * the caller uses them. These cover heating parameters, start timing, rewards and the final reward
 * multiplier.
 */
using UnityEngine;
using DB.Cars;
using DB.Boosters;
using DB.GUI.Race.RaceEnded;
using DB.Activty;

namespace DB.Race
{
	public class RaceMember
	{
		public readonly int		index; // race membership index (from 0)

		public Car				car;
		public Race				race;
		public Physic.Car.CarPhysic	physic;
		public ProgressState	progress;
		public CubemapRenderer	cbRenderer;

		public float			botSkill;

		public bool 			prepareToCocpit;

		public RaceMember (int index)
		{
			progress = new ProgressState();
			this.index = index;
		}

		public void Prepare()
		{
			// Index 0 uses cubemap update type 1; any other index uses type 0.
			cbRenderer = new CubemapRenderer ((CubemapUpdateType) (index==0?1:0));
			cbRenderer.SetlayerMask (2048);
			cbRenderer.Enable ();
			cbRenderer.AttachToCar (car);
		}

		public void Remove()
		{
			car.Remove();
			if (cbRenderer != null) cbRenderer.Remove (); // Prepare (its cubemap) is called by nothing
			race = null;
		}

		#region Heating event
		public delegate void HeatingPrepareDelegate(ref HeatingParams param);
		public event HeatingPrepareDelegate onHeatingPreparing;
		public HeatingParams OnHeatingPreparing()
		{
			// Starts from car.wheelHeatingParams and returns the value after every subscriber has
			// been able to change it through the ref parameter.
			var r = car.wheelHeatingParams;

			if (onHeatingPreparing != null)
				onHeatingPreparing (ref r);

			return r;
		}
		#endregion

		#region Starting event
		public event SimpleFloatProcessing onStartTimingProcess;

		public void StartTimingProcessing(ref float timing)
		{
			if (onStartTimingProcess != null) {
				onStartTimingProcess (ref timing);
			}
		}
		#endregion

		#region Random card event
		public event System.Action<RandomCardScreen> onRandomCardPreopen;

		public void RandomCardPreopen(RandomCardScreen cardsWindow)
		{
			if (onRandomCardPreopen != null) {
				onRandomCardPreopen (cardsWindow);
			}
		}

		#endregion

		#region Reward event

		public event RewardItemProcessing onRewardProcessing;

		/// <summary>
		/// Subscribers edit the caller's reward in place; with no subscribers it stays unchanged.
		/// </summary>
		public void RewardProcessing(ref RewardItem reward)
		{
			if (onRewardProcessing != null) {
				onRewardProcessing (ref reward);
			}
		}

		public event SimpleFloatProcessing onFinalRewardProcessing;

		public void FinalRewardProcessing(ref float multiplier)
		{
			if (onFinalRewardProcessing != null) {
				onFinalRewardProcessing (ref multiplier);
			}
		}
			
		#endregion
	}
}
