/*
 * Simulates a manual gearbox whose shifts take time and move engine speed smoothly toward the new
 * gear. ChangeUp and ChangeDown set the start and end engine ratios and a shift duration, then
 * fire onSwitchStart. Update advances the shift each frame, blending the engine's currentRatio
 * along switchCurve_1. When the shift finishes, Update commits the gear, engages the clutch for
 * forward or reverse gears, and fires onSwitchEnd. Update also grades the engine speed against the
 * car's optimal ratios into a ShiftingState. The shift duration comes from skill-weighted random
 * sampling, so ApplaySkillLevel must run before upshifts for the timing to reflect skill.
 */
using UnityEngine;
using System;
using DB;
using DB.Physic.Car;
using DB.Cars;
using LanteTra;

namespace DB.Physic.Car
{
    public class GearBox
    {
        static AnimationCurve switchCurve_1;
        static AnimationCurve timingCurve;

        /// <summary>
        /// Index convention used by Update: -1 is reverse using -gears[0], 0 is neutral, and k&gt;0
        /// uses gears[k-1], all multiplied by mainGear.
        /// </summary>
        int _gearIndex=0;
        public readonly int gearCount;
        public float[] gears;
        float _currentGear=0f;

        float timingRandomThreshold;
        /// <summary>
        /// Ten buckets, each covering a 0.1 slice of the normalized timing range that
        /// GetRandomTiming samples.
        /// </summary>
        float[] timingWeights;

        float mainGear;

        bool _clutch = false;
        bool _switching = false;
        bool switchingUp = false;
        public bool switchingComplited = false;

        float switchProgress=0f;
        float switchTime=0f;

        float switchTimeMin = 0f;
        float switchTimeMax = 0f;

        ShiftingState _shiftingPhase = ShiftingState.early;

        DB.Physic.Car.CarPhysic car;

        float skillLevel=0f;

        public event Action<GearBox> onSwitchStart;
        public event Action<GearBox> onSwitchEnd;

        public event GearTimingProcessing onTimingProcessor;

        /// <summary>
        /// Engine ratio at shift start and the target engine ratio the blend ends at.
        /// </summary>
        float switchingStartRatios = 0;
        float switchingEndRetios =0;

        OptimalSwitchingData _optimarRatios;

        OptimalShiftingData _optimalShiftingData;

        static GearBox()
        {
            switchCurve_1 = LanteTra.Tools.Unity.Common.CurveDeserealize("0:1:0:0;0.5151977:-0.1137839:-0.06634551:-0.06634551;1:0:0.2478617:0.2478617");
            timingCurve = LanteTra.Tools.Unity.Common.CurveDeserealize("0:1.001577:0.1118283:0.1118283;0.08392907:0.8516247:-4.545154:-4.545154;0.5:0:-0.01752844:-0.01752844");
        }

        public GearBox(DB.Cars.Car car)
        {
            _clutch = false;

            TransmissionParams gr = car.transmissionParams;

            if (gr.config == true) {
                gears = new float[] { gr.gear_0, gr.gear_1, gr.gear_2, gr.gear_3, gr.gear_4, gr.gear_5, gr.gear_6 };
                mainGear = gr.finalGear;
            } else {
                gears = new float[] { gr.gear_0, gr.gear_1, gr.gear_2, gr.gear_3, gr.gear_4, gr.gear_5, gr.gear_6 };
                mainGear = gr.finalGear;
            }

            
            // gearCount comes from the params, independently of the seven-entry gears array, and
            // caps ChangeUp.
            gearCount = gr.gearsCount;

            _gearIndex = 0;

            TransmissionTiming tg = car.transmissionTiming;
            switchTimeMin = tg.min;
            switchTimeMax = tg.max;

            this.car = car.physic;

            _optimalShiftingData = new OptimalShiftingData();
            _optimalShiftingData.bonusPower = 1.02f;
            _optimalShiftingData.bonusTime = 0.7f;
            _optimalShiftingData.zoneRatios = 320;

            // The weights stay zero until ApplaySkillLevel fills them.
            timingWeights = new float[10];

        }

        public bool clutch {
            get {
                return _clutch;
            }
        }

        public int gearIndex {
            get {
                return _gearIndex;
            }
        }

        public float gear {
            get {
                return _currentGear;
            }
        }

        public bool switching {
            get {
                return _switching;
            }
        }

        public ShiftingState shiftingPhase {
            get {
                return _shiftingPhase;
            }
        }

        public void Reset()
        {
            _gearIndex = 0;
            _currentGear = 0f;
            _clutch = false;
            _switching = false;

            UpdateOptimalRatiosData();
        }

        /// <summary>
        /// Skill levels accumulate across calls rather than replace each other. They only affect
        /// timing once ApplaySkillLevel is called again.
        /// </summary>
        public void SetSkillsLevel(float skillLevel) {
            this.skillLevel += skillLevel;
        }

