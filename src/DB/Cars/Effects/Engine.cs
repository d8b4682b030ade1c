/*
 * Builds the engine sound from RPM-banded looping samples crossfaded across two AudioSources, plus
 * optional random burble one-shots inside an RPM window. The Sound_Engine constructor adds both
 * emitters to the source object and starts loading a sound bundle. Its callback parses the JSON
 * config into samples (SetSamples), then loads a second bundle and builds burbles from the same
 * config (SetBurbles). Update stays silent until samples exist and Endable has run. Each frame it
 * picks the sample band for the current RPM, keeps the band's clip and the next one up on the two
 * emitters, and blends their volume and pitch. Remove unloads both bundles.
 */
using DB.Physic.Car;
using LanteTra;
using LanteTra.Common;
using LanteTra.Tools.Unity;
using System.Collections.Generic;
using UnityEngine;
using CData = LanteTra.DataProcess;

namespace DB.Cars.Effects
{
    /// <summary>
    /// One looping clip with its RPM band, the RPM at which it plays at pitch 1, and a volume
    /// scale. Compare orders samples by minRatio, so the struct can serve as a comparer for
    /// sorting.
    /// </summary>
    public struct EngineSoundSample : IComparer<EngineSoundSample>
    {
        public AudioClip clip;
        public int minRatio;
        public int normRatio;
        public int maxRatio;
        public float volume;

        public int Compare(EngineSoundSample x, EngineSoundSample y)
        {
            return x.minRatio.CompareTo(y.minRatio);
        }

        /// <summary>
        /// Destroys the clip asset itself, not just the reference.
        /// </summary>
        public void Remove()
        {
            UnityEngine.Object.Destroy(clip);
        }
    }

    /// <summary>
    /// Plays random one-shot clips while RPM is inside [lowMargin, hightMargin]. The wait between
    /// shots, the volume and the pitch are each drawn between a min and a max curve evaluated at
    /// the current RPM. Init must run before Enable, Disable or Update, because it creates the
    /// AudioSource they use.
    /// </summary>
    public class Engine_Burble
    {
        public List<AudioClip> clips;
        public int lowMargin;
        public int hightMargin;

        public AnimationCurve freqMax;
        public AnimationCurve freqMin;

        public AnimationCurve volumeMax;
        public AnimationCurve volumeMin;

        public AnimationCurve pitchMax;
        public AnimationCurve pitchMin;

        public float throttleKoef;

        private AudioSource source;
        private float progress;

        public Engine_Burble()
        {

        }

        public void Init(GameObject holder)
        {
            source = holder.AddComponent<AudioSource>();
            source.spread = 30;
            source.minDistance = 2;
            source.maxDistance = 25;
            source.loop = false;
            source.volume = 0;
        }

        public void Disable()
        { source.enabled = false; }
        public void Enable()
        { source.enabled = true; }

        public void Update(float rpm, float throttle,float deltaTime)
        {
            // Outside the RPM window the countdown does not advance either, so it resumes from
            // where it stopped when RPM re-enters the window.
            if (rpm > hightMargin || rpm < lowMargin)
                return;

            progress -= deltaTime;
            if (progress < 0f)
            {
                // Closing the throttle scales volume down by throttleKoef. For example, throttle
                // 0.3 with koef 1 gives 1 - 0.7 = 0.3, and koef 0 always gives 1.
                float throttleMul = 1f - ((1f - throttle) * throttleKoef);
                // The next interval is set before the throttle check, so a skipped shot still
                // waits a full new interval.
                progress = Random.Range(freqMin.Evaluate(rpm), freqMax.Evaluate(rpm));
                if (throttleMul <= 0f)
                    return;
                source.clip = clips.GetRandom();
                source.volume = Random.Range(volumeMin.Evaluate(rpm), volumeMax.Evaluate(rpm)) * throttleMul;
                source.pitch = Random.Range(pitchMin.Evaluate(rpm), pitchMax.Evaluate(rpm));
                source.Play();
            }
        }
    }

    public class Sound_Engine
    {
        private Car targetCar;
        private AudioSource[] engineEmitter;
        private GameObject sourceObject;

        private List<EngineSoundSample> engineSamples;
        private List<Engine_Burble> engineBurbles;

        //Engine
        private CarPhysic carPhisic;
        private Engine engine;

        private string samplesAsset;
        /// <summary>
        /// Static and built lazily on first use, so all engine sounds share one spatial-blend
        /// curve.
        /// </summary>
        private static AnimationCurve spatialBendCurve;

        private bool _enabled = false;
        private float masterValume = 1;

