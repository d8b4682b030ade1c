/*
 * Plays a turbo blow-off sound when the engine reports the throttle closing. Update keeps a
 * smoothed pressure value, currentRatios, that moves toward the engine's normalised ratio at a
 * limited rate. When onThrottling fires with false, that value is shaped by pressureCurve,
 * jittered and clamped. It then chooses one of three samples and sets volume and pitch from its
 * position in that sample's range. When the event fires with true, Update fades the sound out.
 * Nothing plays until SetValume supplies a non-zero multiplier, since the field defaults to zero.
 */
using LanteTra;
using LanteTra.Tools.Unity;
using DB.Physic.Car;
using DB.Physic;
using LanteTra.Common;

namespace DB.Cars.Effects
{
    public class Blowoff
    {
        //Engine
        public readonly CarPhysic carPhysic;
        protected readonly Engine engine;
        protected readonly GearBox gearbox;

        protected float currentRatios;

        private UnityEngine.AudioSource source;
        private Sample[] samples;
        private UnityEngine.AnimationCurve pressureCurve;
        private float inertionInvert;
        private bool fadeOut;
        
        private float valumeMul;

        public Blowoff(Car car, UnityEngine.GameObject soundEmmiter)
        {
            carPhysic = car.physic;
            engine = carPhysic.engine;
            gearbox = carPhysic.gearBox;
            // The id is fixed, so the switch always takes the standart case.
            BlowoffID id = BlowoffID.standart;

            switch (id)
            {
                case BlowoffID.standart:
                    {
                        // Limits how fast pressure follows the engine to 1/1.5 per second, about
                        // 1.5 s for a full 0 to 1 change.
                        inertionInvert = 1f/1.5f;
                        pressureCurve = Common.CurveDeserealize("0.3:0:0.4200091:0.4200091; 0.95:1:-0.09860951:-0.09860951");
                        // Each sample holds a pressure range, a volume range and a pitch range.
                        // The first entry must be the lowest, because its minimum is the floor
                        // below which nothing plays.
                        samples = new Sample[]
                        {
                            new Sample(new Range(0.3f, 0.87f),new Range(.5f, 0.9f),new Range(0.95f, 1.05f),CachManager.GetSound("race.blowoff_low")),
                            new Sample(new Range(0.7f, 0.87f),new Range(0.78f, 0.9f),new Range(0.95f, 1.05f),CachManager.GetSound("race.blowoff_mid")),
                            new Sample(new Range(0.87f, 1f),new Range(0.78f, 0.95f),new Range(0.95f, 1.05f),CachManager.GetSound("race.blowoff_havy"))
                        };
                        break;
                    }
            }
            

            engine.onThrottling += EngineThrottling;

            source = soundEmmiter.AddComponent<UnityEngine.AudioSource>();
            source.spread = 30;
            source.minDistance = 2;
            source.maxDistance = 35;
            source.loop = false;
            source.volume = 1;
            source.spatialBlend = 1;
            source.priority = 150;
        }

        public void SetValume(float valumeMul)
        {
            this.valumeMul = valumeMul;
        }

        private void EngineThrottling(bool openned)
        {
            if (valumeMul == 0)
                return;

            if (openned)
            {
                fadeOut = true;
            }
            else
            {
                fadeOut = false;
                float argRatio = pressureCurve.Evaluate(currentRatios) + UnityEngine.Random.Range(-0.05f,0.05f);
                if (argRatio < 0f)
                    argRatio = 0f;
                if (argRatio > 1f)
                    argRatio = 1f;

                // Pressure drops to a quarter after each blow-off, so it must build up again
                // before the next strong one.
                currentRatios *= 0.25f;

                Sample sample = samples[0];
                if (sample.pressureRange.min > argRatio)
                    return;
                // Takes the first later sample whose range contains the value, else keeps the
                // first. For example, 0.8 picks mid, 0.9 picks heavy, and 0.5 stays on low.
                for (int i = 1; i < samples.Length; i++)
                {
                    Sample testSample = samples[i];
                    if (testSample.pressureRange.min <= argRatio && testSample.pressureRange.max >= argRatio)
                    {
                        sample = testSample;
                        break;
                    }
                }

                // Position inside the chosen pressure range. For example, 0.8 in mid (0.7 to 0.87)
                // gives about 0.59, so volume is about 0.85 times valumeMul.
                float normPos = (argRatio - sample.pressureRange.min) / (sample.pressureRange.max - sample.pressureRange.min);
                source.clip = sample.clip;
                source.volume = valumeMul * UnityEngine.Mathf.Lerp(sample.valume.min, sample.valume.max, normPos);
                source.pitch = UnityEngine.Mathf.Lerp(sample.pitch.min, sample.pitch.max, normPos);
                source.Play();
            }
        }

        //Wait and restore effect
        public void Update()
        {
            // A dead band of ±0.02 keeps pressure still when it is close to the engine value,
            // instead of nudging it every frame.
            float delta = (engine.currentRatio / engine.maxRatios) - currentRatios;
            float invertFactor = 0f;
            if (delta > 0.02f)//if got inertion
            {
                invertFactor = UnityEngine.Time.deltaTime * inertionInvert;
            }
            else if (delta < -0.02f)//if got deceleration
            {
                invertFactor = -UnityEngine.Time.deltaTime * inertionInvert;
            }
            currentRatios += invertFactor;

            if (fadeOut)
            {
                float valume = source.volume;
                // Fades at 5 × valumeMul per second; at multiplier 1, full volume is gone in 0.2
                // s.
                valume -= UnityEngine.Time.deltaTime * 5 * valumeMul;
                if(valume < 0f)
                {
                    source.Stop();
                }
                else
                {
                    source.volume = valume;
                }
            }
        }

        protected struct Sample
        {
            public readonly UnityEngine.AudioClip clip;
            public readonly Range pressureRange;
            public readonly Range valume;
            public readonly Range pitch;

            public Sample(Range pressureRange, Range valume, Range pitch, UnityEngine.AudioClip clip)
            {
                this.clip = clip;
                this.pressureRange = pressureRange;
                this.valume = valume;
                this.pitch = pitch;
            }
        }
    }
}
