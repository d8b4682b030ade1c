/*
 * Base class for animations that drive a car's physics. SetCar binds a car, locks its wheel
 * rotation, scales its animation torques and adds a PhysicModif to the car's modifier list. Play
 * and Pause toggle both this animator and that modifier. While playing, Update calls the
 * overridable Sample each tick, and SetPlaybackTime seeks by setting progress and sampling once.
 * RemoveFromCar undoes SetCar, so SetCar must run before it and before Pause.
 */
using UnityEngine;

namespace DB.Cars.Animator
{
    public abstract class Animator
    {
       
        public Vector3 animationOffset;
        protected Vector2 animationTorques;
        public Transform relativeAnchor;
        protected Animator.PhysicModif phisicModif;

        protected Car car;
        protected DB.Physic.Car.CarPhysic carPhisic;
        protected float progress;
        protected bool _isPlaying = false;

        public Animator()
        {

        }

        /// <summary>
        /// The car's animtionTorques is divided by 90 and its y is negated, so (90, 45) becomes (1,
        /// -0.5). Wheels stay locked until RemoveFromCar unlocks them.
        /// </summary>
        public virtual void SetCar(Car car)
        {
            this.car = car;
            carPhisic = this.car.physic;
            carPhisic.LockWheelsRotation(true);
            animationTorques = car.animtionTorques/90;
            animationTorques.y = -animationTorques.y;

            phisicModif = new PhysicModif();
            
            this.car.physic.AddModificator(phisicModif); ;
        }

        /// <summary>
        /// Zeroes the body's linear and angular velocity and each suspension's angular velocity
        /// before unlocking the wheels, so the car does not carry animation motion into normal
        /// physics. It then expires the modifier.
        /// </summary>
        public virtual void RemoveFromCar()
        {
            var _car = carPhisic;
            var suspensions = _car.suspensionPhysic;
            _car.angularVelocity =  Vector3.zero;
            _car.velocity = Vector3.zero;
            _car.LockWheelsRotation(false);
            for (int i = 0; i < suspensions.Length; i++)
            {
                suspensions[i].angularVelocity = 0;
            }

            phisicModif.SetExpired();

        }

        public void Play()
        {
            _isPlaying = true;
            if (phisicModif!=null)
                phisicModif.Play();
        }

        /// <summary>
        /// Also zeroes all motion, so the car stays still while paused instead of coasting on the
        /// last applied torque.
        /// </summary>
        public void Pause()
        {
            _isPlaying = false;
            if (phisicModif!=null)
                phisicModif.Pause();

            var _car = car.physic;
            _car.velocity = Vector3.zero;
            _car.angularVelocity = Vector3.zero;
            var suspensions = _car.suspensionPhysic;
            for (int i = 0; i < suspensions.Length; i++)
            {
                suspensions[i].angularVelocity = 0;
            }
        }

        public virtual void Update(float dT)
        {
            if (!_isPlaying)
                return;

            Sample(dT);
        }

        /// <summary>
        /// Sample is called with its default dT of 1, because a seek has no frame time.
        /// </summary>
        public virtual void SetPlaybackTime(float time)
        {
            progress = time;
            this.Sample();
        }

        public virtual void Sample(float dT=1)
        {
            
        }

        /// <summary>
        /// Physics modifier that pushes loaclTorque into the target car as a local torque on each
        /// update while playing. It starts playing, so torque applies as soon as it is added.
        /// </summary>
        public class PhysicModif : DB.Physic.Car.Modificators.Modificator
        {
            public Vector3 loaclTorque;
            private bool playing;
            

            public PhysicModif()
            {
                playing = true;
            }

            public void SetExpired()
            {
                Expire();
            }

            public void Pause()
            {
                playing = false;
            }

            public void Play()
            {
                playing = true;
            }

            /// <summary>
            /// The base update runs first, then the torque is applied only when not paused.
            /// </summary>
            public override void Update(float dTime)
            {
                base.Update(dTime);
                if (playing)
                    targetCar.ApplayTorqueLocal(loaclTorque);
            }

            public override void ApplayToCar(DB.Physic.Car.CarPhysic targetCar, DB.Race.Race race)
            {
                base.ApplayToCar(targetCar, race);
            }
        }

    }
}