        /// <summary>
        /// Starts far from any valid index, so the first Update sees a step other than ±1 and loads
        /// clips into both emitters.
        /// </summary>
        private int currentSample = -10;

        /// <summary>
        /// RPM from the previous Update, used to measure how fast RPM is changing.
        /// </summary>
        private float pastRPM;
        private EngineSoundSample highSample;
        private EngineSoundSample lowSample;

        BundleDescription soundBundle;
        BundleDescription burbleBundle;

        public Sound_Engine(Car car, GameObject sourceObject)
        {
            this.sourceObject = sourceObject;
            targetCar = car;
            // Both emitters start disabled and silent; nothing is heard until Endable.
            engineEmitter = new AudioSource[2];

            engineEmitter[0] = this.sourceObject.AddComponent<AudioSource>();
            engineEmitter[1] = this.sourceObject.AddComponent<AudioSource>();
            engineEmitter[0].enabled = false;
            engineEmitter[1].enabled = false;
            SetEngineProperty(engineEmitter[0]);
            SetEngineProperty(engineEmitter[1]);
            

            //Engine
            carPhisic = car.physic;
            engine = carPhisic.engine;

            //sound config
            samplesAsset = "default";
            // Samples arrive only through the bundle callback, so engineSamples stays null until
            // then and Update returns early.
            LoadEngineSamples();
        }
        /// <summary>
        /// Also clears _enabled, which makes Update return before touching any emitter or burble.
        /// </summary>
        public void Desable()
        {
            engineEmitter[0].enabled = false;
            engineEmitter[1].enabled = false;
            _enabled = false;

            if (engineBurbles != null)
                for (int i = 0; i < engineBurbles.Count; i++)
                    engineBurbles[i].Disable();
        }

        public void SwitchToCockpit() {
        }

        public void SwitchToBody() {
        }
        /// <summary>
        /// Burbles that arrive after this call are left enabled by SetBurbles, because _enabled is
        /// already true.
        /// </summary>
        public void Endable()
        {
            engineEmitter[0].enabled = true;
            engineEmitter[1].enabled = true;
            _enabled = true;

            if (engineBurbles != null)
                for (int i = 0; i < engineBurbles.Count; i++)
                    engineBurbles[i].Enable();
        }

        /// <summary>
        /// Configures an emitter to loop from zero volume, and takes its spatial blend from a curve
        /// over distance instead of a fixed value.
        /// </summary>
        private void SetEngineProperty(AudioSource source)
        {
            if (spatialBendCurve == null)
            {
                spatialBendCurve = Common.CurveDeserealize("4.030124:0.1986253:0.02765435:0.02765435;17.35539:1.006268:0.1152424:0.1152424");
            }

            source.spread = 25;
            source.minDistance = 5;
            source.maxDistance = 20;
            source.loop = true;
            source.volume = 0;
            source.priority = 160;
            source.SetCustomCurve(AudioSourceCurveType.SpatialBlend, spatialBendCurve);
        }

