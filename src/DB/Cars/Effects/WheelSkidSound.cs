/*
 * Plays a looping tyre-skid sound driven by the car physic's onSkidChanged event. Skid on fades in
 * over 0.25 s; skid off fades out over about 0.17 s and then stops the source. While audible,
 * Update wobbles the volume by ±15% and the pitch by ±5% with two sines at different rates. Remove
 * unsubscribes and destroys the AudioSource.
 */
using LanteTra;
using UnityEngine;

namespace DB.Cars.Effects
{
    public class Wheel_Skid
    {
        private enum Routine
        {
            idle,
            loop,
            fadeIn,
            fadeOut,
        }

        Routine currentRoutine;

        private AudioSource source;
        private AudioClip clip_Skid;
        private Car targetCar;
        private float fadeProgress;

        /// <summary>
        /// Volume of the steady loop before the wobble and master volume are applied.
        /// </summary>
        private const float skidValume = 0.5f;
        /// <summary>
        /// Runs even when idle; it only sets the phase of the wobble.
        /// </summary>
        private float timer = 0;
        private float masterValume = 1;

        public Wheel_Skid(Car targetCar, GameObject soundEmmitet)
        {
            source = soundEmmitet.AddComponent<AudioSource>();
            this.targetCar = targetCar;

            source.spread = 30;
            source.minDistance = 5;
            source.maxDistance = 25;
            source.loop = true;
            source.volume = 0;
            source.spatialBlend = 1;
            source.priority = 150;

            clip_Skid = CachManager.GetSound("race.tire_skid");
            source.clip = clip_Skid;
            source.Stop();
            currentRoutine = Routine.idle;

            targetCar.physic.onSkidChanged += OnSkidChanged;
        }

        private void OnSkidChanged(bool skid)
        {
            if (skid)
            {
                // Play is called only from idle. A skid that resumes during fadeOut finds the
                // source still playing and climbs from the current fadeProgress.
                if (currentRoutine == Routine.idle) source.Play();
                currentRoutine = Routine.fadeIn;
            }
            else
            {
                currentRoutine = Routine.fadeOut;
            }
        }

        public void SetVolume(float volume)
        {
            masterValume = volume;
        }

        public void Update()
        {
            timer += Time.deltaTime;
            // Volume wobble is sin at 10 rad/s, giving 0.85 to 1.15. Pitch wobble is sin at 12
            // rad/s, giving 0.95 to 1.05.
            float modif = 1f + (Mathf.Sin(timer * 10f) * 0.15f);
            float modif2 = 1f + (Mathf.Sin(timer * 12f) * 0.05f);
            switch (currentRoutine)
            {
                case Routine.fadeIn:
                    fadeProgress += Time.deltaTime * 4f;
                    if (fadeProgress >= 1f)
                    {
                        fadeProgress = 1f;
                        currentRoutine = Routine.loop;
                    }

                    source.volume = (fadeProgress * skidValume) * modif * masterValume;
                    source.pitch = modif2;
                    break;

                case Routine.loop:
                    // At a wobble peak with master 1, volume is 0.5 × 1.15 = 0.575.
                    source.volume = skidValume * modif * masterValume;
                    source.pitch = modif2;
                    break;

                case Routine.fadeOut:
                    fadeProgress -= Time.deltaTime * 6f;
                    if(fadeProgress <= 0f)
                    {
                        fadeProgress = 0f;
                        currentRoutine = Routine.idle;
                        // Stopping only at zero lets the fade finish before the loop is cut; the
                        // idle state then sets nothing.
                        source.Stop();
                    }
                    else
                    {
                        source.volume = (fadeProgress * skidValume) * modif * masterValume;
                    }
                    source.pitch = modif2;
                    break;


            }
        }

        public void Remove()
        {
            targetCar.physic.onSkidChanged -= OnSkidChanged;
            Object.Destroy(source);
        }
    }
}
