/*
 * Shows the city map, with one region's activity icons over a 3D map camera, and switches regions
 * by horizontal swipe. DragStart attaches per-touch callbacks. While dragging, the camera scroll
 * offset moves and the icons fade; reaching a full offset picks the neighbouring region, builds
 * its icons, and starts the interpolation routine. Releasing early starts the cancel routine
 * instead. Update plays whichever routine is active from routineProgress and, when interpolation
 * finishes, makes the target the current region. Icon screen positions are recomputed from the
 * camera projection whenever the camera moves.
 */
using UnityEngine;
using System.Collections.Generic;

using LanteTra;
using DB.Immovables;
using LanteTra.UI;
using LanteTra.Math;
using DB.GUI.Cameras;
using Action = System.Action;
using DB.Activty;

using DB.Events;
using DB.Environments;

namespace DB.GUI.Controllers
{
    public class MapView : LanteTra.UI.GUI
    {
        
        /// <summary>
        /// Points to the most recently constructed map view.
        /// </summary>
        public static MapView current;

        public static Atlas viewAtlas;

        /// <summary>
        /// Starts as idle. DragStart accepts a new swipe only while this is idle.
        /// </summary>
        Routine currentRoutine;
        
        /// <summary>
        /// Seconds since the active routine began; each routine resets it to 0 when it starts.
        /// </summary>
        float routineProgress;


        TopBar topBar;

        Element iconHolder;

        public List<DB.GUI.CityMap.ActivitiIcon> currentIconList;
        DB.GUI.Cameras.CityMap cameraController;
        Environments.MapViewNew mapEnvironment;

        PageSwitcher regionSwitcher;

        /// <summary>
        /// Id максимального региона открытого для игрока.
        /// </summary>
        int maxRegionId;


        /// <summary>
        /// Текущий отображаемый регион.
        /// </summary>
        DB.Activty.Region currentReigon;

        /// <summary>
        /// Целевой отображаемый регион. задействуется при свапе.
        /// </summary>
        DB.Activty.Region targetReigon;

        /// <summary>
        /// The last applied swipe offset, in -1..1. The cancel routine slides back from it, and 0
        /// means there is nothing to undo on release.
        /// </summary>
        float lastOffset;

        enum Routine
        {
            idle,
            drag,
            slideCanseled,
            interpolation
        }

        public MapView(Environments.MapViewNew environment)
            : base(environment)
        {
            current = this;

            mapEnvironment = environment;
            topBar = new TopBar(environment, false);



            iconHolder = new TexturedRect()
                .Style("width:100%;height:100%;z-index:5;color:#000a;").SetAttribute("allow_swipe")
                .AppendToRoot();

            currentIconList = new List<DB.GUI.CityMap.ActivitiIcon>(10);



          
            cameraController = environment.mapViewCamera;

            // Drags on the icon layer start swipes.
            iconHolder.OnFingerDrag(DragStart);


            // There is one switcher page per opened region. With 3 opened, pages 0..2 exist and
            // maxRegionId becomes 2; with fewer than 2 the switcher is hidden.
            int unlockedRegions = DB.Activty.Region.regionsOpened;
            regionSwitcher = new PageSwitcher(unlockedRegions, null).Style("center:0.0px;bottom:0.075sh;z-index:15;")
                .AppendToRoot() as PageSwitcher;



            if (unlockedRegions < 2)
            {
                regionSwitcher.Hide();
            }

            maxRegionId = unlockedRegions - 1;

            Manager.onRegionOpened += RegionOpened;

        }


        /// <summary>
        /// The event's regionId is used as the new opened count. For example, regionId 3 gives
        /// three pages and a highest swipeable id of 2.
        /// </summary>
        void RegionOpened(DB.Events.Region_Opened evnt)
        {
            if (evnt.regionId > 1)
            {
                regionSwitcher.Show();
                regionSwitcher.SetPageCount(evnt.regionId);
            }

            maxRegionId = evnt.regionId - 1;
        }
        

        /// <summary>
        /// Задает отображение активностей указанного региона.
        /// </summary>
        /// <param name="index">Индекс региона.</param>
        public void ShowRegion(int index)
        {
            // Only this overload sets currentReigon. DragStart needs it to be non-null, so this
            // must run before swipes work.
            currentReigon = DB.Activty.Region.Get(index);
            ShowRegion(currentReigon);
        }

