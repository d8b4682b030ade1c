/*
 * Plays a whoosh sound each time the car passes one of a fixed list of z positions. The check
 * looks ahead by a distance that grows with forward speed. Anchors are used up in order, and once
 * all have been passed Update returns at once. A slow and a fast sound are chosen by whether
 * forward speed is below 36.
 */
using DB.Physic.Car;
using LanteTra;
using LanteTra.UI;
using System;
using UnityEngine;

namespace DB.Cars
{
	public class Swoosh
	{
		/// <summary>
		/// The z positions are in ascending order, which the one-index-at-a-time check depends on.
		/// </summary>
		private Source[] anchors;

		private struct Source
		{
			public float position;
			public int type;

			public Source(float pos, int type=0)
			{
				position=pos;
				this.type=type;
			}
		}
		private int curentAnchor;
		private CarPhysic target;
		public Swoosh(CarPhysic target)
		{
			this.target=target;
			curentAnchor=0;

			anchors=new Source[]{
					new Source(42.8f),
					new Source(73.4f),
					new Source(116.8f),
					new Source(139.1f),
					new Source(167.2f),
					new Source(209.7f),
					new Source(245.5f),
					new Source(296f),
					new Source(352f)
				};
		}

		public void Update()
		{
			if (curentAnchor>=anchors.Length)
				return;

			float Deviation;
			// Below 36 the lookahead is 20% of speed, and otherwise 15%. For example, speed 30
			// gives 6, so the first anchor at 42.8 fires once z reaches 36.8; speed 40 also gives
			// 6.
			if (target.velocity.z<36)
			{
				Deviation=target.velocity.z*0.2f;
			}
			else
			{
				Deviation=target.velocity.z*0.15f;
			}
			if (anchors[curentAnchor].position<=target.position.z+Deviation)
			{
				// At most one anchor advances per call, so anchors skipped in a single frame fire
				// in the following frames.
				curentAnchor++;
				string sound;
				float pitch, pan;
				if (target.velocity.z<36)
				{
					sound="race.swoosh";
					pitch=UnityEngine.Random.Range(0.9f, 1f);
					pan=UnityEngine.Random.Range(0.9f, 1.1f);
					SoundManager.PlayIntarface(sound, pitch, false, 0, pan, false);
				}
				else
				{
					sound="race.swoosh_fast";
					pan=UnityEngine.Random.Range(0.9f, 1f);
					pitch=UnityEngine.Random.Range(0.9f, 1.1f);
					// The arguments are in the same positions in both calls: the second takes a
					// value from 0.9–1 and the fifth a value from 0.9–1.1.
					SoundManager.PlayIntarface(sound, pan, false, 0, pitch, false);
				}
			}
		}
	}
}
