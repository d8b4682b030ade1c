/*
 * Shows a burnout effect at one driven wheel: a flow of smoke particles, spinning wheel particles
 * and two looping tire sounds. The constructor builds a holder object at the wheel's contact point
 * that carries both particle systems and both audio sources. Each Update moves the holder, passes
 * a car-aligned box to both particle materials, crossfades the sounds by currentProgress and emits
 * smoke scaled by progress and ratio. Detach stops normal emission and sound, then registers a
 * short callback that keeps puffing smoke and finally calls Remove, which destroys the holder and
 * everything parented to it.
 */
using LanteTra;
using LanteTra.Tools.Unity;
using UnityEngine;

namespace DB.Cars
{
    public class BurnoutHeating
    {
        GameObject holder;
        Transform holderTransform;
        Transform carLocalTransform;

        GameObject wheelSmokeGO;
        Transform wheelTransform;
        GameObject flowSmokeGO;
        ParticleSystem flowSmoke;
        ParticleSystem wheelSmoke;
        ParticleSystem.EmissionModule wheelSmokeEmission;
        ParticleSystem.MainModule wheelSmokeMain;


        DB.Physic.Car.CarPhysic carPhisyc;

        /// <summary>
        /// Outside code sets currentProgress, progress and ratio; this class only reads them.
        /// </summary>
        public float currentProgress;

        public float progress;
        public float ratio;
        /// <summary>
        /// The emit accumulators start at 1, which is above any emit interval, so the first frame
        /// that emits releases a flow particle at once.
        /// </summary>
        float flowEmit = 1;
        float wheelEmit = 1;

        DB.Physic.Car.Suspension susp;

        float[] rolClipRanges;
        AudioSource audioSource;
        AudioSource audioSource2;

        static Color32 smokeColor_1 = new Color32(255, 255, 255, 255);
        static Color32 smokeColor_2 = new Color32(200, 200, 200, 255);
        /// <summary>
        /// lastColor is static, so every instance blends its colour from the same previous smoke
        /// colour.
        /// </summary>
        static Color32 lastColor = smokeColor_1;

        Material flowMaterial;
        Material wheelMaterial;
        ParticleCollider particleColliderData;
        AnimationCurve wheelSmokeRatio;

        float wheelRotation;
        float time;

        public BurnoutHeating(DB.Physic.Car.CarPhysic carPhisyc)
        {
            this.carPhisyc = carPhisyc;

            holder = new GameObject("burnoutHolder");
            holderTransform = holder.transform;

            flowSmokeGO = GameObject.Instantiate(Resources.Load("misc/burnout")) as GameObject;
            wheelSmokeGO = GameObject.Instantiate(Resources.Load("misc/wheelParticles")) as GameObject;

            flowMaterial = flowSmokeGO.GetComponent<Renderer>().material;
            wheelMaterial = wheelSmokeGO.GetComponent<Renderer>().material;

            carLocalTransform = carPhisyc.car.partsHolderTransform;

            rolClipRanges = new float[] { 0.2f, 0.85f };

            Transform t;

            t = flowSmokeGO.transform;
            t.parent = holderTransform;
            t.localPosition = new Vector3(0, 0, 0.30f);
            t.localRotation = Quaternion.Euler(0, 0, 0);

            t = wheelSmokeGO.transform;
            t.parent = holderTransform;
            t.localPosition = new Vector3(0.08f, 0.38f, 0);
            t.localRotation = Quaternion.Euler(0, 180, 0);
            wheelTransform = t;

            flowSmoke = flowSmokeGO.GetComponent<ParticleSystem>();
            wheelSmoke = wheelSmokeGO.GetComponent<ParticleSystem>();
            wheelSmokeEmission = wheelSmoke.emission;
            wheelSmokeMain = wheelSmoke.main;

            ParticleSystemRenderer psRender = wheelSmokeGO.GetComponent<ParticleSystemRenderer>();

            // Rear and all-wheel drive use suspension 0, and front drive uses suspension 2. The
            // effect then follows that wheel's last contact point.
            switch (carPhisyc.drive.driveType)
            {
                case DriveType.back: susp = carPhisyc.suspensionPhysic[0]; break;
                case DriveType.full: susp = carPhisyc.suspensionPhysic[0]; break;
                case DriveType.front: susp = carPhisyc.suspensionPhysic[2]; break;
            }

            // Both sounds loop from the start at volume 0, so Update only has to change volume and
            // pitch.
            audioSource = holder.AddComponent<AudioSource>();
            audioSource.clip = LanteTra.CachManager.GetSound("race.tire_skid");
            audioSource.spread = 40;
            audioSource.minDistance = 40;
            audioSource.maxDistance = 45;
            audioSource.loop = true;
            audioSource.rolloffMode = AudioRolloffMode.Linear;
            audioSource.volume = 0;
            audioSource.Play();

            audioSource2 = holder.AddComponent<AudioSource>();
            audioSource2.clip = LanteTra.CachManager.GetSound("race.tire_peelout");
            audioSource2.spread = 40;
            audioSource2.minDistance = 40;
            audioSource2.maxDistance = 45;
            audioSource2.loop = true;
            audioSource2.rolloffMode = AudioRolloffMode.Linear;
            audioSource2.volume = 0;
            audioSource2.Play();

            // Car-local particle collider data: its position x/y maps to local x/z, and its size
            // gives the box extents.
            particleColliderData = this.carPhisyc.car.prefab.particleCollider;

            wheelSmokeRatio = Common.CurveDeserealize("0.09999999:0:1:2;0.6:70:0:0");
        }