        private void LoadEngineSamples()
        {
            // The bundle name is built from samplesAsset, which the constructor sets to "default".
            BundleManager.LoadBundle("sound/engine/engine-" + samplesAsset, "engine-"+ samplesAsset, (bundle) =>
            {
                this.soundBundle = bundle;
                Dictionary<string, object> dict = null;
                try
                {
                    dict = CData.Json.Parse(bundle.GetObject<TextAsset>("config").text) as Dictionary<string, object>;
                }
                catch (System.Exception ex)
                {
                    // A config that fails to parse is reported as a warning and ends the load, so
                    // no samples or burbles are ever set and Update stays silent.
                    LanteTra.Develop.DevTools.Report("EngineSound parce exception: " + ex.Message, "Stack:" + ex.StackTrace, LanteTra.Develop.ReportLevel.warning);
                    return;
                }

                // Each entry supplies rpmMin, rpmMax, rpmNorm, volume and a clip name resolved
                // from this bundle; entries that are not objects are skipped.
                List<object> sampleArraysList = dict.GetArray("samples");
                List<EngineSoundSample> samples = new List<EngineSoundSample>(10);
                for (int i = 0; i < sampleArraysList.Count; i++)
                {
                    Dictionary<string, object> sampleDictionary = sampleArraysList[i] as Dictionary<string, object>;
                    if (sampleDictionary == null)
                        continue;
                    EngineSoundSample newSample = new EngineSoundSample();
                    newSample.minRatio = sampleDictionary.GetInt("rpmMin");
                    newSample.maxRatio = sampleDictionary.GetInt("rpmMax");
                    newSample.normRatio = sampleDictionary.GetInt("rpmNorm");
                    newSample.volume = sampleDictionary.GetFloat("volume");

                    newSample.clip = bundle.GetObject<AudioClip>(sampleDictionary.GetString("clip"));
                    samples.Add(newSample);
                }

                // Samples keep their config order. Update takes the first entry whose rpmMax
                // exceeds the RPM, so the config must list bands in ascending RPM.
                SetSamples(samples);

                //add throtle samples

                BundleManager.LoadBundle("sound/engine/burble-default", "burble-default", (burbleB) =>
                {
                    this.burbleBundle = burbleB;
                    List<Engine_Burble> burbles = null;
                    List<object> burbleArrayList = dict.GetArray("burbles",10);
                    if (burbleArrayList != null && burbleArrayList.Count > 0)
                    {
                        burbles = new List<Engine_Burble>(1);
                        
                        // Only the first entry of the "burbles" array is used.
                        for (int i = 0; i < 1; i++)
                        {
                            Dictionary<string, object> sampleArrays = burbleArrayList[i] as Dictionary<string, object>;
                            Engine_Burble burble = new Engine_Burble();
                            burble.lowMargin = sampleArrays.GetInt("start");
                            burble.hightMargin = sampleArrays.GetInt("end");
                            burble.throttleKoef = sampleArrays.GetFloat("throttle");

                            burble.freqMax = sampleArrays.GetCurve("freqMax", "0:1:0:0;12000:1:0:0");
                            burble.freqMin = sampleArrays.GetCurve("freqMin", "0:0.8:0:0;12000:0.8:0:0");
                            burble.pitchMax = sampleArrays.GetCurve("pitchMax", "0:1.1:0:0;12000:1.3:0:0");
                            burble.pitchMin = sampleArrays.GetCurve("pitchMin", "0:0.9:0:0;12000:1.2:0:0");
                            burble.volumeMax = sampleArrays.GetCurve("volMax", "0:1:0:0;12000:1:0:0");
                            burble.volumeMin = sampleArrays.GetCurve("volMin", "0:0.8:0:0;12000:0.8:0:0");

                            List<object> burbleSamples = sampleArrays.GetArray("samples");
                            if (burbleSamples != null)
                            {
                                burble.clips = new List<AudioClip>(burbleSamples.Count);
                                for (int j = 0; j < burbleSamples.Count; j++)
                                {
                                    Dictionary<string, object> clipDict = burbleSamples[j] as Dictionary<string, object>;
                                    // Burble clip names are looked up in the burble bundle, not
                                    // the engine bundle.
                                    burble.clips.Add(burbleB.GetObject<AudioClip>(clipDict.GetString("clip")));
                                }
                            }
                            burbles.Add(burble);
                        }

                        // Burbles are set only when the config has a non-empty "burbles" array;
                        // otherwise engineBurbles stays null and every burble loop is skipped.
                        SetBurbles(burbles);
                    }
                }, 
                false);
            }, 
            false);
        }

        public void SetSamples(List<EngineSoundSample> samples)
        {
            engineSamples = samples;
        }

        public void SetBurbles(List<Engine_Burble> burbles)
        {
            engineBurbles = burbles;
            for (int i = 0; i < engineBurbles.Count; i++)
            {
                // Init adds a burble AudioSource to the shared source object. The source is
                // switched off at once if the engine sound is currently disabled, so late-loaded
                // burbles stay quiet.
                engineBurbles[i].Init(sourceObject);
                if (!_enabled)
                    engineBurbles[i].Disable();
            }
                
        }

        public void SetVolume(float volume)
        {
            // Applied only to the two sample emitters in Update; burble volume does not use it.
            masterValume = volume;
        }

