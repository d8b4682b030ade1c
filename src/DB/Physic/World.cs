/*
 * Advances all registered cars in fixed substeps and then notifies listeners once. Every substep
 * applies gravity to each car, then calls its Update and its integration, in that order. After all
 * substeps, beforeSinc fires, then each car's onUpdate, then the world's onUpdate with the total
 * elapsed time. The int overload runs a count of 0.003 s steps; the float overload splits a frame
 * time into 7 equal substeps.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using LanteTra;

namespace DB.Physic
{
	public class World
	{
		public static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
		public const float g = 9.81f;
		
		public const float stepTime = 0.003f;

		List<DB.Physic.Car.CarPhysic> cars;
		
		public World ()
		{
			cars = new List<DB.Physic.Car.CarPhysic>(10);
		}
		
		public float timeStep;
		public float deltaTime;

		public event System.Action beforeSinc;
		
		public void AddCar(DB.Physic.Car.CarPhysic car)
		{
			cars.Add(car);
		}
		
		public void RemoveCar(DB.Physic.Car.CarPhysic car)
		{
			cars.Remove(car);
		}
		
		public float updateCycleOffset{get; private set;}

		public event Action<float> onUpdate;

		public void Update(int stepCount)
		{
			// Five steps give a deltaTime of 0.015; a count of 0 runs no physics but still fires
			// every event.
			deltaTime = stepCount * stepTime;
			timeStep = stepTime;
			for(int i=0; i<stepCount; i++)
			{
				// Time of the current substep within the batch: 0, 0.003, 0.006 and so on.
				updateCycleOffset = i*stepTime;
				for (int k=0; k<cars.Count; k++){
					DB.Physic.Car.CarPhysic car = cars[k];
					
					car.ApplayAcceleration(gravity);

					car.Update();
					
					car.IntegratePhysic();
				}
			}
			
			if (beforeSinc != null)
				beforeSinc();
			
			for (int k=0; k<cars.Count; k++){
				DB.Physic.Car.CarPhysic car = cars[k];
				
				if (car.onUpdate != null)
					car.onUpdate();
			}

			if (onUpdate != null)
				onUpdate(deltaTime);
		}
		
		public void Update(float deltaTime)
		{
            this.deltaTime = deltaTime;
            // A frame of 0.021 s gives 0.003 s substeps; updateCycleOffset is not changed by this
            // overload.
            timeStep = deltaTime / 7f;
            for (int i = 0; i < 7; i++)
            {
                for (int k = 0; k < cars.Count; k++)
                {
                    DB.Physic.Car.CarPhysic car = cars[k];

                    car.ApplayAcceleration(gravity);

                    car.Update();

                    car.IntegratePhysic();
                }
            }

            if (beforeSinc != null)
                beforeSinc();

            for (int k = 0; k < cars.Count; k++)
            {
                DB.Physic.Car.CarPhysic car = cars[k];

                if (car.onUpdate != null)
                    car.onUpdate();
            }

            if (onUpdate != null)
                onUpdate(this.deltaTime);
        }
	}
}