        public virtual void Update()
        {

            // The box centre is converted to world space. The box axes are the car's right and
            // forward vectors flattened to x/z, and both materials get the same box.
            Vector3 pos = carLocalTransform.TransformPoint(new Vector3(particleColliderData.position.x,0, particleColliderData.position.y));

            Vector3 right = carLocalTransform.right;
            Vector3 forward = carLocalTransform.forward;

            Vector4 vectors = new Vector4(right.x, right.z, forward.x, forward.z);
            Vector4 box = new Vector4(pos.x, pos.z, particleColliderData.size.x, particleColliderData.size.y);

            flowMaterial.SetVector("db_boxVectors", vectors);
            flowMaterial.SetVector("db_boxPosition", box);

            wheelMaterial.SetVector("db_boxVectors", vectors);
            wheelMaterial.SetVector("db_boxPosition", box);

            holderTransform.position = susp.lastContactPoint;
            holderTransform.rotation = carPhisyc.rotation;

            time += Time.deltaTime;
            bangTimeout += Time.deltaTime;

            float accScaler = (ratio - pastRatio) / Time.deltaTime;
            pastRatio = ratio;

            float pow = Mathf.Pow(ratio, 0.3f);

            // For currentProgress 0.4 and ratio 1, pow is 1, so skid volume is 0.6*0.25 = 0.15 and
            // peel-out volume is 0.4*0.25 = 0.1.
            audioSource.volume = (1 - currentProgress) * 0.25f * pow;
            audioSource2.volume = (currentProgress) * 0.25f * pow;

            audioSource.pitch = 0.96f + Mathf.Sin(time * 6) * 0.08f;
            audioSource2.pitch = 0.96f + Mathf.Sin(time * 8) * 0.08f;

            float vr;

            // vr is ratio minus 0.2, clamped to 0..1, so a ratio of 0.2 or lower gives no smoke at
            // all.
            vr = ratio - 0.2f;

            if (vr < 0) vr = 0;
            if (vr > 1) vr = 1;

            float curProgr = progress * vr;

            // Emission needs curProgr above 0.05 and stops for good once Detach sets stopEmmit.
            if (curProgr > 0.05f && !stopEmmit)
            {
                flowEmit += Time.deltaTime;
                wheelEmit += Time.deltaTime;

                // time never goes below zero, so Mathf.Sign gives 1 and the wheel turns ratio*720
                // degrees per second.
                wheelRotation += ratio * 720 * Time.deltaTime * (0.5f + 0.5f * Mathf.Sign(time * 3));

                // The emit interval shrinks as curProgr grows. With ratio 0.7 and progress 0.5, vr
                // is 0.5 and curProgr is 0.25, so farMax is 0.45-0.3*0.25 = 0.375.
                float farMax = Mathf.Lerp(0.45f, 0.15f, curProgr);

                if (flowEmit > farMax)
                {
                    // Subtracting farMax instead of resetting keeps the leftover time, so the emit
                    // rate holds steady across uneven frames.
                    flowEmit -= farMax;
                    ParticleSystem.EmitParams emProp = new ParticleSystem.EmitParams();


                    emProp.position = susp.lastContactPoint + new Vector3(0.2f, 0.15f, 0.15f);
                    emProp.velocity = new Vector3(0, 0, -Mathf.Lerp(.65f, 3.1f, ratio)) + Vector3.right * UnityEngine.Random.Range(0.05f, 0.8f);

                    emProp.startSize = 0.5f + curProgr * 0.7f;


                    // Picks a random grey between the two colours, then moves only 60% of the way
                    // from the last colour, so neighbouring puffs shift gently.
                    Color32 c = Color32.Lerp(smokeColor_1, smokeColor_2, UnityEngine.Random.value);
                    c = Color32.Lerp(lastColor, c, 0.6f);
                    lastColor = c;

                    emProp.startColor = lastColor;

                    flowSmoke.Emit(emProp, 1);
                }

                // The wheel smoke rate comes from the curve at curProgr.
                wheelSmokeEmission.rateOverTime = (ParticleSystem.MinMaxCurve)wheelSmokeRatio.Evaluate(curProgr);

                wheelTransform.rotation = Quaternion.Euler(wheelRotation, 0, 0);

            }
            else
            {
                // The rate is set to zero rather than stopping the system, so wheel particles
                // already alive finish their lifetime.
                wheelSmokeEmission.rateOverTime = (ParticleSystem.MinMaxCurve)0;
            }
        }
        bool stopEmmit;
        float pastRatio;
        float bangTimeout;

