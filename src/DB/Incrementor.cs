/*
 * Range lerps linearly without clamping, so [2:6] at t = 0.5 gives 4 and at t = 2 gives 10.
 * Incrementor eases an integer toward a target, and registers itself for updates only while an
 * animation is running.
 */
using System;
using LanteTra;

namespace DB
{
	public struct Range{
		public float min;
		public float max;
		
		public Range(float min, float max)
		{
			this.min = min;
			this.max = max;
		}

		public float GetLerpPosition(float t)
		{
			return min + (max - min) * t;
		}

		public override string ToString ()
		{
			return string.Format ("[{0}:{1}]", min, max);
		}
	}

	public class Incrementor : IUpdatableObject
	{
		private int value;

		private Int32 startValue;

		private Int32 destValue;

		private float progress;

		private float speed;

		private bool buisy;

		public Incrementor (float time)
		{
			// The epsilon prevents a divide by zero: time 0 gives speed 10000, so the animation
			// finishes on the first update.
			speed = 1F / (time + 0.0001F);
		}

		public void SetValue(Int32 newValue)
		{
			value = newValue;
		}

		/// <summary>
		/// Retargeting mid-animation restarts from the current value without registering a second
		/// time.
		/// </summary>
		public void SetValueSmooth (Int32 newValue)
		{
			progress = 0F;
			startValue = value;
			destValue = newValue;

			if (buisy)
				return;
			buisy = true;

			Application.RegisterUpdatableObject(this);

		}

		public Action<Int32> onUpdate;

		public void Remove ()
		{
			onUpdate = null;
			Application.RemoveUpdatableObject (this);
		}

		/// <summary>
		/// Rounds to the nearest integer: 0→10 at progress 0.26 gives (int)(2.6 + 0.5) = 3. On
		/// completion the value snaps to the target, and removal is deferred until after the update
		/// pass.
		/// </summary>
		public void BeforeUpdate (float dT)
		{
			progress += dT * speed;

			if (progress >= 1F)
			{
				progress = 1F;

				Application.ExecuteAfterUpdate(() => 
            	{
					buisy = false;
					Application.RemoveUpdatableObject(this);
				});


				value = destValue;
			}
			else		
				value = startValue + (int)((destValue - startValue) * progress + 0.5F);

			// onUpdate must be set while running; Remove clears it.
			onUpdate (value);
		}

		public void AfterUpdate (float dT)
		{

		}
	}
}
