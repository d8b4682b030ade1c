/*
 * Emits tyre smoke at each wheel that is skidding while on the ground. The constructor creates the
 * smoke particle object under the car's mass-centre transform and keeps the car's suspension
 * array. Update, called once per frame, walks that array and emits one particle per qualifying
 * wheel, sized by skid strength and tinted at random between two greys.
 */
using DB.Physic.Car;
using LanteTra;
using LanteTra.Tools.Unity;
using UnityEngine;

namespace DB.Cars.Effects
{
    public class BurnoutEffect_Race
    {
        private static Color32 smokeColor_1 = new Color32(160, 160, 160,127);
        private static Color32 smokeColor_2 = new Color32(120, 120, 120,160);
        /// <summary>
        /// Maps a wheel's skid value to particle start size; static, so every instance shares one
        /// curve.
        /// </summary>
        private static AnimationCurve sizeBySkid = Common.CurveDeserealize("-0.001826484:0.1997041:1.31337:1.31337;1:1:0.08099306:0.08099306");

        private ParticleSystem smokeParticles;
        private Suspension[] suspension; 

        public BurnoutEffect_Race(Car car, GameObject sourceHolder)
        {
            GameObject go = Object.Instantiate(Resources.Load("misc/effect/burnout/skid")) as GameObject;
            go.transform.parent = car.massCenterTransform;
            go.transform.localPosition = Vector3.zero;

            suspension = car.physic.suspensionPhysic;
            smokeParticles = go.GetComponent<ParticleSystem>();
        }

        public void Prepare()
        {
         
        }

        public virtual void Update()
        {
            float maxSize = 0f;
            for (int i = 0; i < suspension.Length; i++)
            {
                Suspension susp = suspension[i];
                
                // Wheels in the air, or slipping no more than 0.05, emit nothing.
                if (susp.skidValue > 0.05 && susp.landed)
                {
                    Vector3 emiotPoz = susp.lastContactPoint;
                    // Particles start 0.2 units above the contact point rather than at the road
                    // surface.
                    emiotPoz.y += 0.2f;

                    ParticleSystem.EmitParams emitParams;
                    emitParams = new ParticleSystem.EmitParams();
                    emitParams.startLifetime = 2f;
                    emitParams.startColor = Color32.Lerp(smokeColor_1, smokeColor_2, UnityEngine.Random.value);
                    emitParams.startSize = sizeBySkid.Evaluate(susp.skidValue);
                    emitParams.position = emiotPoz;

                    // One particle per wheel per frame, so smoke density follows the frame rate.
                    smokeParticles.Emit(emitParams, 1);

                    if (maxSize < susp.skidValue)
                        maxSize = susp.skidValue;
                }
            }
        }

        public void Detach() { }
        public void Remove() { }
    }
}
