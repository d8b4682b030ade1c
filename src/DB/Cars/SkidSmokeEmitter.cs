/*
 * On construction, spawns two copies of the burnout particle prefab at the last contact points of
 * suspensions 0 and 1, attached to the car's mass center. It plays a looping tire-skid sound from
 * the first copy. For 2.8 seconds an updater varies that sound's volume and pitch, and then
 * StopEmmit removes the audio source and stops both particle systems. The particle objects
 * themselves stay attached to the car.
 */
using DB.Physic.Car;
using LanteTra;
using LanteTra.UI;
using UnityEngine;

namespace DB.Cars
{
	public class SkidSmokeEmitter
	{
		private CarPhysic car;
		private GameObject emmiter;
		private GameObject emmiter2;
		private AudioSource audioSource;

		public SkidSmokeEmitter(CarPhysic carPhysic)
		{
			car=carPhysic;
			// emmiter first holds the loaded prefab and is then replaced by its instance. emmiter2
			// is therefore a clone of that instance, not of the prefab.
			emmiter=Resources.Load("misc/burnoutRand") as GameObject;
			emmiter=GameObject.Instantiate(emmiter);
			emmiter2=GameObject.Instantiate<GameObject>(emmiter);

			Transform t=emmiter.transform;
			t.parent=carPhysic.car.massCenterTransform;
			// The position is set in world space after parenting, 0.2 units above the contact
			// point, so the local offset is worked out from the car's current pose.
			t.position=carPhysic.suspensionPhysic[0].lastContactPoint + Vector3.up * 0.2f;

			 t=emmiter2.transform;
			 t.parent=carPhysic.car.massCenterTransform;
			t.position=carPhysic.suspensionPhysic[1].lastContactPoint + Vector3.up * 0.2f;
			AudioClip clip=CachManager.GetSound("race.tire_skid");
			audioSource=emmiter.AddComponent<AudioSource>();
			audioSource.clip=clip;
			audioSource.spread=40;
			audioSource.minDistance=40;
			audioSource.maxDistance=45;
			audioSource.loop=true;
			audioSource.rolloffMode=AudioRolloffMode.Linear;
			audioSource.Play();

			// Timer is captured by the delegate and counts the seconds since construction.
			float Timer=0;
			UpdatableObject updator=new UpdatableObject(delegate (float dT)
			{
				Timer+=dT;
				if (audioSource)
				{
					// A wobble between 0.4 and 1.0 is multiplied by a fade that goes from 0.4 down
					// to 0.2 over 2.8 seconds. At Timer 0 the volume is 0.7 × 0.4 = 0.28, and at
					// Timer 1.4 the fade factor is 0.3.
					audioSource.volume=(0.7f+Mathf.Sin(Timer * 6)*0.3f) * Mathf.Lerp(0.4f, 0.2f, (Timer/2.8f));
					// The pitch oscillates between 0.91 and 1.03.
					audioSource.pitch=0.97f+Mathf.Sin(Timer * 8)*0.06f;
				}
			}, 2.8f).Enable();
			// StopEmmit is attached as the updater's completion callback.
			updator.onComplited=StopEmmit;
		}

		public void StopEmmit ()
		{
			GameObject.Destroy(audioSource);
			emmiter.GetComponent<ParticleSystem>().Stop ();
			emmiter2.GetComponent<ParticleSystem>().Stop ();
		}
	}
}
