/*
 * Runs a first-car choice scene with four display cars, each pinned at a fixed pose with its own
 * camera anchor, light direction and light colour, all held in arrays that share the car's index.
 * Activation loads the scene bundle, and SceneLoaded sets up the scene, the car models, the floor
 * material and the floor mirror. Once every model reports a full load, the GUI is prepared.
 * FocusToCar records start and target values, and Update blends camera, reflection anchor and
 * global light between them over half a second. SelectCar leaves the scene, logs the choice and
 * adds the car at lastIndex to the owned cars, optionally loading the garage behind a preload
 * screen.
 */
using System;
using DB.Cars;
using DB.GUI;
using DB.GUI.Cameras;
using DB.GUI.Controllers;
using DB.GUI.Tutorial;
using DB.Progress.MetaData;
using LanteTra;
using UnityEngine;
using DB.Physic.Car;
using LanteTra.Tools.Unity;
using DB.Physic;

namespace DB.Environments
{
    /// <summary>
    /// Entries in cars, cameraPositions, cameraRotaions, lightsDirections, lightsColors and the
    /// names array in SelectCar all correspond by index, so reordering one means reordering all of
    /// them.
    /// </summary>
    public class FirstCarSelect : LanteTra.Environment
    {
        private FlatMirror flatMirror;
        protected World world;
        private FirstCarSelectGUI guiController;
        private Car[] cars;
        private CubemapRenderer cubemapRenderer;
        private FloatHandledCamera viewCamera;
        Vector3[] cameraPositions;
        Quaternion[] cameraRotaions;
        Vector3[] lightsDirections;
        Color[] lightsColors;
        const int carsCount = 4;
        /// <summary>
        /// Read only in SelectCar, where it decides whether the garage is loaded after a car is
        /// chosen.
        /// </summary>
        bool needloadGarage;

        InfoWindow infoWindow;
        Action_DragRight tapIcon;
        /// <summary>
        /// Set by BlockStandartAction; when true, ResourcesLoaded still raises onResourceLoaded but
        /// does not open the dialog.
        /// </summary>
        private bool standertActionBlocked;