        public void Update() {
            if (engineSamples == null)
                return;
            if (!_enabled)
                return;

            float deleta = Time.deltaTime;
            float rpm = engine.currentRPM;

            float rpmDelta = rpm - pastRPM;
            pastRPM = rpm;

            // RPM rate per second over 3000, plus 1, clamped to 0.83..1.2. For example, a rise of
            // 6 RPM in a 0.02 s frame is 300/s, giving 1.1. A drop of 30 in 0.02 s is -1500/s,
            // giving 0.5, which clamps to 0.83.
            float RPM_acceleration = 1f + (rpmDelta / deleta / 3000);
            if (RPM_acceleration > 1.2f)
                RPM_acceleration = 1.2f;
            if (RPM_acceleration < 0.83f)
                RPM_acceleration = 0.83f;

            float throttle = carPhisic.control.throttle;
            // Volume factor from 0.8 at closed throttle to 1.2 at full throttle.
            float throttleValume = 0.8f + (throttle * 0.4f);

            //Search sample slot
            int sampleID = engineSamples.Count - 1;
            for (int i = 0; i < engineSamples.Count; i++)
            {
                if (engineSamples[i].maxRatio > rpm)
                {
                    sampleID = i;
                    break;
                }
            }

            if (sampleID != currentSample)
            {
                // A step of one band swaps the emitters, so the clip already playing stays on its
                // source. Moving from band 2 to 3, the emitter holding band 3 becomes slot 0 and
                // only slot 1 gets band 4. Moving down, only slot 0 is reloaded. Any larger jump
                // reloads both.
                int stepDelta = sampleID - currentSample;
                int change = 0b11;
                if (stepDelta == -1)
                {
                    AudioSource tmp = engineEmitter[0];
                    engineEmitter[0] = engineEmitter[1];
                    engineEmitter[1] = tmp;
                    change = 0b01;
                }
                else if (stepDelta == 1)
                {
                    AudioSource tmp = engineEmitter[0];
                    engineEmitter[0] = engineEmitter[1];
                    engineEmitter[1] = tmp;
                    change = 0b10;
                }
                currentSample = sampleID;

                lowSample = engineSamples[currentSample];
                // At the top band there is no higher sample, so both slots refer to the same one.
                highSample = currentSample < engineSamples.Count - 1 ? engineSamples[currentSample + 1] : lowSample;

                if ((change & 1) != 0)
                {
                    engineEmitter[0].clip = lowSample.clip;
                }

                if ((change & 2) != 0)
                {
                    engineEmitter[1].clip = highSample.clip;
                }

                // Starts whichever emitter is not already playing, for example both on the first
                // band selection.
                if (!engineEmitter[0].isPlaying)
                    engineEmitter[0].Play();

                if (!engineEmitter[1].isPlaying)
                    engineEmitter[1].Play();
            }

            if (currentSample < engineSamples.Count - 1)//if samples above
            {
                int minRatio = highSample.minRatio;
                int maxRatio = lowSample.maxRatio;
                // Inside the overlap between the higher band's min and this band's max, volumes
                // follow sqrt(1-pos) and sqrt(pos), an equal-power crossfade. For example, max
                // 4000, min 3000 and RPM 3500 give pos 0.5 and about 0.707 each, times
                // throttleValume, plus 0.01.
                if (minRatio < rpm)
                {
                    float pos = (rpm - minRatio) / ((float)maxRatio - minRatio);

                    float volume = Mathf.Sqrt(1f - pos) * throttleValume + 0.01f;
                    // Pitch is RPM over the sample's normal RPM, scaled by the acceleration
                    // factor. For example, 3500 / 3000 gives about 1.17 before scaling.
                    float pitch = (rpm / (float)lowSample.normRatio) * RPM_acceleration;
                    engineEmitter[0].volume = lowSample.volume * volume* masterValume;
                    engineEmitter[0].pitch = pitch;

                    pitch = (rpm / (float)highSample.normRatio) * RPM_acceleration;
                    volume = (Mathf.Sqrt(pos) * throttleValume) + 0.01f;
                    engineEmitter[1].volume = highSample.volume * volume * masterValume;
                    engineEmitter[1].pitch = pitch;
                    
                }
                else
                {
                    float pitch = (rpm / (float)lowSample.normRatio) * RPM_acceleration;
                    engineEmitter[0].volume = lowSample.volume * throttleValume * masterValume + 0.01f;
                    engineEmitter[0].pitch = pitch;

                    // Below the overlap only the lower sample is audible; the upper emitter is
                    // kept almost silent.
                    engineEmitter[1].volume = 0.001f;
                }
            }
            else
            {
                float pitch = (rpm / (float)lowSample.normRatio) * RPM_acceleration;
                engineEmitter[0].volume = lowSample.volume * throttleValume * masterValume + 0.01f;
                engineEmitter[0].pitch = pitch;

                // At the top band slot 1 holds the same clip as slot 0 and is held near silent.
                engineEmitter[1].volume = 0.01f;
            }

            if (engineBurbles != null)
                for (int i = 0; i < engineBurbles.Count; i++)
                    engineBurbles[i].Update(rpm, throttle, deleta);
        }

        public void Remove() {
            if (burbleBundle != null) BundleManager.UnloadBundle(burbleBundle);
            if (soundBundle != null) BundleManager.UnloadBundle(soundBundle);
        }
    }
}
