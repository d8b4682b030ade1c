/*
 * Builds the pre-race window shown from the city map. The constructor freezes the game camera into
 * a backdrop texture, lays out and animates a header with a region icon and a title, and then
 * announces that the window opened. Subclass constructors call the protected builders (reward
 * cards, booster slots, difficulty bar, start button). Each builder queues its entrance animations
 * on a shared ActionSequence and adds its exit animations to onDesapear. The start button spends
 * fuel and hands control to a caller-supplied action, and Remove resumes camera rendering when the
 * window goes away.
 */
using System;
using System.Collections.Generic;
using DB.Activty;
using DB.Cars;
using DB.Progress;
using LanteTra;
using LanteTra.UI;
using DB.Boosters;
using DB.PremiumShop.Actions.Pack;
using DB.Cards;
using DB.PremiumShop.Actions;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI.CityMap
{
    public class BeginRaceWindow : WindowFull
    {
        TexturedRect regionIcon;

        Label titleLabel;

        /// <summary>
        /// Full-screen image of the last captured camera frame; it is created only when a camera
        /// existed at construction.
        /// </summary>
        Element freezeBack;

        /// <summary>
        /// Holds both booster slots; it stays null until CreateBoosterHolder runs, which
        /// UnlockBoosters checks for.
        /// </summary>
        Element boosterHolder;
        
        
        /// <summary>
        /// Raised by the button from CreateStartButton once fuel has been spent and the start
        /// action has run, just before the window removes itself.
        /// </summary>
        public event System.Action onActivityStarted;


        public BeginRaceWindow(Region region)
        {
            Atlas sharedAtlas = Atlas.Get ("shared");


            // Starts transparent at 0.12 sh and slides to 0.021 sh while fading in over 1.2 s.
            regionIcon = new TexturedRect().Style ("left:0.12sh;top:0.0157sh;color:#fff0;")
                .Animate (1.2f, CurvesPrefab.smoothStop, new KeyFrame[] { new Animations.Left (0.021f), new Animations.Color (1f, 1f, 1f, 1f) }).AppendTo (header) as TexturedRect;


            // Shows placeholder text until a subclass calls SetTitle, and stays transparent until
            // the timer below starts its slide.
            titleLabel = new Label 
                (
                    new Unit (0.062f, SUnit.screenHeight), TextAlign.left, TextVAlign.top
                ).SetColorFilling (UnityEngine.Color.white, new UnityEngine.Color (0.55f, 0.75f, 0.98f), FontColorFilling.verticalGradient)
                .SetText ("???")
                .Style ("width:0.85sh;height:0.058sh;left:0.22sh;top:0.008sh;color:#fff0;")
                .AppendTo (header)
                as Label;
            
            // Region id 0 gets the class A icon and id 1 the class B icon; any other id leaves the
            // icon without a sprite.
            switch (region.id) 
            {
                case 0:
                    regionIcon.SetSprite (sharedAtlas["car.class.big.a"]);
                    break;
                case 1:
                    regionIcon.SetSprite (sharedAtlas["car.class.big.b"]);
                    break;
            }


            // Starts the title's slide and fade-in half a second after construction, so it follows
            // the icon animation that is already running.
            new Timer (0.5f, delegate 
            {
                titleLabel.Animate (0.9f, CurvesPrefab.smoothStop, new KeyFrame[] { new Animations.Left (0.1078f), new Animations.Color (1f, 1f, 1f, 1f) });
            }, "BeginRaceWindow.constructor");


            // Kept so that Remove can tell whether this environment has already been torn down.
            environment = LanteTra.Environment.current;

            MainGameCamera pMainGameCamera = environment.GetCamera ();

            if (pMainGameCamera != null) 
            {
                // Capturing the screen pauses the camera, and Remove is where rendering resumes.
                UnityEngine.RenderTexture renderTexture = pMainGameCamera.CaptureScreenAndStopRendering ();

                // The frozen frame fills the window and sits behind all other content at z-index
                // -50.
                freezeBack = new TexturedRect().SetTexture(renderTexture).Style("width:100%;height:100%;pixel-correction:1;z-index:-50;")
                    .Render_Correction(RMode_Correction.alphaSmoothStep).SetAlphaSmoothStep(-1f, -1f)
                    .AppendTo(this);
            }

            // Queued rather than raised inline, so listeners get the window only after the whole
            // constructor chain, including any subclass constructor, has run.
            Application.ExecuteAfterUpdate (delegate 
                {
                    Events.Manager.Map_RaceWindowOpened(this);
                });
        }

        /// <summary>
        /// Runs the base close first, then slides the header icon and title to the left while
        /// fading them out over 0.4 s.
        /// </summary>
        public override void Close()
        {
            base.Close ();

            regionIcon.Animate(0.4f, new KeyFrame[] { new Animations.Left(-0.2f), new Animations.Color(new UnityEngine.Color(1f,1f,1f,0f)) });

            titleLabel.Animate(0.4f, new KeyFrame[] { new Animations.Left(-0.1f), new Animations.Color(new UnityEngine.Color(1f,1f,1f,0f)) });
        }

        public override void Update ()
        {
            base.Update ();

        }


        protected void SetTitle(string title)
        {
            titleLabel.SetText(title);
        }


        LanteTra.Environment environment;

        /// <summary>
        /// If the environment captured at construction is already removed, this returns without
        /// resuming the camera and without calling the base removal. Otherwise it restarts the
        /// current camera paused by the constructor and then removes the window.
        /// </summary>
        public override void Remove ()
        {
            if (environment.removed)
                return;

            MainGameCamera camera = LanteTra.Environment.current.GetCamera ();
            if (camera != null)
                camera.ContinueRendering ();

            base.Remove ();
        }

        /// <summary>
        /// Builds the reward panel from the activity's bonus cards: a background, a card tray, a
        /// heading, and one small card per bonus card in a row measured from the right. Entrance
        /// steps go into the sequence with their delays, and the exit animation is added to
        /// onDesapear. An empty bonusCards array still builds the panels but leaves the row empty.
        /// </summary>
        protected void CreateRawardHolder (ActionSequence sequence, Activity activity)
        {
            Element rewardBack;
		
            Atlas atlas = Atlas.Get ("cityMap");
            Atlas sharedAtlas = Atlas.Get ("shared");


            BonusCard[] cardsInfo = activity.bonusCards;

            rewardBack = new TexturedRect ()
                .SetSprite (atlas ["window.reward.back"])
                .Style ("width:1.13sh;right:0sh;top:0.0236sh;color:#fff0;")
                .AppendTo (container) as TexturedRect;	


            TexturedRect cardsBack = new TexturedRect()
                .SetSprite (atlas ["window.cards.back"])
                .Style ("width:0.8486sh;height:0.5763sh;right:0px;top:-0.05sh;color:#fff0;")
                .AppendTo (container) as TexturedRect;


            Label rewardTitle = new Label ( 
                            new Unit (0.045f, SUnit.screenHeight), TextAlign.center, TextVAlign.top
                    ).Style("width:0.4sh;height:0.0526sh;right:0.19sh;top:0.003sh;color:#fff0;").AppendTo (rewardBack) as Label;

            // The heading tells whether the cards shown are random or fixed rewards.
            if(activity.cardsAreRandom)
                rewardTitle.SetText(LanteTra.Localization.GetString("randomRace.randomReward"));
            else
                rewardTitle.SetText(LanteTra.Localization.GetString("randomRace.reward"));


            // Queues the tray fade-in at 0.6 s and the heading's fade and slide at 0.92 s. It also
            // queues a partial fade of the reward background to 20 % alpha at 0.3 s.
            sequence.Add (0.6f, delegate 
            {
                cardsBack.Animate(1f, CurvesPrefab.smoothStop, new KeyFrame[] 
                {
                    new Animations.Color(1f,1f,1f,1f),
                });
            })
                .Add (0.92f, delegate 
            {
                rewardTitle.Animate(0.9f, CurvesPrefab.smoothStop, new KeyFrame[] 
                {
                        new Animations.Color(1f,1f,1f,1f),
                        new Animations.Right(0.12f)
                });
            })
                .Add (0.3f, delegate 
            {
                rewardBack.Animate(1.4f, CurvesPrefab.smoothStop, new KeyFrame[] 
                {
                        new Animations.Color(1f,1f,1f,0.2f),
                });
            });

			
            

            Element[] cards = new Element[cardsInfo.Length];

            for (int i = 0; i < cardsInfo.Length; i++) 
            {
                BonusCard cardInfo = cardsInfo [i];


                // Cards share one top offset above the tray at z-index 20; their horizontal place
                // is set in the next loop.
                cards[i] = cardInfo.CreateSmallGUI()
                    .Style ("top:0.1091sh;z-index:20;")
                    .AppendTo(container);
            }


            // Each card takes 0.15 sh, so the row is 0.15 × count wide and its slots are centred
            // on 0.3263 sh from the right. For three cards the width is 0.45 and offsetR = 0.3263
            // − 0.225 = 0.1013, which gives right offsets of 0.1013, 0.2513 and 0.4013 sh.
            float cardOffset = 0.15f;
            float cardFullSize = cardOffset * cardsInfo.Length;

            float offsetR = 0.3263f - cardFullSize * 0.5f;

            for (int i = 0; i < cardsInfo.Length; i++) 
            {
                cards [i].right = new Unit (offsetR + i * cardOffset, SUnit.screenHeight);

                // Copies the counter because a C# for-loop variable is shared by all iterations;
                // without the copy every delegate would see the final count.
                int index = i;

                // Cards fade in one after another, 0.15 s apart from 0.8 s onward, and both each
                // card and its first child fade.
                sequence.Add (0.8f + i * 0.15f, delegate 
                {
                    cards[index].FadeIn(0.5f);
                    cards[index].firstChild.FadeIn(0.5f);
                });
            }


            // On exit, card i waits 0.015·i s, then slides 0.4 sh further right while fading over
            // 0.2 + 0.1·i s, so later cards leave later and more slowly. For example, card 2 waits
            // 0.03 s and moves for 0.4 s, and the reward background slides to −0.4 sh over 0.35 s.
            onDesapear += delegate {

                float a = 0.5f;

                for(int i = 0; i < cardsInfo.Length; i++)
                {
                    float p = cards[i].right.value;

                    cards[i].Animate(a * 0.03f * i, new KeyFrame[]{new Animations.Delay()})
                        .Animate(a * (0.4f + 0.2f * i), new KeyFrame[]{
                            new Animations.Right(p - 0.4f),
                            new Animations.Color(new UnityEngine.Color(1f,1f,1f,0f))
                        });

                    cards[i].FadeOutChildrenRecursively(a * 0.8f);
                }

                rewardBack.Animate(a * 0.7f, new KeyFrame[]{new Animations.Right(-0.4f), new Animations.Color(1f,1f,1f,0f)});

                rewardBack.FadeOutChildrenRecursively(a * 0.6f);
            };

            
        }

        #region бустеры
        /// <summary>
        /// Car and character booster slots, set by CreateBoosterHolder. Start buttons read them to
        /// pass the chosen boosters on and to spot the fuel-free sponsor booster.
        /// </summary>
        public BoosterSlot booster_car { get; protected set; }
        public BoosterSlot booster_pers { get; protected set; }

        /// <summary>
        /// Builds the central booster panel between two vertical splitters, with one slot for the
        /// car and one for the character. While either slot's booster window is open, this window
        /// hides itself. When a booster pack offer exists, a banner goes at the panel's bottom, and
        /// the slots move up from 0.084 to 0.07 sh and their side margins grow from 0.03 to 0.034
        /// sh.
        /// </summary>
        protected void CreateBoosterHolder (ActionSequence sequence, Car car, Activity activity)
        {
            Atlas atlas = Atlas.Get ("cityMap");
            Atlas sharedAtlas = Atlas.Get ("shared");


            boosterHolder = new Rect ().Style ("width:0.4315sh;height:0.3486sh;middle:0px;center:-0.011sh;")
                .AppendTo (container);


            Element boosterHolderBack = new StretchVertical (new Unit (0.0355f, SUnit.screenHeight))
				.SetSprite (atlas ["window.splitter"], new Unit (27))
					.Style ("height:100%;left:0px;")
					.AppendTo (boosterHolder);

            Element boosterHolderBorder = new StretchVertical (new Unit (0.0355f, SUnit.screenHeight))
                .SetSprite (atlas ["window.splitter"], new Unit (27))
                    .Style ("height:100%;right:0px;")
                    .AppendTo (boosterHolder);


            booster_car = new BoosterSlot (BoosterTarget.car, car, activity).Style ("left:0.03sh;top:0.084sh;").AppendTo (boosterHolder) as BoosterSlot;
            booster_pers = new BoosterSlot (BoosterTarget.character, car, activity).Style ("right:0.03sh;top:0.084sh;").AppendTo (boosterHolder) as BoosterSlot;


            Label boostersHoderTitle = new Label ( 
                new Unit (0.045f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetText(Localization.GetString ("boosters.title"))
                    .Style("width:100%;height:0.0526sh;top:-0.0105sh;color:#fff;").AppendTo (boosterHolder) as Label;
            

            booster_car.onBoosterWindowTogled += new System.Action<bool> (BoosterWindowToggled);
            booster_pers.onBoosterWindowTogled += new System.Action<bool> (BoosterWindowToggled);


            // Without the progress flag the panel is still built but hidden, so UnlockBoosters can
            // reveal it later without rebuilding it.
            if (!GameProgress.GetFlag (ProgressFlag.boostersUseAvailable)) 
            {
                boosterHolder.Hide ();
            }
            else 
            {
                BoosterPack bp = ShopAction.GetExisted<BoosterPack>();

                if (bp != null) 
                {
                    new BoosterPackBanner(bp).Style("bottom:0px;center:0px;").AppendTo(boosterHolder);

                    booster_car.top = new ScreenHeight(0.07f);
                    booster_pers.top = new ScreenHeight(0.07f);

                    booster_car.left = new ScreenHeight(0.034f);
                    booster_pers.right = new ScreenHeight(0.034f);
                }
            }
        }
        #endregion

        /// <summary>
        /// Does nothing when CreateBoosterHolder has not run.
        /// </summary>
        public void UnlockBoosters()
        {
            if(boosterHolder != null)
                boosterHolder.Show ();
        }


        /// <summary>
        /// Builds the bottom bar with the difficulty icon and caption. An overwriteDiff of −1 keeps
        /// the activity's difficulty for the selected car, and any other value replaces it. Levels
        /// 1 to 4 map to easy, normal, high and unreal, each coloured differently through the
        /// caption markup; any other value leaves the caption empty and the icon without a sprite.
        /// </summary>
        protected void CreateDifficultyHolder (ActionSequence sequence, Car car, Activity activity, int overwriteDiff = -1)
        {
            // Scales the fade times, so the bar fades in over 0.4 s and its top splitter over 0.55
            // s.
            float phase = 0.5f;

            Atlas atlas = Atlas.Get ("cityMap");
            Atlas sharedAtlas = Atlas.Get ("shared");


            StretchHorizontal overheatHolder = new StretchHorizontal (new Unit (0.12f, SUnit.screenHeight))
                .SetSprite (sharedAtlas ["window.dialog.name.back"], new Unit (31))
                    .Style ("height:0.094sh;left:0.0sh;z-index:21;width:0.5921sh;bottom:0px;color:#fff0;")
                    .Animate (0.8f * phase, new KeyFrame[]{ new Animations.Color (UnityEngine.Color.white) })
                        .AppendTo (container) as StretchHorizontal;

            new StretchHorizontal (new Unit (0.12f, SUnit.screenHeight))
                .SetSprite (sharedAtlas ["window.dialog.name.splitter"], new Unit (31))
                    .Style ("height:0.0039sh;width:0.5921sh;top:0px;color:#fff0;")
                .Animate (1.1f * phase, new KeyFrame[]{ new Animations.Color (UnityEngine.Color.white) })
                .AppendTo (overheatHolder);


            TexturedRect temperatureIcon = new TexturedRect ()
                .Style ("left:0.066sh;bottom:0.004sh;")
                .AppendTo (overheatHolder) as TexturedRect;


            Label temperatureCap = new Label ( 
                new Unit (0.036f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetColorFilling ()
                    .Style ("width:0.36sh;height:0.032sh;left:0px;top:0.003sh;")
                    .AppendTo (overheatHolder) as Label;

            int diff = activity.GetDifficulty (Car.selected);

            if(overwriteDiff != -1)
                diff = overwriteDiff;
            
            switch(diff)
            {
                case 1:
                    temperatureCap.SetText (Localization.GetString ("activity.difficulty") + " <* c:0f0;>" + Localization.GetString ("activity.difficulty.easy") + "</>");
                    temperatureIcon.SetSprite (atlas["difficulty.easy"]);
                    break;
                case 2:
                    temperatureCap.SetText (Localization.GetString ("activity.difficulty") + " <* c:fff;>" + Localization.GetString ("activity.difficulty.normal") + "</>");
                    temperatureIcon.SetSprite (atlas["difficulty.normal"]);
                    break;
                case 3:
                    temperatureCap.SetText (Localization.GetString ("activity.difficulty") + " <* c:f70;>" + Localization.GetString ("activity.difficulty.high") + "</>");
                    temperatureIcon.SetSprite (atlas["difficulty.hard"]);
                    break;
                case 4:
                    temperatureCap.SetText (Localization.GetString ("activity.difficulty") + " <* c:f00;>" + Localization.GetString ("activity.difficulty.unreal") + "</>");
                    temperatureIcon.SetSprite (atlas["difficulty.unreal"]);
                    break;
            }
        }


        BeginRaceButton startButton;

        /// <summary>
        /// Suffixes for race title keys, indexed by the race length cast to int: 0 adds nothing, 1
        /// adds _quarter and 2 adds _half. For example, a drag race whose length is 2 looks up
        /// race.title.drag_half.
        /// </summary>
        protected static string[] raceLengthModiff = new string[]{"", "_quarter", "_half"};

        /// <summary>
        /// Creates the start button hidden, fades it in at 1.22 s in the sequence, and slides it
        /// down and out on exit. On tap, startChecking can veto the start; otherwise the fuel cost
        /// is paid and startAction runs. When fuel is short, this window hides behind the fuel
        /// window and shows again from that window's callback. The tap reads booster_pers, so
        /// CreateBoosterHolder must have run before the button can be tapped.
        /// </summary>
        protected void CreateStartButton (ActionSequence sequence, Activity activity, int fuelCost, System.Func<bool> startChecking, System.Action startAction)
        {
            startButton = new BeginRaceButton (
                    Localization.GetString ("activity.action.startRace"), 2, delegate 
                    {
                        if(!startChecking())
                            return;

						// The economy_sponsor booster in the character slot makes the race free.
						if (booster_pers.currentBooster != null) 
						{
							if (booster_pers.currentBooster.id == BoosterId.economy_sponsor)
								fuelCost = 0;
						}

                        if(fuelCost <= PlayerState.fuel)
                        {
                            SoundManager.PlayIntarface("shared.race_start");
                            PlayerState.DecrementFuel(fuelCost);

                            startAction();

                            // Listeners run after startAction and before this window is removed.
                            if(onActivityStarted != null)
                                onActivityStarted();

                            Remove();
                        }
                        else
                        {
                            FuelWindow.Open(delegate {

                                Show();

                            });

                            Hide();
                        }
                    }).Hide ().SetName("startButton").AppendTo (container) as BeginRaceButton;

            sequence.Add (1.22f, delegate 
                {
                    startButton.FadeIn (0.6f);
                });

            onDesapear += delegate {

                float a = 0.5f;

                startButton.Animate (a * 0.8f, new KeyFrame[]{ new Animations.Bottom (-0.08f), new Animations.Color (1f, 1f, 1f, 0f) })
                    .FadeOutChildrenRecursively (a * 0.8f);

            };
        }



        /// <summary>
        /// Both toggles act on the button built by CreateStartButton, which must have run first.
        /// </summary>
        public void EnableStartButton()
        {
            startButton.Disable (false);
        }

        public void DisableStartButton()
        {
            startButton.Disable (true);
        }


        /// <summary>
        /// Hides this window while a booster selection window is open and shows it again once that
        /// window closes.
        /// </summary>
        private void BoosterWindowToggled(bool windowVisible)
        {
            if(windowVisible)
            {
                Hide ();
            }
            else
            {
                Show ();
            }
        }

    }
}