        public FirstCarSelect(bool needLoadGarage)
        {
            needloadGarage = needLoadGarage;
            this.gui = guiController = new FirstCarSelectGUI(this);
            this.camera3d = new GarageEffectCamera();
            world = new DB.Physic.World();

            // Fixed at four entries, matching the four entries in each camera and light array
            // below.
            cars = new Car[4];
            cars[0] = new Car(CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/region/a/script/choose_variant.v1"), this);
            cars[1] = new Car(CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/region/a/script/choose_variant.v2"), this);
            cars[2] = new Car(CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/region/a/script/choose_variant.v3"), this);
            cars[3] = new Car(CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/region/a/script/choose_variant.v4"), this);

            // With manual updates, the cubemap is only re-rendered where Render is called: once
            // before an update after the scene loads, on every frame of a transition, and once
            // when a transition ends.
            cubemapRenderer = new CubemapRenderer(CubemapUpdateType.manual);
            cubemapRenderer.SetlayerMask(2048);
            cubemapRenderer.Enable();
            // Index 0 is the initial focus (lastIndex starts at 0), so the reflection probe starts
            // on that car.
            cubemapRenderer.AttachToCar(cars[0]);

            for (int i = 0; i < cars.Length; i++)
            {
                var car = cars[i];
                
                // Each car is stepped by world.Update in Update; locking position and angular
                // velocity keeps the display cars at the poses set below.
                var pys = new CarPhysic(car, world);
                pys.control.steerAngle = -0.6f;
                pys.LockAngularVelocity(true);
                pys.LockPosition(true);

                car.SetReflection(cubemapRenderer.cubemap);
            }

            cars[0].physic.position = new Vector3(-7.84f, 0.81f, 8.6f);
            cars[0].physic.rotation = Quaternion.Euler(0.16f, 291.16f, -1.6f);
            // rotationInv is stored next to rotation, so each pose assignment sets both; changing
            // a rotation without recomputing its inverse leaves the two out of sync.
            cars[0].physic.rotationInv = Quaternion.Inverse(cars[0].physic.rotation);

            cars[1].physic.position = new Vector3(-8.24f, 0.5f, 3.84f);
            cars[1].physic.rotation = Quaternion.Euler(0.42f, 245f, 0);
            cars[1].physic.rotationInv = Quaternion.Inverse(cars[1].physic.rotation);

            cars[2].physic.position = new Vector3(-7.96f, 0.5f, -1.43f);
            cars[2].physic.rotation = Quaternion.Euler(0.42f, 293f, 0);
            cars[2].physic.rotationInv = Quaternion.Inverse(cars[2].physic.rotation);

            cars[3].physic.position = new Vector3(-13f, 0.5f, -4.44f);
            cars[3].physic.rotation = Quaternion.Euler(0f, 0f, 0);
            cars[3].physic.rotationInv = Quaternion.Inverse(cars[3].physic.rotation);

            viewCamera = new FloatHandledCamera();
            cameraController = viewCamera;
            cameraPositions = new Vector3[]
            {
                new Vector3(-11.2f, 0.7f, 8.1f),
                new Vector3(-10.46f, 0.79f, 1.3f),
                new Vector3(-10.76f, 1.11f, 1.04f),
                new Vector3(-11.02f, 0.75f, -1.34f)
            };
            cameraRotaions = new Quaternion[]
            {
                Quaternion.Euler(3.1f, 69.2f, 2.5f),
                Quaternion.Euler(13.19f, 29.78f, 359.59f),
                Quaternion.Euler(17.5f, 134.78f, 357.1f),
                Quaternion.Euler(7.52f, 216.4f, 2.84f)
            };
            // Normalized here so the values passed to the shader, both directly and after Lerp at
            // the ends of a transition, are unit vectors.
            lightsDirections = new Vector3[]{
                new Vector3(-0.6f, -1, 0.4f).normalized,
                new Vector3(-.6f, -1, -.1f).normalized,
                new Vector3(-.3f, -1, 1).normalized,
                new Vector3(.3f, -.3f, 1).normalized
            };

            lightsColors = new Color[]{
                new Color(0.7f, 1f, 0.7f, 0.3f),
                new Color(0.8f, 1f, 0.8f, 0.3f),
                new Color(0.5f, 0.6f, 1f, 0.3f),
                new Color(1f, 0.4f, 0.4f, 0.3f)
            };

            // Initial global light matches focus index 0, the same index used for the camera
            // anchor below.
            Shader.SetGlobalVector("db_lightDirection", lightsDirections[0]);
            Shader.SetGlobalVector("db_lightColor", lightsColors[0]);

            viewCamera.SetAnchor(cameraPositions[0], cameraRotaions[0]);

            // Prewarm runs after the poses and locks are set, so it starts from the display
            // positions.
            for (int i = 0; i < cars.Length; i++)
            {
                var car = cars[i];
                car.physic.Prewarm(150);
            }
        }

        /// <summary>
        /// Creates the hint window and drag icon together; FocusToCar removes both on its first
        /// call after this, checking only infoWindow.
        /// </summary>
        public void ShowHelp()
        {
            infoWindow = new DB.GUI.Tutorial.InfoWindow();
            infoWindow.Style("top:0.3sh;right:0.1sh;");
            infoWindow.SetText(LanteTra.Localization.GetString("training.firstCar.drag"), 0.7f);
            infoWindow.SetArrow(ArrowSide.right, ArrowPosition.middle).StartArrawAnimation();

            tapIcon = new Action_DragRight().Style("top:0.5sh;right:0.2sh;") as Action_DragRight;
        }

        public override void Activation()
        {
            base.Activation();

            // SceneLoaded runs when the bundle is available; the GUI is not prepared before that.
            BundleManager.LoadBundle("location/loc_car_choose", "car_chooce", this.SceneLoaded);
        }

        public void BlockStandartAction()
        {
            standertActionBlocked = true;
        }

        /// <summary>
        /// Calls SetScene before anything that reads sceneGO, such as the floor lookup below.
        /// </summary>
        private void SceneLoaded(BundleDescription bundle)
        {
            this.SetScene(bundle);

            // The lambdas below all capture this one counter. After the third model reports, it is
            // 3 and nothing happens; the fourth makes it 4, equal to cars.Length, and Prepare is
            // called.
            int loadedCar = 0;
            foreach (var caar in cars)
            {
                caar.onModelFullLoad += (c) =>
                    {
                        loadedCar++;
                        if (loadedCar == cars.Length)
                        {
                            guiController.Prepare();
                        }
                    };
                caar.InitModel(true, false, Car.LoadingType.oneMoment);
            }

            // Defers the first cubemap render to before the next update instead of rendering
            // mid-load.
            LanteTra.Application.ExecuteBeforeUpdate(this.cubemapRenderer.Render);

            var floorMat = new Material(Shader.Find("dbm/map/illegal/asphalt"));
            var deffuse = bundle.GetObject<Texture2D>("resource:city_road");
            floorMat.SetTexture("_deffuseText", deffuse);
            floorMat.SetTexture("_detailText", Resources.Load<Texture2D>("_test"));
            // Requires the loaded scene to have a child named "asphalt" with a Renderer; the
            // material is assigned as sharedMaterial on that renderer.
            var floorPlane = this.sceneGO.transform.Find("asphalt");
            floorPlane.GetComponent<Renderer>().sharedMaterial = floorMat;

            flatMirror = new FlatMirror(2, 1, 2);
            flatMirror.SetLayerMask(18432);
            flatMirror.SetMirrorPlane(new Plane(Vector3.up, 0));

            // The floor shader samples the mirror's first mip level, and the mirror is then set to
            // follow camera3d.
            floorMat.SetTexture("_FlatMirrorReflect", flatMirror.mipLevels[0]);
            flatMirror.SetViewCamera(this.camera3d);
        }

        public event Action onResourceLoaded;
        /// <summary>
        /// Raises onResourceLoaded first, then opens the dialog unless BlockStandartAction was
        /// called before this.
        /// </summary>
        public void ResourcesLoaded()
        {
            if (onResourceLoaded != null)
            {
                onResourceLoaded();
            }
            
            if(!standertActionBlocked)
                this.StartDialog();
        }

        public void StartDialog()
        {
            guiController.ShowDialog();
        }

        /// <summary>
        /// lastIndex is both the current focus and the car chosen by SelectCar; maxIndex is the
        /// highest index focused so far.
        /// </summary>
        private int lastIndex = 0, maxIndex = 0;
        /// <summary>
        /// Start values come from the stored anchors of lastIndex, not from where an in-progress
        /// transition currently is, and lastIndex is overwritten afterwards. Calling with index 2
        /// from index 0 sets maxIndex to 2; then calling with index 1 leaves it at 2.
        /// </summary>
        public void FocusToCar(int index)
        {
            if (infoWindow != null)
            {
                infoWindow.FadeRemove(0.3f);
                infoWindow = null;

                tapIcon.FadeRemove(0.3f);
                tapIcon = null;
            }

            // Detached so the transition can drive the probe through SetAnchorPosition; Update
            // reattaches it to the target car when the move ends.
            cubemapRenderer.Detach();

            // Reflection anchor points sit 0.3 units above each car's mass centre in that car's
            // local space, so the probe moves between cars at body height.
            reflectS = cars[lastIndex].massCenterTransform.TransformPoint(new Vector3(0, 0.3f, 0));
            reflectD = cars[index].massCenterTransform.TransformPoint(new Vector3(0, 0.3f, 0));

            transitS = cameraPositions[lastIndex];
            transitD = cameraPositions[index];

            rotateS = cameraRotaions[lastIndex];
            rotateD = cameraRotaions[index];

            lightS = lightsDirections[lastIndex];
            lightD = lightsDirections[index];

            lightColorS = lightsColors[lastIndex];
            lightColorD = lightsColors[index];

            lastIndex = index;

            if (maxIndex < index)
                maxIndex = index;

            // Update picks this up on the next frame and starts counting the transition from zero.
            transit = true;
            transitProgress = 0;
        }

        Vector3 transitS, transitD;
        Vector3 reflectS, reflectD;
        Vector3 lightS, lightD;
        Color lightColorS, lightColorD;
        Quaternion rotateS, rotateD;
        bool transit;
        float transitProgress;

        /// <summary>
        /// Steps the physics world every frame, then advances any active camera, reflection and
        /// light transition.
        /// </summary>
        public override void Update()
        {
            base.Update();
            world.Update(Time.deltaTime);

            if (transit)
            {
                transitProgress += Time.deltaTime;

                // Transition lasts 0.5 seconds: after 0.2 s, progress is 0.4, which is passed
                // through the curve to get the blend factor c.
                float progress = transitProgress / 0.5f;

                // On completion everything snaps to the exact targets, so the curve's value at 1
                // does not need to land exactly on them.
                if (progress >= 1)
                {
                    transit = false;

                    viewCamera.SetAnchor(cameraPositions[lastIndex], cameraRotaions[lastIndex]);

                    // Reattaches the probe to the focused car and renders once, since with manual
                    // updates no further renders happen until the next transition.
                    cubemapRenderer.AttachToCar(cars[lastIndex]);
                    cubemapRenderer.Render();

                    Shader.SetGlobalVector("db_lightDirection", lightD);
                    Shader.SetGlobalVector("db_lightColor", lightColorD);

                    return;
                }
                else
                {
                    var c = CurvesPrefab.smoothInertial.Evaluate(progress);

                    viewCamera.SetAnchor(Vector3.Lerp(transitS, transitD, c), Quaternion.Slerp(rotateS, rotateD, c));
                    // During a transition the probe follows the interpolated anchor and is
                    // re-rendered every frame.
                    cubemapRenderer.SetAnchorPosition(Vector3.Lerp(reflectS, reflectD, c));
                    cubemapRenderer.Render();

                    Shader.SetGlobalVector("db_lightDirection", Vector3.Lerp(lightS, lightD, c));
                    Shader.SetGlobalVector("db_lightColor", Color.Lerp(lightColorS, lightColorD, c));
                }
            }
        }

        /// <summary>
        /// Removes the floor mirror created in SceneLoaded and each display car after the base
        /// cleanup.
        /// </summary>
        public override void Remove()
        {
            base.Remove();
            flatMirror.Remove();

            for (int i = 0; i < cars.Length; i++)
            {
                cars[i].Remove();
            }
        }

        public void SelectCar()
        {
            // Leaves this environment first; the steps after it log the choice, record ownership
            // and may push a garage preload.
            PopEnvironment();
            switch (lastIndex)
            {
                case 0:
                    // The "viewed" value is maxIndex + 1, so focusing only up to index 2 reports
                    // 3.
                    Metrics.LogEvent("quests.FirstCar.Select",
                        new MetricEventParam("model", "Cobalt"),
                        new MetricEventParam("viewed", maxIndex + 1)
                        );
                    break;
                case 1:
                    Metrics.LogEvent("quests.FirstCar.Select",
                        new MetricEventParam("model", "240sx"),
                        new MetricEventParam("viewed", maxIndex + 1)
                        );
                    break;
                case 2:
                    Metrics.LogEvent("quests.FirstCar.Select",
                        new MetricEventParam("model", "Bmw"),
                        new MetricEventParam("viewed", maxIndex + 1)
                        );
                    break;
                case 3:
                    Metrics.LogEvent("quests.FirstCar.Select",
                        new MetricEventParam("model", "Celica"),
                        new MetricEventParam("viewed", maxIndex + 1)
                        );
                    break;
            }

            GameMetaData.milestones.Reach("First Car Selected");
            
            // Display names are indexed by lastIndex and must stay in the same order as cars.
            string[] names = new string[] { "Cobalt", "240 SX", "M3 E30", "Celica" };
            this.cars[lastIndex].name = names[lastIndex];
            Car.AddToOwning(cars[lastIndex]);

            // Pushes a preload environment, moves its preloader into the garage GUI once the
            // garage has loaded, and removes it 1.5 seconds later.
            if (needloadGarage)
            {
                var pl = new PreloadBuffer(true);
                LanteTra.Environment.PushEnvironment(pl);
                var preloader = pl.preloader;

                OwnerGarage.LoadGarage((garage) =>
                {
                    garage.gui.rootNode.Append(preloader);

                    new LanteTra.Timer(1.5f, preloader.Remove, "OwnerGarage.LoadGarage");
                });
            }
        }
    }
}
