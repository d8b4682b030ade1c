/*
 * Drives the nitro sound, the flame particles and a flickering light from the engine's
 * onNitroStatusChange event. RegisterEmitter clones the nitro prefab under each dummy, and all
 * clones share one light material. Turning nitro on calls Play, which activates the clones, plays
 * the on clip and starts fadeIn. Turning it off stops the particles, plays the off clip and starts
 * fadeOut, after which Stop deactivates everything. Update advances these phases and does nothing
 * until an emitter has been registered, because lightMaterial is null before then.
 */
using DB.Physic.Car;
using LanteTra;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DB.Cars.Effects
{
    /// <summary>
    /// Curicus nitro sound rotine: FadeIn -> Loop -> FadeOut
    /// </summary>
    public class Engine_Nitro
    {
        private enum Routine
        {
            /// <summary>
            /// In idle, Update only advances the timer; no light or sound changes.
            /// </summary>
            idle,
            flame,
            fadeIn,
            fadeOut,
        }

        private Routine currentRoutine = Routine.idle;
        
        private AudioSource source;

        /// <summary>
        /// Seconds since the current phase began; reset whenever a phase starts.
        /// </summary>
        private float routineProgress = 0;

        private List<ParticleSystem> emitters;
        private List<GameObject> emittersGO;
        GameObject effectPrefab;
        
        AudioClip clip_On;
        AudioClip clip_Off;
        AudioClip clip_Loop;

        private float masterValume = 1;

        /// <summary>
        /// Taken from the first clone's SpotLight through .material, which gives that renderer its
        /// own copy. Later clones receive it as sharedMaterial, so one colour write drives every
        /// light.
        /// </summary>
        private Material lightMaterial;
        /// <summary>
        /// The material's original colour; every phase scales this rather than the current colour.
        /// </summary>
        private Color lightColor;

        public Engine_Nitro(Car targetCar, GameObject soundEmmitet)
        {
            source = soundEmmitet.AddComponent<AudioSource>();
            source.spread = 30;
            source.minDistance = 5;
            source.maxDistance = 25;
            source.loop = true;
            source.volume = 1;
            source.spatialBlend = 1;

            clip_On = CachManager.GetSound("race.nos_on");
            clip_Off = CachManager.GetSound("race.nos_off");
            clip_Loop = CachManager.GetSound("race.nos_loop");

            effectPrefab = Resources.Load("misc/effect/nitro/nitro_1") as GameObject;
            if (effectPrefab == null)
            {
                // Construction fails outright if the prefab cannot be loaded.
                throw new System.Exception("Nitro effect prefab init exceotion");
            }

            emitters = new List<ParticleSystem>(5);
            emittersGO = new List<GameObject>(5);

            //EngineContoller
            targetCar.physic.engine.onNitroStatusChange += EngineNitroEtstusChange;
        }

        private void EngineNitroEtstusChange(bool status)
        {
            if (status)
            {
                Play();
            }
            else
            {
                // Particles stop emitting, but the objects stay active until the fadeOut phase
                // ends in Update.
                currentRoutine = Routine.fadeOut;
                routineProgress = 0;
                for (int i = 0; i < emitters.Count; i++)
                {
                    emitters[i].Stop();
                }

                source.clip = clip_Off;
                source.loop = false;
                source.Play();
            }
        }

        public void RegisterEmitter(GameObject dummy)
        {
            GameObject go = Object.Instantiate(effectPrefab);
            Transform t = go.transform;
            t.parent = dummy.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;

            if (lightMaterial == null)
            {
                lightMaterial = t.FindChild("SpotLight").GetComponent<Renderer>().material;
                lightColor = lightMaterial.color;
            }
            else
            {
                t.FindChild("SpotLight").GetComponent<Renderer>().sharedMaterial = lightMaterial;
            }

            emitters.Add(go.GetComponent<ParticleSystem>());
            emittersGO.Add(go);
            // Each clone stays inactive until Play.
            go.SetActive(false);
        }

        public void SetVolume(float volume)
        {
            masterValume = volume;
            source.volume = masterValume;
        }

        public void Play()
        {
            for (int i = 0; i < emittersGO.Count; i++)
            {
                emittersGO[i].SetActive(true);
            }
            for (int i = 0; i < emitters.Count; i++)
            {
                emitters[i].Play();
            }

            currentRoutine = Routine.fadeIn;
            routineProgress = 0f;

            source.clip = clip_On;
            source.loop = false;
            source.Play();
        }

        public void Stop()
        {
            for (int i = 0; i < emittersGO.Count; i++)
            {
                emittersGO[i].SetActive(false);
            }
            source.Stop();
        }

        public void Update()
        {
            if (lightMaterial == null) return;
            routineProgress += Time.deltaTime;

            switch (currentRoutine)
            {
                case Routine.fadeIn:
                    // The light ramps over 0.2 s. For example, 0.1 s gives alpha 0.5 and a colour
                    // of 0.4 × lightColor. At full alpha the on clip gives way to the loop clip.
                    float alpha = routineProgress / 0.2f;
                    if (alpha >= 1f)
                    {
                        alpha = 1;
                        currentRoutine = Routine.flame;
                        source.clip = clip_Loop;
                        source.loop = true;
                        source.Play();
                    }
                    lightMaterial.color = lightColor * alpha * 0.8f;
                    break;

                case Routine.flame:
                    // Flickers at random between half and full brightness every frame, brighter
                    // than the 0.8 peak of the fades.
                    lightMaterial.color = lightColor * Random.Range(0.5f, 1f);
                    break;

                case Routine.fadeOut:
                    alpha = routineProgress / 0.2f;
                    if (alpha >= 1f)
                    {
                        alpha = 1;
                        currentRoutine = Routine.idle;
                        Stop();
                    }
                    // Dims from 0.8 to 0 over 0.2 s; at the end, Stop deactivates the clones and
                    // halts the source.
                    lightMaterial.color = lightColor * (1f - alpha) * 0.8f;
                    break;
            }
        }

        /// <summary>
        /// Destroys the clones and the copied material, which this class created through .material.
        /// </summary>
        public void Remove()
        {
            for (int i = 0; i < emitters.Count; i++)
            {
                Object.Destroy(emitters[i].gameObject);
            }
            Object.Destroy(lightMaterial);
        }
    }

}