        /// <summary>
        /// Bucket i gets weight timingCurve(|i*0.1 - skillLevel|), so the weight depends on how far
        /// the bucket sits from the skill level. The threshold is the sum of all weights, so a
        /// random draw below it always lands in some bucket.
        /// </summary>
        public void ApplaySkillLevel() {
            timingRandomThreshold = 0f;
            for (int i = 0; i < timingWeights.Length; i++) {

                float d = ((float)i * 0.1f) - skillLevel;
                if (d < 0)
                    d = -d;

                float w = timingCurve.Evaluate(d);
                timingRandomThreshold += w;
                timingWeights[i] = w;
            }
        }

        /// <summary>
        /// Plays a shift without changing the gear ratio or clutch. Only gearIndex is shown as 1
        /// and the events fire. A Timer is created with the sampled shift time plus 0.1 s to fire
        /// onSwitchEnd and restore the previous index.
        /// </summary>
        public void FakeChange()
        {
            int oldGear = gearIndex;

            _gearIndex = 1;

            if(onSwitchStart != null)
                onSwitchStart(this);

            new Timer(GetRandomTiming() + 0.1f, () => {
                if(onSwitchEnd != null)
                    onSwitchEnd(this);
                _gearIndex = oldGear;
            }, "Gearbox.Fakeswitch", false);

        }

        /// <summary>
        /// The request is ignored while a shift is in progress or at the top gear. A forced shift
        /// completes in 0.01 s instead of the sampled time.
        /// </summary>
        public void ChangeUp(bool forced = false)
        {
            if(_switching)
                return;

            if(_gearIndex >= gearCount)
                return;

            if(gearIndex > 0 ) {
                switchingStartRatios = car.engine.currentRatio;
                // Engine speed drops by the ratio of the next gear to the current one. For
                // example, with gears 3.0 then 2.0, 6000 becomes 6000*2/3 = 4000.
                switchingEndRetios = switchingStartRatios * (gears[gearIndex]/gears[gearIndex-1]);
            } else {
                switchingStartRatios = car.engine.currentRatio;
                // Leaving neutral only takes the engine down to 85% of its current ratio.
                switchingEndRetios = switchingStartRatios * 0.85f;
            }

            switchingUp = true;

            switchProgress = 0f;

            if(forced == false)
                switchTime = GetRandomTiming();
            else
                switchTime = 0.01f;

            _switching = true;
            _clutch = false;

            // This must come after switchingUp and _switching are set, so the optimal data
            // describes the target gear.
            UpdateOptimalRatiosData();
            if(onSwitchStart != null)
                onSwitchStart(this);
        }

        /// <summary>
        /// Draws a value in the weight table's range, finds the bucket it falls into, and converts
        /// it to a normalized position res between 0 and 1. Higher res gives a shorter time. For
        /// example, with all ten weights equal to 1 and a draw of 2.5, the draw turns negative at
        /// bucket 2 with -0.5 left. Then m = 0.5 and res = 2.5*0.1 = 0.25, giving switchTimeMax +
        /// (min - max)*0.25.
        /// </summary>
        float GetRandomTiming() {
            float rnd = UnityEngine.Random.value * timingRandomThreshold;
            float dt = 1f / (float)timingWeights.Length;

            for(int i=0; i<timingWeights.Length; i++) {
                rnd -= timingWeights[i];
                if(rnd <= 0) {
                    float m = -rnd / timingWeights[i];

                    float res = ((float)i + m) * dt;

                    if(onTimingProcessor!= null) {
                        // Subscribers can adjust res in place before it is mapped to a duration.
                        onTimingProcessor(ref res);
                    }

                    return switchTimeMax + (switchTimeMin - switchTimeMax)*res;
                }
            }

            // Reached only if the draw never brings rnd to zero or below within the loop.
            return switchTimeMin;

        }

        /// <summary>
        /// Downshifts ignore skill and take a uniform random time between min and max. They are
        /// refused while shifting or when already in reverse.
        /// </summary>
        public void ChangeDown()
        {
            if(_switching)
                return;

            if(gearIndex <= -1)
                return;

            switchingStartRatios = car.engine.currentRatio;
            if(gearIndex > 1) {
                // Moving from gear k to k-1 raises engine speed by gears[k-2]/gears[k-1]. For
                // example, with gears 3.0 and 2.0, 4000 becomes 6000. From gear 1 or neutral the
                // ratio is kept.
                switchingEndRetios = switchingStartRatios * (gears[gearIndex-2]/gears[gearIndex-1]);
            } else {
                switchingEndRetios = switchingStartRatios;
            }

            switchingUp = false;

            switchProgress = 0f;
            switchTime = UnityEngine.Random.Range(switchTimeMin, switchTimeMax);

            _switching = true;
            _clutch = false;

            UpdateOptimalRatiosData();
            if(onSwitchStart != null)
                onSwitchStart(this);
        }

        public OptimalSwitchingData optimarRatios {
            get {
                return _optimarRatios;
            }
        }

