/*
 * Tracks how long an effect applied to a car lasts. ApplayToCar records the car and race, and each
 * Update counts down the lifetime set by SetTemporary. When it runs out, Expire sets the expired
 * flag. A modificator that never calls SetTemporary never expires on its own.
 */
using UnityEngine;

namespace DB.Physic.Car.Modificators
{
	public abstract class Modificator
	{
		protected CarPhysic targetCar;
        protected DB.Race.Race race;

		protected bool _expired = false;
        bool temporary = false;
        float lifeTime;

        public Modificator()
		{

		}

        public bool expired{
            get{
                return _expired;
            }
        }

        protected void SetTemporary(float lifeTime) {
            this.lifeTime = lifeTime;
            temporary = true;
        }

        public virtual void ApplayToCar(CarPhysic targetCar, DB.Race.Race race)
		{
			this.targetCar = targetCar;
            this.race = race;
		}

		/// <summary>
		/// Only temporary modificators count down. Once lifeTime reaches zero or below, Expire runs
		/// on that frame, and it runs again on every later Update while the time stays
		/// non-positive.
		/// </summary>
		public virtual void Update(float dTime)
		{
            if(temporary) {
                lifeTime -= dTime;
                if(lifeTime <= 0) {
                    Expire();
                    return;
                }
            }
        }

		protected virtual void Expire()
		{
			_expired = true;
		}
	}
}
