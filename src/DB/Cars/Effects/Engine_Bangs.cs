/*
 * Plays exhaust bangs with sound and flashes when the throttle closes while currentRatio is at
 * least 40% of maxRatios. The constructor sets up a 3D AudioSource, subscribes to
 * engine.onThrottling, loads the flash prefab, throwing if it is absent, and requests the clip
 * bundle. RegisterEmitter adds a hidden flash under each dummy. A throttle close schedules Play,
 * which fires PlaySingle. Update is called from outside; it fades the shared light and hides the
 * flashes after 0.25 s.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DB.Physic.Car;
using LanteTra.Math;
using LanteTra;
using LanteTra.Common;

namespace DB.Cars.Effects
{
	public class Engine_Bangs
	{		
		private AudioSource source;
		public List<AudioClip> clips;

		List<ParticleSystem> emitters;
		List<GameObject> emittersGO;
		GameObject effectPrefab;

		Engine engine;
		Material lightMaterial;

		float masterValume = 1;

		float playTime;	
		const float lightTime = 0.25f;

		public Engine_Bangs (Car targetCar, GameObject soundEmmitet)
		{			

			source = soundEmmitet.AddComponent<AudioSource>();
			source.spread = 30f; source.minDistance = 2f;
			source.maxDistance = 35;
			source.loop = false;
			source.volume = 1.0f;
			source.spatialBlend = 1.0f;

			engine = targetCar.physic.engine;
			engine.onThrottling += EngineThrottling;
			effectPrefab = Resources.Load("misc/effect/bang/bang_1") as GameObject;

			if(effectPrefab == null)
				throw new Exception("Bang effect prefab init exceotion");

			emitters = new List<ParticleSystem>(5);
			emittersGO = new List<GameObject>(5);

			BundleManager.LoadBundle("sound/bang/bng-default", "bng_default", delegate(BundleDescription bundle) 
				{
					// clips stays null until this callback runs, and PlaySingle skips the sound
					// while it is null.
					var cl = bundle.GetAllObjects<AudioClip>();
					clips = new List<AudioClip>(cl.Length);
					for(int i = 0; i < cl.Length; i++) {
						clips.Add(cl[i]);
					}
				}, false);
		}

		public void RegisterEmitter(GameObject dummy)
		{
			var go = GameObject.Instantiate(effectPrefab);
			var tr = go.transform;
			tr.parent = dummy.transform;
			tr.localPosition = Vector3.zero;
			tr.localRotation = Quaternion.identity;

			// Only the first emitter gets a material copy; later ones share it, so one color write
			// in Update lights every flash.
			if(lightMaterial == null) 
			{
				lightMaterial = tr.FindChild("SpotLight").GetComponent<Renderer>().material;
				lightMaterial.color = new Color(0f, 0f, 0f);
			}
			else 
			{
				tr.FindChild("SpotLight").GetComponent<Renderer>().sharedMaterial = lightMaterial;
			}

			emitters.Add(go.GetComponent<ParticleSystem>());
			emittersGO.Add(go);
			go.SetActive(false);
		}			

		void EngineThrottling(bool openned)
		{
			if(openned) 
				return;			

			float norm = engine.currentRatio / engine.maxRatios;
			// shiftZone maps norm 0.4..1 onto 0..1, so norm 0.7 gives 0.5. Below 0.4 there is no
			// bang.
			float shiftZone = (norm - 0.4f) / 0.6f;

			if(shiftZone < 0f)
				return;

			float valume = Interpolation.HermiteCubicSimple(1f, 0f, shiftZone) * 0.5f +0.5f;			
			valume += UnityEngine.Random.Range(-0.1f, 0.1f);
			new Timer(UnityEngine.Random.Range(0.15f, 0.2f), () => {
				Play(valume);
			}, "Engine_Bangs.EngineThrottling", false, null);
		}

		public void Play(float valume)
		{
			if(masterValume == 0f)
				return;
			// Half the time, a second bang at 0.7x volume follows 0.1 to 0.17 s later.
			if(UnityEngine.Random.value > 0.5f)
				new Timer(UnityEngine.Random.Range(0.1f, 0.17f), () => PlaySingle(valume * 0.7f), "Engine_Bangs.Play", false, null);
			PlaySingle(valume);
		}

		public void SetVolume(float volume) 
		{
			masterValume = volume * 1.3f;
		}

		void PlaySingle(float valume)
		{			
			if(clips != null) {
				source.Stop();
				source.clip = clips.GetRandom();
				source.volume = masterValume * valume;
				source.Play();
			}
			playTime = lightTime;

			for(int i = 0; i < emittersGO.Count; i++)
				emittersGO[i].SetActive(true);
			for(int i = 0; i < emitters.Count; i++) {
				var em = emitters[i];
				em.Play();
			}

		}

		public void Update()
		{			
			if(playTime < 0f)
				return;

			playTime -= Time.deltaTime;
			// f goes 1, 0, 1 as playTime falls through 0.25, 0.125 and 0, so the light peaks
			// yellow mid-flash. At playTime 0.0625, f = 0.5, giving half brightness.
			float f = ((playTime / lightTime) - 0.5f) * 2f;

			if(f < 0f) 
				f = -f;
			if(lightMaterial != null)
				lightMaterial.color = new Color(1f, 1f, 0f)*(1f-f);
			// Once the flashes are hidden, playTime is at or below zero, and after it drops below
			// zero later calls return at once.
			if(playTime <= 0f) {
				for(int i = 0; i < emittersGO.Count; i++)
					emittersGO[i].SetActive(false);
			}

		}

		public void Remove() 
		{
			for(int i = 0; i < emitters.Count; i++)
				GameObject.Destroy(emitters[i].gameObject);
			GameObject.Destroy(lightMaterial);
			BundleManager.UnloadBundle("bng_default");
		}
	}
}
