/*
 * Specialises the pre-race window for a random activity. It adds a stencil-masked race picture,
 * picks the title from the race type and length, and wires its own start button. That button
 * checks the car, spends fuel and starts the activity in the region with both chosen boosters. The
 * reward, booster and difficulty sections come from the base builders, which share one
 * ActionSequence whose delays are worked out after every step is added. Update sweeps the
 * picture's stencil mask across the screen while fading the picture from 20 % to full alpha.
 */
using System;
using LanteTra;
using LanteTra.UI;
using DB;
using DB.Activty;
using DB.Boosters;
using DB.Cars;
using DB.Progress;
using DB.Environments;
using DB.PremiumShop.Actions;
using DB.PremiumShop.Actions.Pack;
using DB.PremiumShop;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI.CityMap
{
    public class BeginRandomRaceWindows : BeginRaceWindow
    {
        TexturedRect windowPicture;

        /// <summary>
        /// Starts at the enum's zero value, fadeIn, so the picture sweep runs from the first Update
        /// without being set anywhere.
        /// </summary>
        Routine routine;

        /// <summary>
        /// Runs from 0 to 1 during the fadeIn routine and is clamped at 1.
        /// </summary>
        float routineProgress;

        public BeginRandomRaceWindows(Region region, Activity_Random activity):base(region)
        {
            Atlas atlas = Atlas.Get ("cityMap");
            Atlas sharedAtlas = Atlas.Get ("shared");


            windowPicture = new TexturedRect()
                .SetTexture(MapViewNew.textureAsset.GetObject<UnityEngine.Texture>("begin_race.speed"))
                .Style("width:0.7368sh;height:0.4210sh;left:0px;top:0.0px;")
                .AppendTo(container) as TexturedRect;

            AtlasSprite sprt = sharedAtlas["window.container.fade"];

            // The fade sprite masks the picture; this projection covers the whole screen until
            // Update replaces it on each frame of the sweep.
            windowPicture.Render_Mask(RMode_Mask.stensil)
                .SetStencilTexture(sprt.texture)
                .SetStencilProjection(new UnityEngine.Vector4(0,0,UnityEngine.Screen.width, UnityEngine.Screen.height))
                .SetStencilSegments(sprt.uv)
                .SetStencilFade(0,1f);


            // Drag variants add the length suffix to their key, breakout uses one key for every
            // length, and any other race type keeps the placeholder title.
            switch(activity.raceDefinition.type)
            {
                case RaceType.drag:
                    SetTitle(Localization.GetString("race.title.drag" + raceLengthModiff[(int)activity.raceDefinition.length]));
                    break;
                case RaceType.expert_drag:
                    SetTitle(Localization.GetString("race.title.drag_expert" + raceLengthModiff[(int)activity.raceDefinition.length]));
                    break;
                case RaceType.rollon_drag:
                    SetTitle(Localization.GetString("race.title.drag_rollon" + raceLengthModiff[(int)activity.raceDefinition.length]));
                    break;
                case RaceType.breakout:
                    SetTitle(Localization.GetString("race.title.breakout"));
                    break;
            }


            ActionSequence actionSequence = new ActionSequence (20);


            Element startButton = new BeginRaceButton (
                Localization.GetString ("activity.action.startRace"), 1, delegate 
                {
                    // A car not allowed for this activity stops the start with a message box
                    // before any fuel check.
                    if(!region.CheckSelectedCarAvailable(activity))
                    {
                        new DB.GUI.Popup.MessageBox(Localization.GetString("popup.car_not_allowed.title"),Localization.GetString("popup.car_not_allowed.text"));
                        return;
                    }

                    // A random race costs one fuel, or none with the economy_sponsor booster in
                    // the character slot. booster_pers is created later in this constructor, which
                    // has finished by the time the button can be tapped.
                    int fCost = 1;

                    if(booster_pers.currentBooster != null)
                    {
                        if(booster_pers.currentBooster.id == BoosterId.economy_sponsor)
                        {
                            UnityEngine.Debug.Log("Это спонсор не списываем бензин!");
                            fCost = 0;
                        }
                    }

                    if(fCost <= PlayerState.fuel)
                    {
                        SoundManager.PlayIntarface("shared.race_start");

                        PlayerState.DecrementFuel(fCost);

                        region.StartRandomAcivity(activity, new Boosters.Booster[]{booster_car.currentBooster, booster_pers.currentBooster});

                        Remove();
                    }
                    else
                    {
                        // While Game.fuelRequestSend stays set, the insufficient-fuel metric is
                        // logged at most once; it carries region 0's ladder level.
                        if(!Game.fuelRequestSend)
                        {
                            Game.fuelRequestSend = true;

                            Metrics.LogEvent("res.fuel.insufficiently", new MetricEventParam("ladder", DB.Activty.Region.Get(0).currentLadderLevel));
                        }
                            
                        FuelWindow.Open(delegate {

                            Show();

                        });

                        Hide();
                    }
                }).Hide ().AppendTo (container);


            actionSequence.Add (1.22f, delegate 
                {
                    startButton.FadeIn (0.6f);
                });

            actionSequence.Add (0.8f, delegate 
                {

                });

            
            CreateRawardHolder (actionSequence, activity);
            CreateBoosterHolder (actionSequence, DB.Cars.Car.selected, activity);
            CreateDifficultyHolder (actionSequence, DB.Cars.Car.selected, activity);


            // Has to come after every Add, including those made inside the three builders above,
            // so that all queued steps get their delays.
            actionSequence.CalculateDeleys ();






            // Adds to the base exit animations: the local start button slides down and fades, and
            // the picture fades out over 0.375 s.
            onDesapear += delegate {

                float a = 0.5f;

                startButton.Animate (a * 0.8f, new KeyFrame[]{ new Animations.Bottom (-0.08f), new Animations.Color (1f, 1f, 1f, 0f) })
                    .FadeOutChildrenRecursively (a * 0.8f);

                windowPicture.FadeOut(a * 0.75f);
            };
        }


        /// <summary>
        /// fadeIn advances by frame time, so the sweep lasts about one second. The mask, twice the
        /// picture height wide, moves its x from −(W+2h)/2 to +(W+2h)/2, where W is the screen
        /// width. With W = 1920 and h = 400, x goes from −1360 through 0 halfway to 1360, while
        /// alpha rises from 0.2 to 1. At 1 the routine turns idle and stops changing anything.
        /// </summary>
        public override void Update ()
        {
            base.Update ();

            switch (routine) 
            {
                case Routine.fadeIn:

                    routineProgress += UnityEngine.Time.deltaTime * 1f;

                    if(routineProgress >= 1f)
                    {
                        routineProgress = 1f;

                        routine = Routine.idle;
                    }

                    float h = windowPicture.v2Size.y;
                    var pos = windowPicture.v2Position;

                    pos.x = (UnityEngine.Screen.width + h*2f) * (routineProgress - 0.5f);

                    windowPicture.SetStencilProjection(new UnityEngine.Vector4(pos.x, pos.y, h*2f, h));

                    windowPicture.color = new UnityEngine.Color(1f,1f,1f, 0.2f + 0.8f * routineProgress);


                    break;
                case Routine.fadeOut:

                    break;
                case Routine.idle:

                    break;
            }
        }

        private static System.Action adj;

        enum Routine
        {
            fadeIn,
            fadeOut,
            idle
        }
    }
}
