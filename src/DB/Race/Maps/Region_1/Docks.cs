/*
 * Sets up the docks map. On asset preparation it collects the scene's particle systems, starts two
 * looping background clips and loads two one-shot clips that Update plays at random intervals.
 * Slow motion retimes the particles, DidableAmbient stops all of that sound, and Remove stops any
 * loop still running before the base cleanup. Heating places and the start animation are fixed for
 * this map.
 */
using UnityEngine;
using System.Collections.Generic;
using LanteTra.UI;
using LanteTra;
using DB.GUI;

namespace DB.Race.Maps.Region_1
{
    public class Docks: Map
    {
        private SoundManager.ClipState sound_back_1;
        private SoundManager.ClipState sound_back_2;
        private AudioClip[] randomSounds;
        protected ParticleSystem[] particles;
        private float soundDelay;

        public Docks()
            :base(MapID.region_1_Docks)
        {
            assetName = "map_docks";
        }

        public override void MapAssetPrepare(BundleDescription bundle)
        {
            base.MapAssetPrepare(bundle);
            // Gathered once here so SetSlowmotion can reach every particle system without
            // searching the scene again.
            particles = environment.sceneGO.GetComponentsInChildren<ParticleSystem>() ;
            
            AudioClip clip;
            clip = bundle.GetObject<AudioClip>("resource:background_1_sdelat_gromche");
            sound_back_1 = SoundManager.PlayIntarface(clip, 0.4f * Config.audio.environment, true);

            clip = bundle.GetObject<AudioClip>("resource:background_2");
            sound_back_2 = SoundManager.PlayIntarface(clip, 0.3f*Config.audio.environment, true);

            randomSounds = new AudioClip[]{
                bundle.GetObject<AudioClip>("resource:goodok_1"),
                bundle.GetObject<AudioClip>("resource:goodok_2")
            };

            // Uses the integer overload, so the first one-shot comes after 5 to 14 whole seconds.
            soundDelay = Random.Range(5, 15);
        }

        public override void SetSlowmotion(float speed)
        {
            base.SetSlowmotion(speed);
            for (int i = 0; i < particles.Length; ++i)
            {
                var ps = particles[i];
                ps.playbackSpeed = speed;
            }
        }

        public override void DidableAmbient()
        {
            base.DidableAmbient();
            // Nulling randomSounds is what stops Update from scheduling more one-shots.
            sound_back_1.Remove();
            sound_back_2.Remove();
            randomSounds = null;
        }

        public override void Update(float dT)
        {
            base.Update(dT);
            if (randomSounds != null)
            {
                soundDelay -= dT;
                if (soundDelay < 0)
                {
                    // Picks either clip at random and passes a random 0.92 to 1.08 as the last
                    // argument. Later gaps are 9 to 14 whole seconds.
                    SoundManager.PlayIntarface(randomSounds[Random.Range(0, randomSounds.Length)], 0.6f * Config.audio.environment, false, 0f, Random.Range(0.92f, 1.08f));
                    soundDelay = Random.Range(9, 15);
                }
            }
        }

        public override PathPoint GetHeatingPlace(int index)
        {
            // Indexes other than 0 and 1 get a zero position facing forward.
            var result = new PathPoint();
            result.forward = Vector3.forward;
            switch (index)
            {
                case 0:
                    result.position = new Vector3(3.22f, 0.96f, -54.5f);
                    break;
                case 1:
                    result.position = new Vector3(-3.9f, 0.93f, -55.6f);
                    break;
            }

            return result;
        }

        public override void Remove()
        {
            if (sound_back_1 != null && !sound_back_1.removed) // null: removed before its scene loaded
                sound_back_1.Remove();

            // The removed check keeps a loop from being removed twice when DidableAmbient ran
            // first.
            if (sound_back_2 != null && !sound_back_2.removed)
                sound_back_2.Remove();
            
            base.Remove();
        }

        public override AnimationSet GetStartAnimation()
        {
            AnimationSet result = new AnimationSet();
            result.SetCameraAnimation("camera_animation/startPosition/official/variant.0");
            result.SetCarAnimations("car_animation/startPosition/official/variant.0.player"
                                    , "car_animation/startPosition/official/variant.0.opponent"
                                    , true);
            return result;
        }
    }
}
