/*
 * Shows the player's cars in a garage, each stepped by a shared physics world but pinned each
 * frame to the origin with zero yaw. The constructor registers the instance in the static current,
 * creates a physic for every car in Car.playerCars, and subscribes to car selection and car
 * addition events so newly selected or added cars get the same setup. Activation loads the garage
 * scene, shows the selected car and sets the global light; Deactivation removes the scene and
 * hides the car and the reflection probe. A preloader is created only when the garage bundle is
 * not loaded yet, and it is removed in SceneReady.
 */
using System;
using System.Collections.Generic;
using DB.Cars;
using DB.Events;
using DB.GUI;
using DB.Physic.Car;
using LanteTra;
using UnityEngine;
using DB.Physic;
using DB.GUI.Cameras;

namespace DB.Environments
{
    public abstract class Garage : LanteTra.Environment
    {
        protected DB.Garage garage;
        protected DB.GUI.Cameras.Garage garageCamera;
        private CubemapRenderer cubemapRenderer;
        World world;
        List<Car> cars;
        private GarageEffectCamera effectCamera;
        /// <summary>
        /// Assigned in the constructor, so it holds the most recently constructed garage
        /// environment.
        /// </summary>
        public static Garage current;

        public Garage()
        {
            current = this;
            
            effectCamera = new GarageEffectCamera();
            this.camera3d = effectCamera;
            garage = new DB.Garage(this);
            cameraController = garageCamera = new DB.GUI.Cameras.Garage(this);

            world = new World();
            cars = Car.playerCars;
            cubemapRenderer = new CubemapRenderer(CubemapUpdateType.manual);
            cubemapRenderer.SetlayerMask(2048);
            cubemapRenderer.Enable();

            // Without a selected car, the probe is placed at a fixed point instead of being
            // attached to a car.
            if (Car.selected == null)
            {
                cubemapRenderer.SetAnchorPosition(new Vector3(0, 0, 0.6f));
            }

            for (int i = 0; i < cars.Count; i++)
            {
                var car = cars[i];
                var pys = new CarPhysic(car, world);
                pys.control.steerAngle = -0.6f;

                car.SetReflection(cubemapRenderer.cubemap);
                car.physic.Prewarm(150);
            }

            if(Car.selected != null)
            {
                cubemapRenderer.AttachToCar(Car.selected);

                Car.selected.InitModel();
            }

            // Both handlers stay subscribed after construction, so later selections and added cars
            // reach this instance.
            garage.sceneLoaded += SceneReady;

            Car.onCarSelected += OnCarChanged;
            DB.Events.Manager.onCarAdded += AddCarToOwn;
        }

        /// <summary>
        /// Repeats the per-car setup from the constructor for a car acquired while the garage
        /// exists.
        /// </summary>
        private void AddCarToOwn(Cars_AddToOwn evnt)
        {
            var car = evnt.car;

            var pys = new CarPhysic(car, world);
            pys.control.steerAngle = -0.6f;

            car.physic.Prewarm(150);
            car.SetReflection(cubemapRenderer.cubemap);
        }

        private Preloader preloader;
        public override void SceneReady()
        {
            //базовый cubemap
            LanteTra.Application.ExecuteBeforeUpdate(cubemapRenderer.Render);

            if (preloader != null)
            {
                preloader.Remove();
                preloader = null;
            }

            base.SceneReady();
        }

        /// <summary>
        /// Moves the probe to the new car and defers a re-render, since the probe only renders when
        /// Render is called.
        /// </summary>
        public void OnCarChanged(DB.Cars.Car car)
        {
            cubemapRenderer.AttachToCar(car);
            if (car.physic != null)
            {
                car.physic.Prewarm(150);
            }

            LanteTra.Application.ExecuteBeforeUpdate(cubemapRenderer.Render);
        }

        public override void Activation()
        {
            base.Activation();

            // The preloader is only needed when the garage bundle still has to be fetched;
            // SceneReady removes it.
            if (!BundleManager.BundleExists("playerGarage"))
            {
                preloader = new Preloader(PreloaderType.game);

                preloader.SetStatusText(LanteTra.Localization.GetString("preloader.loading"));
            }

            garage.LoadScene();

            if (Car.selected != null)
            {
                if (!Car.selected.modelInited)
                {
                    Car.selected.InitModel();
                }

                Car.selected.Show();
            }

            cubemapRenderer.Enable();
            if (Car.selected != null)
            {
                Car.selected.SetReflection(cubemapRenderer.cubemap, true);
            }

            // Fixed light for the garage, replacing any direction and colour left by another
            // environment.
            Shader.SetGlobalVector("db_lightDirection", new Vector4(0, -0.7f, 1, 0).normalized);
            Shader.SetGlobalVector("db_lightColor", Color.white);
        }

        public override void Deactivation()
        {
            base.Deactivation();

            RemoveScene(true);
            garage.Hide();

            if (Car.selected != null)
            {
                Car.selected.Hide();
            }

            cubemapRenderer.Disable();
        }

        /// <summary>
        /// Pins every car to x = 0 and z = 0 with no horizontal velocity, yaw or yaw rate, so
        /// physics can still move it vertically and tilt it, but it stays centred and facing one
        /// way.
        /// </summary>
        public override void Update()
        {
            base.Update();

            world.Update(Time.deltaTime);

            for (int i = 0; i < cars.Count; ++i)
            {
                var car = cars[i];
                
                car.physic.position.x = 0;
                car.physic.position.z = 0;

                var v = car.physic.velocity;
                v.x = 0;
                v.z = 0;
                car.physic.velocity = v;

                var euler = car.physic.rotation.eulerAngles;
                euler.y = 0;
                var Q = Quaternion.Euler(euler);
                car.physic.angularVelocity.y = 0;

                car.physic.rotation = Q;
                car.physic.rotationInv = Quaternion.Inverse(Q);
            }
        }

        public override void Remove()
        {
            base.Remove();
        }


    }
}