        /// <summary>
        /// During a shift, the data is computed for the gear being shifted into, not the current
        /// one.
        /// </summary>
        public void UpdateOptimalRatiosData(){
            int index = gearIndex;
            if(switching) {
                if(switchingUp == true) {
                    index++;
                } else {
                    index--;
                }
            }

            OptimalSwitchingData data = new OptimalSwitchingData();

            if(index == 0) {
                data.type = ShiftingType.starting;
                data.optimalRatios = car.optimalRatios[0]*car.engine.maxRatios;
                data.optimalZone = 28.274334f;
                data.goodZone = 68.06784f;
            } else if(index < 0 || index >= car.optimalRatios.Length) {
                
                // Out-of-range targets leave optimalZone and goodZone at their default zero.
                data.type = ShiftingType.nothing;
                data.optimalRatios = car.optimalRatios[0] * car.engine.maxRatios;
            } else {
                data.type = ShiftingType.shifting;
                data.optimalRatios = car.optimalRatios[index]*car.engine.maxRatios;
                // Higher gears with smaller ratios get narrower zones. For example,
                // gears[index-1]/gears[0] = 0.5 gives mult 0.575, so with zoneRatios 320 the
                // optimal zone is about 19.3 and the good zone about 57.8.
                float mult = (gears[index-1] / gears[0]) * 0.85f + 0.15f;
                float zone = _optimalShiftingData.zoneRatios * 0.10471976f * mult;
                data.optimalZone = zone;
                data.goodZone = zone * 3f;
            }
            _optimarRatios = data;
        }

        public OptimalShiftingData optimalShiftingData {
            get {
                return _optimalShiftingData;
            }
        }

        /// <summary>
        /// Additions accumulate. A zoneRatios change only shows up after the next
        /// UpdateOptimalRatiosData.
        /// </summary>
        public void AddOptimalZoneParams(int ratios, float bonus, float time) {
            _optimalShiftingData.zoneRatios += ratios;
            _optimalShiftingData.bonusPower += bonus;
            _optimalShiftingData.bonusTime += time;
        }

        public void Update(float deltaTime)
        {
            // This stays true only on the single frame a shift completes.
            switchingComplited = false;

            // With a gear engaged, engine speed is banded below and around the optimum: under opt
            // - 1.75*good is early, under opt - good is ready, under opt - optimal is good, within
            // ±optimal is best, and above is late.
            if(_clutch == true)
            {
                if(gearIndex >= 0 && gearIndex < gearCount)
                {
                    float opt = car.optimalRatios[gearIndex] * car.engine.maxRatios;
                    float c  = car.engine.currentRatio;
                    if(c < opt - _optimarRatios.goodZone * 1.75f)
                    {
                        _shiftingPhase = ShiftingState.early;
                    }else
                    {
                        if( c < opt - _optimarRatios.goodZone)
                        {
                            _shiftingPhase = ShiftingState.ready;
                        }else
                        {
                            if(c < opt - _optimarRatios.optimalZone)
                            {
                                _shiftingPhase = ShiftingState.good;
                            }else
                            if(c < opt + _optimarRatios.optimalZone)
                            {
                                _shiftingPhase = ShiftingState.best;
                            }else
                            {
                                _shiftingPhase = ShiftingState.late;
                            }
                        }
                    }
                }else
                {
                    _shiftingPhase = ShiftingState.early;
                }
            }else
            {
                // In neutral, the launch grade is symmetric around the starting optimum. In other
                // clutch-off states, such as mid-shift, the phase keeps its last value.
                if(gearIndex == 0)
                {
                    float opt = car.optimalRatios[0] * car.engine.maxRatios;
                    float c  = car.engine.currentRatio;
                    if( c > opt - _optimarRatios.optimalZone && c < opt + _optimarRatios.optimalZone)
                    {
                        _shiftingPhase = ShiftingState.best;
                    }else if( c > opt - _optimarRatios.goodZone && c < opt + _optimarRatios.goodZone)
                    {
                        _shiftingPhase = ShiftingState.good;
                    }else
                    {
                        _shiftingPhase = ShiftingState.early;
                    }
                } 
            }

            if(_switching == true)
            {
                switchProgress += deltaTime;
                if(switchProgress >= switchTime)
                {
                    if(switchingUp == true) {
                        _gearIndex++;
                    } else {
                        _gearIndex--;
                    }
                    
                    if(_gearIndex == -1)
                    {
                        _currentGear = -gears[0] * mainGear;
                        _clutch = true;
                    }else if(_gearIndex == 0)
                    {
                        _currentGear = 0f;

                        _clutch = false;
                    }else
                    {
                        _currentGear = gears[gearIndex-1] * mainGear;

                        _clutch = true;
                    }
                    _switching = false;

                    switchingComplited = true;
                    UpdateOptimalRatiosData();

                    if(onSwitchEnd != null)
                        onSwitchEnd(this);
                }
                // The blend runs from start to end ratio along the curve by progress fraction. It
                // still runs on the completing frame, when the fraction is 1 or more.
                car.engine.currentRatio =  switchingEndRetios + (switchingStartRatios-switchingEndRetios) * switchCurve_1.Evaluate(switchProgress / switchTime);
            }
        }
    }
}