        public void ShowRegion(DB.Activty.Region region)
        {

            // Records the shown region id in the shared Region.currentRegion.
            DB.Activty.Region.currentRegion = region.id;

            // Пока есть только 3 рабочих сегмента, возьмем их
            if (region.id < 3)
            {
                // Icons are appended without clearing the list; the swipe path calls ClearIcons
                // before calling this.
                foreach (Activity_Random activity in region.randomActivityList)
                {
                    var item = new DB.GUI.CityMap.RandomActivityIcon(region, activity)
                    .AppendTo(iconHolder) as DB.GUI.CityMap.ActivitiIcon;

                    currentIconList.Add(item);
                }


                Activity_Boss bossActivity = region.bossActivity;
                DB.GUI.CityMap.BossActivityIcon boss =
                  new DB.GUI.CityMap.BossActivityIcon(region, bossActivity)
                    .AppendTo(iconHolder) as DB.GUI.CityMap.BossActivityIcon;

                currentIconList.Add(boss);


                Activity_Ladder ladderActivity = region.ladderActivity;
                DB.GUI.CityMap.LadderActivityIcon ladder =
                  new DB.GUI.CityMap.LadderActivityIcon(region, ladderActivity)
                    .AppendTo(iconHolder) as DB.GUI.CityMap.LadderActivityIcon;

                currentIconList.Add(ladder);


                Activity_Event eventActivity = region.eventActivity;
                DB.GUI.CityMap.EventActivityIcon ev =
                  new DB.GUI.CityMap.EventActivityIcon(region, eventActivity)
                    .AppendTo(iconHolder) as DB.GUI.CityMap.EventActivityIcon;

                currentIconList.Add(ev);
            }
            else
            {
                DB.GUI.CityMap.UnderConstruction underConstruction =
                new DB.GUI.CityMap.UnderConstruction(new Activity { mapPosition = new Vector3(-146.7f, 26.6f) })
                    .AppendTo(iconHolder) as DB.GUI.CityMap.UnderConstruction;
    
                currentIconList.Add(underConstruction);
            }

                // Icons are positioned from the current camera before the manager is told the
                // region is about to show.
                UpdateIconPosition();
            Manager.Map_RegionPrepareToShow(region);

            regionSwitcher.SwitchPage(region.id);
        }


        public void ClearIcons()
        {
            foreach (DB.GUI.CityMap.ActivitiIcon icon in currentIconList)
            {
                icon.Remove();
            }

            currentIconList.Clear();
        }


        public void AddIcon(DB.GUI.CityMap.ActivitiIcon icon)
        {
            iconHolder.Append(icon);
            currentIconList.Add(icon);
        }


        void UpdateIconPosition()
        {

            // Each activity's map position (x, y) is projected from the world XZ plane at height 0
            // into screen pixels. An anchor offset, scaled by the camera's pixel height, is then
            // subtracted. For example, with a 1000 px tall camera, an icon 0.1 wide and tall, and
            // iconPerspectiveSenterOffset (0.5, 0.2), the offsets are 50 px left and 80 px down.
            UnityEngine.Camera unityCamera = cameraController.camera.unityCamera;
            float screenHeight = unityCamera.pixelHeight;

            foreach (DB.GUI.CityMap.ActivitiIcon icon in currentIconList)
            {

                Vector2 positionOnMap = icon.activity.mapPosition;
                Vector2 offsetCenter = icon.iconPerspectiveSenterOffset;


                Vector3 iconPosition = unityCamera.WorldToScreenPoint(new Vector3(positionOnMap.x, 0, positionOnMap.y));

                Vector2 iconOffset = new Vector2(
                    icon.width.value * screenHeight * offsetCenter.x,
                    icon.height.value * screenHeight * (1 - offsetCenter.y)
                    );
                icon.left = new Unit(iconPosition.x - iconOffset.x);
                icon.bottom = new Unit(iconPosition.y - iconOffset.y);

            }
        }

        /// <summary>
        /// Collback ответ на нажатие в карту. Указывает начало свайпа.
        /// </summary>
        public void DragStart(Element sender, LanteTra.UI.Event evnt)
        {
            if (currentReigon == null)
                return;

            if (currentRoutine != Routine.idle)
            {
                return;
            }

            FingerTouchState state = evnt.touchState;
            // Drag distance is normalised by screen width, while icon math elsewhere uses height.
            float screenWindth = LanteTra.UI.GUI.active.screenWidth;

            // Помечает, что свайп был отработан.
            bool touchRemoved = false;

            //Колбак отрисовки интерполяции свайпа. Двигает параметры откуда берется вид camera.
            state.onUpdate += (t) =>
            {
                // Если свайп отработан, больше не надо ничего делать
                if (touchRemoved)
                {
                    return;
                }

                float sensivity = 15.0f;
                // With sensitivity 15, a drag of one fifteenth of the screen width reaches ±1. On
                // a 1920 px wide screen, that is 128 px.
                float tmpOffset = sensivity * (t.dragOffset.x / screenWindth);

                // Нет больше регионов в лево. Ограничим свайп
                if (currentReigon.id == 0 && tmpOffset > 0)
                {
                    lastOffset = 0;
                    return;
                }
                // Нет больше регионов в право
                if (currentReigon.id >= maxRegionId && tmpOffset < 0)
                {
                    lastOffset = 0;
                    return;
                }

                //Свайп сработал, дальше нефиг тянуть.
                if (tmpOffset >= 1)
                {
                    tmpOffset = 1;

                    targetReigon = DB.Activty.Region.Get(currentReigon.id - 1);
                    // Пометим свайп как свершившийся
                    touchRemoved = true;

                    PrepareTointerpolation();

                }
                else if (tmpOffset <= -1)
                {
                    tmpOffset = -1;
                    targetReigon = DB.Activty.Region.Get(currentReigon.id + 1);
                    // Пометим свайп как свершившийся
                    touchRemoved = true;
                    PrepareTointerpolation();
                }

                lastOffset = tmpOffset;
                SetSwipeFade(tmpOffset);
            };


            //Колбак отрисовки интерполяции отменного свайпа. Двигает параметры откуда берется вид camera.
            state.onEnded += (t) =>
            {
                // Если свайп отработан, больше не надо ничего делать
                if (touchRemoved)
                {
                    return;
                }


                // Releasing with no effective offset returns to idle at once; otherwise the cancel
                // routine slides back from lastOffset over 0.3 s.
                if (lastOffset == 0)
                {
                    currentRoutine = Routine.idle;
                    SetSwipeFade(0.0f);
                    return;
                }

                routineProgress = 0.0f;
                currentRoutine = Routine.slideCanseled;
            };
        }

