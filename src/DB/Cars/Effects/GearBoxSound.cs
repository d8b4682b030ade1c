/*
 * Plays a random gear-change clip each time the gearbox raises onSwitchStart. The clips come from
 * a bundle whose callback fills the list; until that list exists, shifts make no sound.
 */
using DB.Physic.Car;
using LanteTra;
using LanteTra.Common;
using System.Collections.Generic;
using UnityEngine;

namespace DB.Cars.Effects
{
    public class Sound_GearBox
    {
        private AudioSource source;
        public List<AudioClip> clips;
        private float masterValume = 1;

        public Sound_GearBox(Car targetCar, GameObject soundEmmitet) {
            source = soundEmmitet.AddComponent<AudioSource>();
            source.spread = 30;
            source.minDistance = 5;
            source.maxDistance = 20;
            source.loop = false;
            source.volume = 1;
            source.spatialBlend = 1;

            targetCar.physic.gearBox.onSwitchStart += GearSwitchStarted;

            BundleManager.LoadBundle("sound/gearbox/gbx-default", "gbx-def", 
                (bundle)=> {
                    // Every AudioClip in the bundle becomes a candidate.
                    AudioClip[] array = bundle.GetAllObjects<AudioClip>();
                    clips = new List<AudioClip>(array.Length);
                    for (int i = 0; i < array.Length; i++)
                        clips.Add(array[i]);
                },
                false);
        }
        
        public void SetVolume(float volume)
        {
            masterValume = volume;
            // Sets the source volume directly; no other code here changes it.
            source.volume = masterValume;
        }

        public void GearSwitchStarted(GearBox gbx)
        {
            if (clips != null)
            {
                AudioClip clip = clips.GetRandom();
                // Stops the current clip first, so a quick second shift restarts the sound instead
                // of layering over it.
                source.Stop();
                source.clip = clip;
                source.Play();
            }
        }
    }
}