        public void Detach()
        {
            // Setting stopEmmit stops emission in Update. The next lines set start size, colour
            // and lifetime for the puffs emitted after detaching.
            stopEmmit = true;
            flowSmoke.startSize = 0.7f;
            flowSmoke.startColor = new Color(1, 1, 1, 0.5f);
            flowSmoke.startLifetime = 1.5f;

            audioSource.Stop();
            audioSource2.Stop();

            // A MainModule writes through to its particle system, so setting startSpeed inside the
            // lambda affects each later puff.
            var flowSmokeMain = flowSmoke.main;

            // Registered with 1.3 as its second argument. Each call follows the contact point,
            // spins the wheel particles by the suspension's angular velocity and emits one flow
            // particle per interval.
            LanteTra.Application.RegisterUpdatableObject(new UpdatableObject((float dt) =>
            {
                holderTransform.position = susp.lastContactPoint;
                holderTransform.rotation = carPhisyc.rotation;

                wheelRotation += susp.angularVelocity * 0.3f;
                wheelTransform.rotation = Quaternion.Euler(wheelRotation, 0, 0);

                flowEmit += dt;

                // With progress 1 the interval is 0.1, and with progress 0 it is 0.5.
                float farMax = Mathf.Lerp(0.5f, 0.1f, progress);

                if (flowEmit > farMax)
                {
                    flowEmit -= farMax;

                    flowSmokeMain.startSpeed = Mathf.Lerp(1f, 4.5f, ratio);

                    flowSmoke.Emit(1);
                }

            }, 1.3f)
            {
                // On completion the holder is destroyed, so the effect removes itself after
                // detaching.
                onComplited = () =>
                {
                    Remove();
                }
            });
        }

        public void Remove()
        {
            // Both particle objects are parented to the holder and both audio sources are its
            // components, so destroying the holder removes all of them.
            GameObject.Destroy(holder);
        }
    }
}
