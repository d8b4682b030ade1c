/*
 * Drives a car along z in the profile-selection scene. Update advances a ride-in, idle or ride-out
 * routine into a private State, and Sample writes that state onto the car physics: it pins the z
 * position and spins each suspension's wheel to match the scene velocity. RideIn and RideOut
 * restart their routine from zero, and finishing a ride-out removes the car. Update does nothing
 * unless _isPlaying is set.
 */
using UnityEngine;
using DB.Environments;
using DB.GUI;
using DB.Physic.Car;

namespace DB.ProfileSelect
{
    public class CarAnimator : Cars.Animator.Animator
    {
        private State physState;

        private Environments.ProfileSelect selectEnv;

        private Routine routine;
        private float routineProgress;

        public CarAnimator(Environments.ProfileSelect selectEnv)
        {
            this.selectEnv = selectEnv;
            routine = Routine.rideIn;
        }

        public void RideIn()
        {
            routine = Routine.rideIn;
            routineProgress = 0;
        }

        public void RideOut()
        {
            routine = Routine.rideOut;
            routineProgress = 0;
        }

        public override void Sample(float dT = 1)
        {
            // dT is a divisor in the suspension loop, so it is floored at 0.01; zero or negative
            // values would give infinite or reversed wheel spin.
            if (dT <= 0.01f)
                dT = 0.01f;

            var p = carPhisic;

            Vector3 pos = p.position;
            pos.z = physState.zOffset;
            p.position = pos;

            var suspensions = p.suspensionPhysic;

            if(suspensions != null)
                for(int idx = 0; idx < suspensions.Length; idx++)
                {
                    Suspension s = suspensions[idx];
                    // Example: velocity 10, wheel radius 0.5 and dT 1 give 10 / 0.5 = 20.
                    s.angularVelocity = physState.velocity / (s.currentWhlRadius * dT);
                }
        }

        public override void Update(float dT)
        {
            if (!_isPlaying)
                return;

            physState.velocity = selectEnv.velocity;

            switch (routine)
            {
                case Routine.rideIn:

                    // Halving dT makes each ride last 2 units of summed dT, so two seconds when dT
                    // is in seconds.
                    routineProgress += dT / 2f;

                    if(routineProgress > 1)
                    {
                        routineProgress = 1;
                        routine = Routine.idle;
                    }

                    // z goes from -20 at progress 0 to 0 at progress 1; at 0.5 it is -10.
                    physState.zOffset = -20f * (1 - routineProgress);

                    break;
                case Routine.idle:

                    physState.zOffset = 0;

                    break;
                case Routine.rideOut:

                    routineProgress += dT / 2f;

                    if(routineProgress  > 1)
                    {
                        routineProgress = 1;
                        routine = Routine.idle;
                        // The car is removed and the method returns before base.Update, so the
                        // final frame keeps the previous zOffset, which is at most 20.
                        Complite();
                        return;
                    }
                    physState.zOffset = 20f * routineProgress;

                    break;
            }

            base.Update(dT);
        }

        private void Complite()
        {
            car.Remove();
        }

        private enum Routine
        {
            rideIn,
            rideOut,
            idle
        }


        private struct State
        {
            public float zOffset;
            public float velocity;
            public float wheelOverratios;
        }
    }
}