        void PrepareTointerpolation()
        {
            // The routine starts here, and currentReigon keeps the old region until Update
            // finishes the interpolation.
            routineProgress = 0.0f;
            currentRoutine = Routine.interpolation;


            // Both regions are made visible through a bitmask: current 1 and target 2 give 0b110,
            // which is 6.
            mapEnvironment.map.SetRegionVisibility(1 << currentReigon.id | 1 << targetReigon.id);

            ClearIcons();

// The boss bundle keyed "boss_r_" plus the old id is unloaded, and the target's is loaded under
// the same key scheme. The load callback does nothing.
LanteTra.BundleManager.UnloadBundle("boss_r_"+currentReigon.id);
                LanteTra.BundleManager.LoadBundle("textures/gui/bmp_boss_region_" + targetReigon.id, "boss_r_"+targetReigon.id, delegate (BundleDescription bundle2)
            {

            });


            ShowRegion(targetReigon);

        }

        void SetSwipeFade(float offset)
        {
            // The camera is moved first so that UpdateIconPosition projects against the shifted
            // view. The alpha then depends only on the absolute offset, so both swipe directions
            // fade the same.
            cameraController.scrollOffset = offset;
            cameraController.Update();

            UpdateIconPosition();

            if (offset < 0)
                offset = -offset;


            foreach (DB.GUI.CityMap.ActivitiIcon icon in currentIconList)
            {
                icon.SetIconAlpha(Interpolation.HermiteCubicSimple(1, 0, 1.0f - offset)) ;
            }
        }



        public override void Update()
        {
            // This grows every frame, even when idle; each routine relies on it having been reset
            // when the routine began.
            routineProgress += Time.deltaTime;
            switch (currentRoutine)
            {
                case Routine.slideCanseled:
                    {
                        // The cancel routine lasts 0.3 s and scales lastOffset toward 0, then
                        // snaps to offset 0 and returns to idle.
                        float routineTime = 0.0f + 0.3f;
                        float localProgress = (routineProgress / routineTime);
                        if (localProgress >= 1.0f)
                        {
                            currentRoutine = Routine.idle;
                            SetSwipeFade(0.0f);
                        }
                        else
                        {

                            SetSwipeFade(lastOffset * Interpolation.HermiteCubicSimple(0f, 2.0f, 1.0f - localProgress));
                        }
                        break;
                    }
                case Routine.interpolation:
                    {
                        // The interpolation lasts 0.75 s. When it ends, the target becomes
                        // current, the camera anchors on it, only its map section stays visible,
                        // and icons go fully opaque.
                        float routineTime = 0.0f + 0.75f;
                        float localProgress = (routineProgress / routineTime);
                        if (localProgress >= 1.0f)
                        {
                            currentReigon = targetReigon;
                            currentRoutine = Routine.idle;
                            cameraController.SetAncher(currentReigon.id);
                            mapEnvironment.map.SetRegionVisibility(1 << currentReigon.id);

                            foreach (DB.GUI.CityMap.ActivitiIcon icon in currentIconList)
                            {
                                icon.SetIconAlpha(1.0f);
                            }

                            

                        }
                        else
                        {
                            cameraController.interpolation = Interpolation.HermiteCubicSimple(2f, 0.0f, localProgress);
                            cameraController.Update();


                            // Icons fade in only during the last 20% of the interpolation. For
                            // example, progress 0.9 gives alpha 0.5, and anything at or below 0.8
                            // leaves the icons as they are.
                            float t = (localProgress - 0.8f) / 0.2f;
                            if (t > 0)
                            {
                                foreach (DB.GUI.CityMap.ActivitiIcon icon in currentIconList)
                                {
                                    icon.SetIconAlpha(t);
                                }
                                UpdateIconPosition();
                            }
                        }



                        break;
                    }
            }

            base.Update();
        }

        public override void Remove()
        {
            base.Remove();

            // Unsubscribes from region-opened events and unloads the boss bundle of the region
            // being shown.
            Manager.onRegionOpened -= RegionOpened;
            LanteTra.BundleManager.UnloadBundle("boss_r_"+currentReigon.id);

        }

    }
}
