/*
 * Runs the car dealer showroom environment. The constructor sets up cameras, GUI, a physics world
 * and a manually updated reflection cubemap, and registers the dealer catalog per car class. It
 * then loads the GUI texture bundle before asking ShowRoom to load the scene, and SceneReady opens
 * the class switcher. Picking a car replaces the single displayed car, attaches the cubemap,
 * places the car in the physics world and notifies onCarChanged listeners, and Update keeps it
 * pinned in place. BuyCar hands the displayed car to Car.AddToOwning and leaves the environment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DB.Environments
{
    public class Autosalon : LanteTra.Environment
    {
        public GUI.Controllers.Autosalon showRoomGUI;

        private ShowRoom showRoom;
        private Physic.World world;
        private Cars.Car activeCar;
        /// <summary>
        /// Set in the constructor and cleared in Remove. Building a second Autosalon before Remove
        /// would overwrite it.
        /// </summary>
        public static Autosalon current;
        private CubemapRenderer cubemapRenderer;
        private LanteTra.UI.Atlas atlas;
        /// <summary>
        /// Indexed by the integer value of CarClass, and slot 0 collects every registered car. Only
        /// slots 0 to 3 are allocated.
        /// </summary>
        private List<Cars.DealerInstanceData>[] instanceList;
        /// <summary>
        /// True while a car list is shown. It decides whether Escape goes back to the class
        /// switcher or leaves the showroom.
        /// </summary>
        private bool classSelected;

        public event System.Action<Cars.Car> onCarChanged;

        public Autosalon()
        {
            current = this;

            atlas = LanteTra.UI.Atlas.LockTemporary("texture/gui/atlas/autosalon/", "autosalon");

            camera3d = new GUI.Cameras.GarageEffectCamera();
            showRoom = new ShowRoom(this);
            world = new Physic.World();

            gui = showRoomGUI = new GUI.Controllers.Autosalon(this);

            // Escape steps back one level: from a car list to the class switcher, otherwise out of
            // the showroom.
            PushEscapeAction(() =>
            {
                GUI.Helpers.PlayClickSound(SoundActionID.escapeButton);
                if (classSelected)
                    ShowClassSwitcher();
                else
                    LanteTra.Environment.PopEnvironment();
                
                return false;
            });

            // With manual updates, SetCar calls Render itself after each car is attached.
            cubemapRenderer = new CubemapRenderer(CubemapUpdateType.manual);
            cubemapRenderer.SetlayerMask(511);
            cubemapRenderer.Enable();

            GUI.Cameras.Garage camera = new GUI.Cameras.Garage(this);
            cameraController = camera;

            camera.AppendGUIController(gui.rootNode);

            instanceList = new List<Cars.DealerInstanceData>[10];
            instanceList[1] = new List<Cars.DealerInstanceData>(10);
            instanceList[2] = new List<Cars.DealerInstanceData>(10);
            instanceList[3] = new List<Cars.DealerInstanceData>(10);
            instanceList[0] = new List<Cars.DealerInstanceData>(40); //index 0 - содержит все машины

            // Arguments are class, rating, silver price, gold price and the resource name under
            // carsInstance/dealer/.
            RegisterPrefab(Cars.CarClass.A, 108, 25000, 250, @"a.bmw");
            RegisterPrefab(Cars.CarClass.A, 126, 25000, 250, @"a.cobalt");
            RegisterPrefab(Cars.CarClass.A, 106, 25000, 250, @"a.nissan240");
            RegisterPrefab(Cars.CarClass.A, 142, 25000, 250, @"a.toyota");

            RegisterPrefab(Cars.CarClass.B, 181, 60000, 275, @"b.alteza");
            RegisterPrefab(Cars.CarClass.B, 189, 65000, 300, @"b.genesis");
            RegisterPrefab(Cars.CarClass.B, 204, 75000, 375, @"b.silvia");
            RegisterPrefab(Cars.CarClass.B, 209, 80000, 400, @"b.integra");
            RegisterPrefab(Cars.CarClass.B, 218, 90000, 450, @"b.rx7");

            RegisterPrefab(Cars.CarClass.C, 467, 200000, 700, @"c.bmw_e92");
            RegisterPrefab(Cars.CarClass.C, 480, 200000, 700, @"c.toyota_supra");
            RegisterPrefab(Cars.CarClass.C, 463, 200000, 700, @"c.nissan_skyline");
            RegisterPrefab(Cars.CarClass.C, 466, 200000, 700, @"c.nissan_350z");

            LanteTra.BundleManager.LoadBundle("textures/gui/bmp_autosalon", "bmp_autosalon", (LanteTra.BundleDescription b) =>
            {
                showRoom.LoadScene();
            });
        }

        /// <summary>
        /// Each car is added twice, to its class list and to the combined list at slot 0, so both
        /// lists hold the same DealerInstanceData object. The definition is parsed from resources
        /// at registration time.
        /// </summary>
        private void RegisterPrefab(Cars.CarClass carClass, int rating, int silverPrice, int goldPrice, string instance)
        {
            string path = "carsInstance/dealer/" + instance;
            Cars.CarDefenition definition = Cars.CarDefenition.ParceInstanceDefinitionFromResource(path);
            Cars.DealerInstanceData instanceData = new Cars.DealerInstanceData();
            instanceData.definition = definition;
            instanceData.gold = goldPrice;
            instanceData.silver = silverPrice;
            instanceData.model = definition.model;
            instanceData.carClass = carClass;
            instanceData.rating = rating;
            instanceList[(int)carClass].Add(instanceData);
            instanceList[0].Add(instanceData);
        }

        /// <summary>
        /// Drops the loading preloader once, then opens the class switcher before the base marks
        /// the scene ready.
        /// </summary>
        public override void SceneReady()
        {
            if (showRoomGUI.preloader != null)
            {
                showRoomGUI.preloader.Remove();
                showRoomGUI.preloader = null;
            }
            ShowClassSwitcher();
            base.SceneReady();
        }

        /// <summary>
        /// Removes the displayed car and detaches the cubemap before going back to class selection,
        /// so no car is left on the stand.
        /// </summary>
        public void ShowClassSwitcher()
        {
            if (activeCar != null)
            {
                cubemapRenderer.Detach();
                activeCar.Remove();
                activeCar = null;
            }
            classSelected = false;
            showRoomGUI.ShowClassSwitcher();
        }

        public void ShowCarList(Cars.CarClass filter)
        {
            classSelected = true;
            showRoomGUI.ShowCarList(filter);
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, so changes to it alter the catalog.
        /// </summary>
        public List<Cars.DealerInstanceData> GetCarList(Cars.CarClass carClass)
        {
            return instanceList[(int)carClass];
        }

        /// <summary>
        /// Replaces the displayed car with a new dealer car. The cubemap is attached and rendered,
        /// the physics body is placed at a fixed pose and prewarmed, and listeners are told before
        /// the model is initialised.
        /// </summary>
        public Cars.Car SetCar(Cars.DealerInstanceData definition)
        {
            if (activeCar != null)
            {
                activeCar.Remove();
                activeCar = null;
            }

            Cars.Car car = new Cars.Car(definition.definition, this);
            activeCar = car;

            cubemapRenderer.AttachToCar(car);
            activeCar.SetReflection(cubemapRenderer.cubemap);
            cubemapRenderer.Render();

            Physic.Car.CarPhysic physic = new Physic.Car.CarPhysic(car, world);
            physic.position = new Vector3(-0.016f, 0.6f, 0.349f);
            physic.rotation = Quaternion.Euler(0, 251, 0);
            physic.Prewarm(150);

            if (onCarChanged != null)
                onCarChanged(car);

            // InitModel is deferred until before the next update. The closure reads activeCar at
            // that point, so if SetCar runs again first, the newer car is the one initialised.
            LanteTra.Application.ExecuteBeforeUpdate(() =>
            {
                activeCar.InitModel(false, false);
            }
            );
            return activeCar;
        } 

        /// <summary>
        /// Shows a showroom car by model number and does nothing if that model is already
        /// displayed. Unlike the other overload, it loads from
        /// carsInstance/showRoom/sr_&lt;model&gt;, initialises the model at once, and does not
        /// prewarm physics.
        /// </summary>
        public void SetCar(int model)
        {
            if (activeCar != null)
            {
                if (activeCar.prefab.model == model)
                    return;
                activeCar.Remove();
                activeCar = null;
            }

            Cars.CarDefenition definition = Cars.CarDefenition.Parce(Resources.Load<TextAsset>("carsInstance/showRoom/sr_" + model).text);
            Cars.Car car = new Cars.Car(definition, this);
            activeCar = car;
            activeCar.InitModel(false, false);

            cubemapRenderer.AttachToCar(car);
            activeCar.SetReflection(cubemapRenderer.cubemap);
            cubemapRenderer.Render();

            Physic.Car.CarPhysic physic = new Physic.Car.CarPhysic(car, world);
            physic.position = new Vector3(-0.016f, 0.6f, 0.349f);
            physic.rotation = Quaternion.Euler(0, 251, 0);

            if (onCarChanged != null)
                onCarChanged(car);
        }

        /// <summary>
        /// Does nothing without a displayed car. Otherwise it names the car, hands it to
        /// Car.AddToOwning and pops the showroom.
        /// </summary>
        public void BuyCar(string name)
        {
            Debug.Log("запрос покупки!!!");
            if (activeCar == null) return;
            activeCar.name = name;
            Cars.Car.AddToOwning(activeCar);
            LanteTra.Environment.PopEnvironment();
        }

        public override void Update()
        {
            // After each physics step the car is held at x and z of 0, with zero yaw and no yaw
            // spin, so only height, pitch and roll come from the simulation. rotationInv is
            // refreshed to match the overwritten rotation.
            base.Update();
            world.Update(Time.deltaTime);
            Cars.Car car = activeCar;
            if (car != null)
            {
                car.physic.position.x = 0;
                car.physic.position.z = 0;

                Vector3 eulerRotation = car.physic.rotation.eulerAngles;
                eulerRotation.y = 0;
                Quaternion newRot = Quaternion.Euler(eulerRotation);
                car.physic.angularVelocity.y = 0;
                car.physic.rotation = newRot;
                car.physic.rotationInv = Quaternion.Inverse(newRot);
            }
        }

        public override void Remove()
        {
            // Releases the showroom, car, cubemap, atlas and GUI bundle, then clears current so
            // the removed instance is no longer reachable through it.
            base.Remove();
            showRoom.Remove();
            if (activeCar != null) activeCar.Remove();
            if (cubemapRenderer != null) cubemapRenderer.Remove();
            LanteTra.UI.Atlas.UnlockTemporary("autosalon");
            LanteTra.BundleManager.UnloadBundle("bmp_autosalon");
            activeCar = null;
            current = null;
        }
    }
}
