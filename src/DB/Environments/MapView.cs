/*
 * Runs the city map environment. Loading is chained: the constructor loads the map texture bundle,
 * then the small icon bundle, then CityMap.Map.PrepareGO loads the 3D scene, whose callback calls
 * SceneReady. SceneReady shows the current region's district and loads its boss bundle before
 * removing the preloader and showing the region GUI. On later activations it may open a rate
 * prompt or a fuel advertisement popup, and each frame it advances a shared shader time vector.
 */
using System;
using LanteTra;
using DB.GUI;
using DB.Activty;
using UnityEngine;
using UnityEngine.Advertisements;

namespace DB.Environments
{
    public class MapViewNew : LanteTra.Environment
    {
        public GUI.Cameras.CityMap mapViewCamera;
        private GUI.Controllers.MapView mapGUI;
        public CityMap.Map map;
        /// <summary>
        /// Static, so the cityMap atlas and the texture bundle stay reachable through the type from
        /// other code.
        /// </summary>
        public static LanteTra.UI.Atlas mapAtlas;
        public static BundleDescription textureAsset;
        private Preloader preloader;
        private Vector4 shaderTime;
        private int currentRegionId;
        /// <summary>
        /// False until the first Activation finishes, so the popups below never appear on the first
        /// activation.
        /// </summary>
        private bool secondActivation;

        public MapViewNew()
        {
            camera3d = new LanteTra.UI.MainGameCamera();

            mapViewCamera = new GUI.Cameras.CityMap();
            cameraController = mapViewCamera;
            PushEscapeAction(()=>
            {
                GUI.Helpers.PlayClickSound(SoundActionID.escapeButton);
                LanteTra.Environment.PopEnvironment();
                return false;
            });

            mapAtlas = LanteTra.UI.Atlas.LockTemporary("texture/gui/atlas/cityMap/", "cityMap");
            LanteTra.UI.Atlas.LockTemporary("texture/gui/atlas/boosters/", "boosters");

            map = new CityMap.Map(this);

            mapGUI = new GUI.Controllers.MapView(this);
            gui = mapGUI;

            currentRegionId = Region.currentRegion;
            mapViewCamera.SetAncher(currentRegionId);


            LanteTra.BundleManager.LoadBundle("textures/gui/bmp_cityMap", "bmp_cityMap", (LanteTra.BundleDescription textureBundle) =>
            {
                textureAsset = textureBundle;
                LanteTra.BundleManager.LoadBundle("textures/gui/bmp_icons_small", "icon_small", (LanteTra.BundleDescription bundle) =>
                {
                    map.PrepareGO();
                });

            });

            preloader = new Preloader(PreloaderType.game);
            preloader.SetStatusText(Localization.GetString("preloader.loading"));

            sceneSettining.ambientColor = new Color(1f, 1f, 1f);
        }

        public override void Activation()
        {
            base.Activation();
            if(secondActivation)
            {
                // At most one popup per activation. The rate prompt wins when rating is in
                // progress and the last request is more than 2400 in-game time units old.
                // Otherwise the fuel ad needs fuel of 4 or less, a last request older than 1000
                // units, and an ad ready for the fuelRestore placement.
                if (Progress.MetaData.GameMetaData.rateGame.state == Progress.MetaData.RateState.inProgress &&
                    Progress.MetaData.GameMetaData.rateGame.lastRateRequest < DB.Progress.Statistics.ingameTime - 2400)
                {
                    new DB.GUI.Popup.RateUsWindow();
                }
                else if(Progress.PlayerState.fuel <= 4 &&
                    Progress.MetaData.GameMetaData.fuelAdvertisementRequest.lastRateRequest < DB.Progress.Statistics.ingameTime - 1000 &&
                    Advertisement.IsReady("fuelRestore"))
                {
                    Progress.MetaData.GameMetaData.fuelAdvertisementRequest.ResetCooldown();
                    new DB.GUI.Popup.FuelAdvertisementRestore();
                }
            }
            secondActivation = true;
        }

        public override void Update()
        {
            base.Update();
            // Time stops advancing while rendering is frozen. x grows at full rate and wraps at
            // 18.8495, while y, z and w grow at 0.03, 0.04 and 0.02 per second and wrap at 1, so y
            // wraps after about 33 seconds.
            if(!camera3d.renderingFrized)
            {
                shaderTime.x += Time.deltaTime;
                shaderTime.y += Time.deltaTime * 0.03f;
                shaderTime.z += Time.deltaTime * 0.04f;
                shaderTime.w += Time.deltaTime * 0.02f;

                if (shaderTime.x > 18.8495f) shaderTime.x -= 18.8495f;
                if (shaderTime.y > 1.0f) shaderTime.y -= 1.0f;
                if (shaderTime.z > 1.0f) shaderTime.z -= 1.0f;
                if (shaderTime.w > 1.0f) shaderTime.w -= 1.0f;

                // Set as a global, so any shader reading _citymapData sees the same values.
                Shader.SetGlobalVector("_citymapData", shaderTime);
            }
        }

        public override void SceneReady()
        {
            // The mask has one bit set, so only the current district is visible. For example,
            // region 1 gives 2 and shows district_2.
            map.SetRegionVisibility(1 << currentRegionId);
            // The boss bundle name depends on the region id. The preloader stays up until that
            // bundle has loaded, and base.SceneReady runs only after the region GUI is shown.
            LanteTra.BundleManager.LoadBundle("textures/gui/bmp_boss_region_" + currentRegionId, "boss_r_" + currentRegionId, (LanteTra.BundleDescription bundle2) =>
                        {
                            if (preloader != null)
                            {
                                preloader.Remove();
                                preloader = null;
                            }

                            mapGUI.ShowRegion(currentRegionId);
                            base.SceneReady();
                        });
        }

        public void ShowRegion(int region)
        {
        }

        public override void Remove()
        {
            // The scene and map are removed and the atlases and icon bundle released before
            // base.Remove, and the texture bundle is unloaded last.
            RemoveScene();
            map.Remove();
            LanteTra.UI.Atlas.UnlockTemporary("cityMap");
            LanteTra.UI.Atlas.UnlockTemporary("boosters");
            LanteTra.BundleManager.UnloadBundle("icon_small");
            base.Remove();
            LanteTra.BundleManager.UnloadBundle(textureAsset);
        }
    }
}
