/*
 * Runs the scripted opening drag race of the career as a guided tutorial. It chains three dialogs,
 * spawns two parked scenery cars, the player and a scripted opponent, and plays JSON car and
 * camera animations. It then walks the player through tire heating, the start, the first shift and
 * nitro by swapping one per-frame helper delegate and slowing environment time until the player
 * acts. RaceStateChanged moves the race between states, and Update runs the helper and the
 * per-state placement. Once past the finish, a fade to black leads to return animations, a
 * slow-motion security-camera shot and a final dialog that ends the quest in Complite.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using LanteTra.DataProcess;
using DB.Environments;
using LanteTra.Tools.Unity;
using DB;
using DB.Race.Bots;
using DB.Race.Drag;
using DB.Race.Bots.Drag.Quest;
using DB.Cars;
using DB.Cars.Animator;
using DB.Physic;
using DB.Physic.Car;
using DB.GUI;
using DB.GUI.Tutorial;
using DB.GUI.Cameras;
using DB.Progress.MetaData;
using DB.ImageEffect;
using Animations = LanteTra.UI.Animations;

namespace DB.Race.Scripts.Drag
{
	public class Quest_Begin_Career : Drag_Quest
	{
		/// <summary>
		/// Deserialized in the constructor and evaluated with the gear-shift proximity ratio in
		/// PlayerFirstGearChanged; the result becomes environment.timeScale.
		/// </summary>
		private AnimationCurve timeCurve;
		/// <summary>
		/// Evaluated with the player's z position in worldBeforeSinch to get the opponent's z
		/// offset, so this curve decides the gap between the cars along the track.
		/// </summary>
		private AnimationCurve offsetByProgress;
		
		public Quest_Begin_Career(DB.Race.Drag.Drag_Quest race) : base(race)
		{
			timeCurve = Common.CurveDeserealize("0:0.04:0.06938116:0.06938116;1:1:2.42914:2.42914");
			offsetByProgress = Common.CurveDeserealize("0:0:0.004035915:0.004035915;30.56822:2.394129:-0.0003465211:-0.0003465211;107.1387:-1.008587:-0.0005960464:-0.0005960464;199.9037:1.948957:0.03909474:-0.004088007;308.7313:-1.534129:-0.00372529:-0.00372529;404:0:0.01828043:0.01828043;470:1.25:0.01357821:0.01357821");
		}
		
		/// <summary>
		/// The current tutorial step, run once per frame by Update after base.Update. Each stage
		/// replaces it, and a step sets it to null when it finishes.
		/// </summary>
		System.Action<float> helpUpdate;
		
		/// <summary>
		/// Two parked scenery cars. During script_1, Update pins their x/z to carsPosition[i] and
		/// their yaw to carsRotation[i], matched by index.
		/// </summary>
		DB.Cars.Car[] cars;
		Vector3[] carsPosition;
		float[] carsRotation;
		Handled scriptCamera;
		
		DB.Cars.Animator.SerializedAnimator playerAnimation, enemyAnimation;
		CameraAnimation cameraAnimation_1;
		
		DialogWindow dialog_1, dialog_2, dialog_3;
		
		/// <summary>
		/// Taken in EnteryPoint and read at the dialog_1 animation event to compute the average
		/// frame rate of the intro.
		/// </summary>
		int animationStartFrame;
		float animationStartTime;
		
		/// <summary>
		/// Music is disabled before loading. Each dialog is built inside the callback of the one
		/// before it, and compliteCB goes only to the third, so the load is reported done only at
		/// the end of that chain. The quest_1 atlas locked here is unlocked in Remove.
		/// </summary>
		public override void LoadResource (Action compliteCB)
		{
			MusicManager.Disable(true);
			base.LoadResource(() => {
				MusicManager.correntVolume = 0.4f;
				dialog_1 = new DialogWindow("region_1/startCarier.into", () => {
					
					Atlas.LockTemporary("texture/gui/atlas/quest_1/", "quest_1");
					
					// dialog_2 is started from ShowSecondDialog and dialog_3 from the script_3
					// state.
					dialog_2 = new DialogWindow("region_1/startCarier.second", () => {
						dialog_3 = new DialogWindow("region_1/startCarier.third", compliteCB);
					});
				});
			});
		}
		
		public override void SetEnvironment (DB.Environments.Race environment)
		{
			base.SetEnvironment(environment);
			
			// Scenery cars are registered with the environment but are not race members, so Remove
			// deletes them separately.
			cars = new DB.Cars.Car[2];
			cars[0] = new DB.Cars.Car(CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/region/a/script/begin.carera.other_1"), environment);
			cars[1] = new DB.Cars.Car(CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/region/a/script/begin.carera.other_2"), environment);
			
			foreach (DB.Cars.Car car in cars)
			{
				environment.RegisterCar(car);
				car.InitModel(true);
			}
			
			carsPosition = new Vector3[] {
				new Vector3(-11.89f, 0.0f, -67.5f),
				new Vector3(-15.7f, 0.0f, -65.3f)
			};
			
			
			carsRotation = new float[] {
				16.9f,
				355.7f,
				35.2f
			};
			
			//camera
			scriptCamera = new Handled("quest.beginCareer");
			// The scripted Handled camera replaces the normal controller for the intro. script_2
			// assigns it again after the race.
			environment.cameraController = scriptCamera;
			
			//player car
			RaceMember playerMember = new RaceMember(0);
			playerMember.car = new DB.Cars.Car(CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/region/a/script/begin.carera.player"), environment);
			// Member 0 is the player. Every later race.members[0] refers to this car.
			race.RegisterMember(playerMember);
			
			
			Dictionary<string, object> playerAnimationDescription = Json.Parse(Resources.Load<TextAsset>("car_animation/region1/quest/beginCareer.init").text) as Dictionary<string, object>;
			SerializedAnimator playerZeroAnimation = SerializedAnimator.ParseJSON(playerAnimationDescription);
			// Animation events "dialog_1" and "heating" from the player's intro animation drive
			// the script through PlayerCarAnimtionCB.
			playerZeroAnimation.eventProcessing += PlayerCarAnimtionCB;
			playerMember.car.animator = playerZeroAnimation;
			
			
			//botCars
			RaceMember enemyMember = new RaceMember(1);
			enemyMember.car = new DB.Cars.Car(CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/region/a/script/begin.carera.opponent"), environment);
			
			Dictionary<string, object> enemyAnimationDescription = Json.Parse(Resources.Load<TextAsset>("car_animation/region1/quest/beginCareer.opponent").text) as Dictionary<string, object>;
			enemyAnimation = SerializedAnimator.ParseJSON(enemyAnimationDescription);
			
			race.RegisterMember(enemyMember);
			enemyMember.car.animator = enemyAnimation;
			
			// The opponent's intro animator is removed once it completes.
			enemyAnimation.eventProcessing += SerializedAnimator.RemoveAfterComplite;
			
			race.bots = new Bot[] {new DB.Race.Bots.Drag.Quest.Intro(enemyMember, race)};
			// The intro camera animation drives scriptCamera. Its anchor is set to the player's
			// mass center in EnteryPoint.
			cameraAnimation_1 = CameraAnimation.ParseJSON(Json.Parse(Resources.Load<TextAsset>("camera_animation/region_1/script/intro").text) as Dictionary<string, object>).Prepare(this.environment, race.world).SetCameraController(scriptCamera);
			cameraAnimation_1.eventProcessing += CameraAnimation.DefaultCameraEvents;
		}
		
		
		/// <summary>
		/// Hooked to the player member's onHeatingPreparing in EnteryPoint, so the heating setup
		/// uses a base width of 20.
		/// </summary>
		private void HeatingPrepare(ref HeatingParams param)
		{
			param.baseWidth = 20;
		}
		
		
		/// <summary>
		/// The 0.1 s timer defers the start of the animations. The opponent is sampled at 1 and
		/// paused, so it holds still until the dialog_1 handler plays it.
		/// </summary>
		public override void EnteryPoint ()
		{
			race.SetState(RaceState.script_1);
			animationStartFrame = Time.frameCount;
			animationStartTime = Time.realtimeSinceStartup;
			
			new Timer(0.1f, () => {
				race.members[0].car.animator.Play();
				enemyAnimation.Sample(1);
				enemyAnimation.Pause();
				cameraAnimation_1.relativeAnchor = race.members[0].car.massCenterTransform;
				cameraAnimation_1.Play();
				race.members[0].car.effectSystem.Start(environment);
				race.members[0].onHeatingPreparing += HeatingPrepare;
			}, "Quest_Begin_Career.EnteryPoint");
		}
		
		
		/// <summary>
		/// "dialog_1" pauses the player animation and the camera and shows dialog_1. When the
		/// dialog ends, the engine, animation and camera resume after 1.1 s, and the effects
		/// restart and the opponent plays after 1.4 s. "heating" hands the car to physics and
		/// starts tire heating.
		/// </summary>
		private void PlayerCarAnimtionCB(SerializedAnimator animation, string evnt)
		{
			if (evnt == "dialog_1")
			{
				int frames = Time.frameCount - animationStartFrame;
				float timeForFrames = Time.realtimeSinceStartup - animationStartTime;
				// Example: 120 frames over 4.0 s gives 30, truncated to an int.
				int averageFps = (int)(frames / timeForFrames);
				
				Metrics.LogEvent("quests", new MetricEventParam("training", new MetricEventParam("begin", new MetricEventParam("frameRate", averageFps))));
				
				GameMetaData.milestones.Reach("TrainRace.StartDialog");
				race.members[0].car.effectSystem.engine.Desable();
				
				animation.Pause();
				cameraAnimation_1.Pause();
				
				dialog_1.BindEvents(code => {
					new Timer(1.1f, () => {
						race.members[0].car.effectSystem.engine.Endable();
						animation.Play();
						cameraAnimation_1.Play();
					}, "Quest_Begin_Career.PlayerCarAnimtionCB_N1");
					
					new Timer(1.4f, () => {
						race.members[0].car.effectSystem.Start(environment);
						enemyAnimation.Play();
					}, "Quest_Begin_Career.PlayerCarAnimtionCB_N2");
				}, null).Start();
			}
			
			if (evnt == "heating")
			{
				// Clearing the animator lets physics drive the player car for the heating phase.
				race.members[0].car.animator = null;
				drag_race.StartHeating();
				// The heating hint appears 1.25 s after heating begins.
				new Timer(1.25f, ShowTutorial_1, "Quest_Begin_Career.heating");
			}
		}
		
		
		InfoWindow infoWindow;
		Action_Tap tapIcon;
		
		/// <summary>
		/// The helper toggles between a throttle hint with a tap icon (ratio below 0.05) and a hold
		/// hint (ratio above 0.05). It turns the text red above 0.9 and white again below it.
		/// </summary>
		private void ShowTutorial_1()
		{
			InfoWindow window;
			infoWindow = window = new InfoWindow();
			
			window.SetText(Localization.GetString("training.beginning.heating.throttle"), 0.9f);
			window.SetArrow(ArrowSide.right, ArrowPosition.middle);
			window.Style("right:0.4sh;bottom:0.48sh;");
			tapIcon = new Action_Tap().Style("bottom:0.65sh;right:0.32sh;").AppendToRoot() as Action_Tap;
			
			// Locals captured by the helper closure, so they persist across frames but reset each
			// time this method runs.
			float thinkTimer = 0;
			bool thinkAlert = false;
			bool overheat = false;
			
			GameMetaData.milestones.Reach("TrainRace.HeatBegin");
			
			helpUpdate = (dT) => {
				if (tapIcon != null && drag_race.heating.currentRatio > 0.05f)
				{
					tapIcon.Remove();
					tapIcon = null;
					window.left = window.left;
					window.SetText(Localization.GetString("training.beginning.heating.holdRatios"), 1.05f);
					window.SetArrow(ArrowSide.bottom, ArrowPosition.begin);
					window.Animate(0.33f, new Animations.Left(0.185f), new Animations.Bottom(0.8f));
				}
				else if (tapIcon == null && drag_race.heating.currentRatio < 0.05f)
				{
					tapIcon = new Action_Tap().Style("bottom:0.65sh;right:0.32sh;").AppendToRoot() as Action_Tap;
					
					window.SetText(Localization.GetString("training.beginning.heating.throttle"), 0.9f);
					window.SetArrow(ArrowSide.right, ArrowPosition.middle);
					window.Style("right:0.4sh;bottom:0.48sh;");
				}
				
				if (!overheat && drag_race.heating.currentRatio > 0.9f)
				{
					overheat = true;
					window.SetText(Localization.GetString("training.beginning.heating.dropThrottle"), 1.05f).SetTextColor(Color.red);
				}
				
				if (overheat && drag_race.heating.currentRatio < 0.9f)
				{
					overheat = false;
					window.SetText(Localization.GetString("training.beginning.heating.holdRatios"), 1.05f).SetTextColor(Color.white);
				}
				
				// timeLast is held at 5 every frame until maximumProgress reaches 0.75. Then the
				// helper clears itself, records completion and removes the window.
				if (drag_race.heating.maximumProgress < 0.75f)
				{
					drag_race.heating.timeLast = 5;
				}
				else
				{
					helpUpdate = null;
					GameMetaData.milestones.Reach("TrainRace.HeatComplited");
					
					Metrics.LogEvent("quests", new MetricEventParam("training", new MetricEventParam("begin", "heat.complited")));
					window.RemoveInfo();
				}
				
				thinkTimer += dT;
				// A "slowpoke" metric is logged once if the player is still below 0.75 after 15 s
				// of accumulated frame time.
				if (drag_race.heating.maximumProgress < 0.75f && thinkTimer > 15)
				{
					if (!thinkAlert)
					{
						thinkAlert = true;
						Metrics.LogEvent("quests", new MetricEventParam("training", new MetricEventParam("begin", "heat.slowpoke")));
					}
				}
			};
		}
		
		/// <summary>
		/// Shown at startPrepare. The helper waits until the engine ratio reaches optimalRatios
		/// minus optimalZone. stateTime is held at 0 every frame while the hint is up and set to
		/// 1.75 when it clears.
		/// </summary>
		private void ShowTutorial_Start()
		{
			InfoWindow window;
			infoWindow = window = new InfoWindow();
			
			window.SetText(Localization.GetString("training.beginning.starting.ratios"), 0.7f);
			window.SetArrow(ArrowSide.bottom, ArrowPosition.middle);
			window.Style("center:0.0sh;bottom:0.30sh;");
			tapIcon = new Action_Tap().Style("bottom:0.65sh;right:0.32sh;").AppendToRoot() as Action_Tap;
			
			DB.Physic.Car.CarPhysic phys = drag_race.members[0].physic;
			
			OptimalSwitchingData oprimalData = phys.gearBox.optimarRatios;
			
			float optimelTime = 0;
			
			helpUpdate = (dT) => {
				stateTime = 0;
				if (phys.engine.currentRatio >= (oprimalData.optimalRatios - oprimalData.optimalZone))
				{
					// Time in the zone accumulates and is never reset. Example: 0.5 s in the zone,
					// a drop out, then 0.3 s more clears the hint.
					optimelTime += dT;
					if (optimelTime > 0.75f)
					{
						if (tapIcon != null)
						{
							tapIcon.Remove();
							tapIcon = null;
						}
						
						helpUpdate = null;
						window.RemoveInfo();
						infoWindow = null;
						stateTime = 1.75f;
					}
				}
				
				
			};
		}
		
		/// <summary>
		/// Subscribed to onSwitchEnd at inProgress. After a switch into gear index 1, the helper
		/// slows time as the engine nears the optimal shift point. The first time the ratio is at
		/// most 1, it shows the shifting hint and the gearbox control.
		/// </summary>
		private void PlayerFirstGearChanged(DB.Physic.Car.GearBox gbx)
		{
			if (gbx.gearIndex == 1)
			{
				DB.Physic.Car.OptimalSwitchingData optimal = gbx.optimarRatios;
				
				Engine engine = race.members[0].physic.engine;
				World world = race.world;
				
				helpUpdate = (dT) => {
					// Example: optimal 0.8, current 0.7, goodZone 0.2 gives 0.5. The hint shows
					// and timeScale becomes timeCurve at 0.5.
					float ratio = (optimal.optimalRatios - engine.currentRatio) / optimal.goodZone;
					if (ratio <= 1 && infoWindow == null)
					{
						InfoWindow window;
						infoWindow = window = new InfoWindow();
						
						window.SetText(Localization.GetString("training.beginning.shifting"), 0.5f);
						window.SetArrow(ArrowSide.bottom, ArrowPosition.middle);
						window.Style("right:0.151sh;bottom:0.41sh;");
						tapIcon = new Action_Tap().Style("bottom:0.29sh;right:0.495sh;").AppendToRoot() as Action_Tap;
						
						dragInterface.ShowGearbox();
					}
					
					environment.timeScale = timeCurve.Evaluate(ratio);
				};
			}
		}
		
		
		/// <summary>
		/// Called 1 s after the opponent's return animation completes. When dialog_2 ends,
		/// SwitchToCamera runs 1 s later.
		/// </summary>
		private void ShowSecondDialog()
		{
			dialog_2.BindEvents(c => new Timer(1, SwitchToCamera, "Quest_Begin_Career.dialog_N3"), null);
			dialog_2.Start();
			
			MusicManager.Play("race_1", null);
		}
		
		Element shaderPlane;
		
		/// <summary>
		/// A full-screen overlay at z-index 200 animates for 0.5 s and then moves the race to
		/// script_3. script_3 fades this overlay out.
		/// </summary>
		void SwitchToCamera()
		{
			race.raceMap.DidableAmbient();
			shaderPlane = new TexturedRect().Style("color:#0000;width:100%;height:100%;z-index:200;")
				.AppendToRoot().Animate(0.5f, () => {
					race.SetState(RaceState.script_3);
				});
		}
		
		
		/// <summary>
		/// Subscribed to onSwitchStart at inProgress. When a switch starts while gearIndex is 1,
		/// both gearbox handlers unsubscribe, time returns to normal and the helper becomes
		/// StartNitroCheck.
		/// </summary>
		private void PlayerGearChaneStart(DB.Physic.Car.GearBox gbx)
		{
			if (gbx.gearIndex == 1)
			{
				gbx.onSwitchEnd -= PlayerFirstGearChanged;
				gbx.onSwitchStart -= PlayerGearChaneStart;
				
				environment.timeScale = 1;
				
				helpUpdate = StartNitroCheck;
				if (tapIcon != null)
					tapIcon.Remove();
				if (infoWindow != null)
					infoWindow.RemoveInfo();
				infoWindow = null;
			}
		}
		
		
		/// <summary>
		/// Slows time over the 15 m before z = 200 and, the first time the ratio reaches 1 or less,
		/// shows nitro, refills consumables and shows the nitro hint. The ratio is clamped to
		/// 0.02..1. Example: z 190 gives 0.667, z 170 clamps to 1, z 210 clamps to 0.02.
		/// </summary>
		private void StartNitroCheck(float dT)
		{
			float ratio = (200 - race.members[0].physic.position.z) / 15;
			if (ratio <= 1 && !nitroInfoInited)
			{
				nitroInfoInited = true;
				
				dragInterface.ShowNitro();
				race.members[0].physic.engine.onNitroStatusChange += Engine_onNitroStatusChange;
				race.members[0].physic.engine.RestoreConsumables();
				
				InfoWindow window;
				infoWindow = window = new InfoWindow();
				
				window.SetText(Localization.GetString("training.beginning.nitro"), 0.5f);
				window.SetArrow(ArrowSide.bottom, ArrowPosition.begin);
				window.Style("left:0.146sh;bottom:0.5sh;");
				tapIcon = new Action_Tap().Style("bottom:0.407sh;left:0.146sh;").AppendToRoot() as Action_Tap;
			}
			
			if (ratio > 1)
			{
				ratio = 1;
			}
			
			if (ratio < 0.02f)
			{
				ratio = 0.02f;
			}
			environment.timeScale = ratio;
		}
		
		/// <summary>
		/// Starts at 1, so the first logged retry is 1.
		/// </summary>
		int nitroRetrayCount = 1;
		
		/// <summary>
		/// Turning nitro on restores time, ends the helper and removes the hint. Turning it off
		/// with a normal charge still at 0.1 or above nearly freezes time at 0.02, shows the "more"
		/// hint and logs a retry. Below 0.1 the handler unsubscribes and stops prompting.
		/// </summary>
		private void Engine_onNitroStatusChange(bool state)
		{
			if (state)
			{
				environment.timeScale = 1;
				helpUpdate = null;
				if (infoWindow != null)
				{
					tapIcon.Remove();
					infoWindow.RemoveInfo();
					infoWindow = null;
				}
			}
			else
			{
				
				if (race.members[0].physic.engine.nitroNormalCharge < 0.1)
				{
					race.members[0].physic.engine.onNitroStatusChange -= Engine_onNitroStatusChange;
					return;
				}
				
				environment.timeScale = 0.02f;
				InfoWindow window;
				infoWindow = window = new InfoWindow();
				
				window.SetText(Localization.GetString("training.beginning.nitro.more"), 0.5f);
				window.SetArrow(ArrowSide.bottom, ArrowPosition.begin);
				window.Style("left:0.146sh;bottom:0.5sh;");
				tapIcon = new Action_Tap().Style("bottom:0.407sh;left:0.146sh;").AppendToRoot() as Action_Tap;
				
				Metrics.LogEvent("quests", new MetricEventParam("training", new MetricEventParam("begin", new MetricEventParam("nitro.retry", nitroRetrayCount))));
				nitroRetrayCount++;
			}
		}
		
		
		/// <summary>
		/// Cases that take over a state set handled to true before base.RaceStateChanged, which
		/// receives that flag.
		/// </summary>
		public override void RaceStateChanged (RaceState oldState, RaceState newState, bool handled)
		{
			if (!handled)
			{
				switch (newState)
				{
					case RaceState.tireHeatingEnded:
					race.BeginRace();
					handled = true;
					
					MusicManager.Play("race_1", null);
					MusicManager.correntVolume = 0.2f;
					break;
					
					case RaceState.classicStartProcess:
					// Hiding the nitro and gearbox controls is deferred until after the current
					// update.
					LanteTra.Application.ExecuteAfterUpdate(() => {
						dragInterface.HideNitro();
						dragInterface.HideGeatbox();
					});
					break;
					
					case RaceState.startPrepare:
					PositionCarsToStart();
					race.BeginStartProcess();
					handled = true;
					
					ShowTutorial_Start();
					break;
					
					case RaceState.inProgress:
					// The gearbox hooks are added here and removed in PlayerGearChaneStart.
					// beforeSinc keeps the opponent on the scripted offset until script_2.
					DB.Physic.Car.GearBox gbx = race.members[0].physic.gearBox;
					gbx.onSwitchEnd += PlayerFirstGearChanged;
					gbx.onSwitchStart += PlayerGearChaneStart;
					
					environment.world.beforeSinc += worldBeforeSinch;
					break;
					
					case RaceState.script_2:
					MusicManager.Disable(false);
					GameMetaData.milestones.Reach("TrainRace.RaceEnded");
					
					// Unhooking the offset lets the return animations move the opponent freely.
					environment.world.beforeSinc -= worldBeforeSinch;
					
					//reload animations
					enemyAnimation = SerializedAnimator.ParseJSON(Json.Parse(Resources.Load<TextAsset>("car_animation/region1/quest/beginCareer.return.enemy").text) as Dictionary<string, object>);
					playerAnimation = SerializedAnimator.ParseJSON(Json.Parse(Resources.Load<TextAsset>("car_animation/region1/quest/beginCareer.return.player").text) as Dictionary<string, object>);
					
					race.members[0].car.animator = playerAnimation;
					race.members[1].car.animator = enemyAnimation;
					
					race.members[0].car.physic.LockRotation(false);
					race.members[1].car.physic.LockRotation(false);
					
					//stop
					race.members[0].physic.control.throttle = 0;
					race.members[1].physic.control.throttle = 0;
					
					// Both return animations are held at sample 1 until the 0.5 s timer plays them
					// and fades out the black overlay made in Update.
					playerAnimation.Sample(1);
					playerAnimation.Pause();
					enemyAnimation.Sample(1);
					enemyAnimation.Pause();
					
					//prewarm phys
					race.members[0].car.physic.Prewarm(150);
					race.members[1].car.physic.Prewarm(150);
					
					playerAnimation.eventProcessing += SerializedAnimator.RemoveAfterComplite;
					enemyAnimation.eventProcessing += SerializedAnimator.RemoveAfterComplite;
					
					environment.cameraController = scriptCamera;
					
					new Timer(0.5f, () => {
						playerAnimation.Play();
						enemyAnimation.Play();
						
						shaderPlane.FadeRemove(0.3f);
					}, "Quest_Begin_Career.script_2");
					
					// "__complite__" from the opponent's return animation leads, 1 s later, to the
					// second dialog.
					enemyAnimation.eventProcessing += (a, l) => {
						if (l == "__complite__")
						{
							new Timer(1, ShowSecondDialog, "Quest_Begin_Career.script_2complited");
						}
					};
					break;
					
					case RaceState.script_3:
					// A fixed security-camera viewpoint near the finish, with near-frozen world
					// time (0.01) and map slow motion (0.1).
					scriptCamera.cameraPosition = new Vector3(10.18f, 5.24f, 406.36f);
					scriptCamera.cameraRotation = Quaternion.Euler(25.8f, 246.5f, 3.4f);
					scriptCamera.fov = 36;
					
					shaderPlane.FadeRemove(0.3f);
					race.raceMap.SetSlowmotion(0.1f);
					environment.timeScale = 0.01f;
					
					cameraEffect = environment.GetCamera().goCamera.AddComponent<SecureCamera>();
					CreateSecureCameraGUI();
					
					// Member 0 is placed at z 399 at 60 and member 1 at z 398.7 at 62, each on its
					// own path point, so the opponent starts 0.3 behind but faster.
					for (int i = 0; i < 2; i++)
					{
						DB.Physic.Car.CarPhysic phys = race.members[i].physic;
						phys.LockRotation(true);
						
						phys.position = race.raceMap.GetPathPoint(i, 0).position;
						if (i == 0)
							phys.position.z = 399;
						else
							phys.position.z = 398.7f;
						phys.Prewarm(40);
						
						if (i == 0)
							phys.velocity.z = 60;
						else
							phys.velocity.z = 62;
					}
					
					
					
					// dialog_3 opens after a 6 s timer, and closing it calls Complite.
					new Timer(6, () => {
						dialog_3.BindEvents(Complite, null).Start();
					}, "Quest_Begin_Career.script_3");
					
					break;
				}
			}
			
			base.RaceStateChanged(oldState, newState, handled);
		}
		
		/// <summary>
		/// Runs before each world sync during inProgress. Example: if the curve gives 1.5 at the
		/// player's z of 300, the opponent is placed at 301.5.
		/// </summary>
		private void worldBeforeSinch()
		{
			float offset = offsetByProgress.Evaluate((race.members[0].physic.position.z));
			race.members[1].physic.position.z = race.members[0].physic.position.z + offset;
		}
		
		SecureCamera cameraEffect;
		
		bool nitroInfoInited;
		
		Element secureCamGUI;
		
		/// <summary>
		/// Builds the security-camera overlay from quest_1 atlas sprites. Corner frames reuse
		/// camera_rect, mirrored with FlopU/FlopV. The timeline slider moves over 12 s.
		/// </summary>
		private void CreateSecureCameraGUI()
		{
			secureCamGUI = new LanteTra.UI.Rect().Style("width:100%;height:100%;").AppendToRoot();
			
			Atlas atlas = Atlas.Get("quest_1");
			
			AtlasSprite rect = atlas["camera_rect"];
			
			new TexturedRect().SetSprite(rect, SpriteSetMode.textureAndSize).Style("top:0.1513sh;left:0.1657sh;")
				.AppendTo(secureCamGUI);
			new TexturedRect().SetSprite(rect.FlopU(), SpriteSetMode.textureAndSize).Style("top:0.1513sh;right:0.1657sh;")
				.AppendTo(secureCamGUI);
			new TexturedRect().SetSprite(rect.FlopV(), SpriteSetMode.textureAndSize).Style("bottom:0.1986sh;right:0.1657sh;")
				.AppendTo(secureCamGUI);
			new TexturedRect().SetSprite(rect.FlopU(), SpriteSetMode.textureAndSize).Style("bottom:0.1986sh;left:0.1657sh;")
				.AppendTo(secureCamGUI);
			
			new TexturedRect().SetSprite(atlas["camera_splitter"], SpriteSetMode.textureAndSize).Style("top:0.1118sh;left:0px;width:100%;")
				.AppendTo(secureCamGUI);
			new TexturedRect().SetSprite(atlas["camera_name"], SpriteSetMode.textureAndSize).Style("top:0.0302sh;left:0.0460sh;")
				.AppendTo(secureCamGUI);
			new TexturedRect().SetSprite(atlas["camera_data"], SpriteSetMode.textureAndSize).Style("top:0.0302sh;right:0.046sh;")
				.AppendTo(secureCamGUI);
			new TexturedRect().SetSprite(atlas["camera_control"], SpriteSetMode.textureAndSize).Style("bottom:0.0246sh;center:0px;")
				.AppendTo(secureCamGUI);
				
			Element timeLine = new TexturedRect().SetSprite(atlas["camera_timeline"], SpriteSetMode.textureAndSize).Style("bottom:0.1434sh;left:0px;width:100%;pixel-correction:0,0.3,0,0.3#sh;")
				.AppendTo(secureCamGUI);
			new TexturedRect().SetSprite(atlas["camera_timeline_slider"], SpriteSetMode.textureAndSize).Style("middle:0px;left:0.15sh;")
				.SetOuter(true).Animate(12, new Animations.Left(0.7f))
				.AppendTo(timeLine);
			
			new TexturedRect().SetSprite(atlas["camera_time"], SpriteSetMode.textureAndSize).Style("bottom:0.1144sh;right:0.1710sh;")
				.AppendTo(secureCamGUI);
			
		}
		
		/// <summary>
		/// script_1 pins the scenery cars each frame, script_2 aims the scripted camera, and
		/// inProgress triggers the camera flash and the end-of-race fade.
		/// </summary>
		public override void Update (float dT)
		{
			base.Update (dT);
			if (helpUpdate != null)
			helpUpdate(dT);
			
			switch (race.state)
			{
				case RaceState.script_1:
				if (cars != null)
				{
					for (int i = 0; i < cars.Length; i++)
					{
						CarPhysic t = cars[i].physic;
						Vector3 carPosition = t.position;
						Vector3 cPos2 = carsPosition[i];
						
						// Only x/z and yaw are overwritten; physics keeps y and the other rotation
						// axes. rotationInv is recomputed to match.
						carPosition.x = cPos2.x;
						carPosition.z = cPos2.z;
						t.position = carPosition;
						
						Vector3 carRotation = t.rotation.eulerAngles;
						carRotation.y = carsRotation[i];
						t.rotation = Quaternion.Euler(carRotation);
						
						t.rotationInv = Quaternion.Inverse(t.rotation);
					}
				}
				break;
				
				case RaceState.script_2:
				
				scriptCamera.cameraPosition = new Vector3(-17.85f, 1.5f, -64.15f);
				
				// Aims at a point 2 units forward of the player's mass center in its local space.
				scriptCamera.cameraRotation = Quaternion.LookRotation(race.members[0].car.massCenterTransform.TransformPoint(new Vector3(0, 0, 2))
					- scriptCamera.cameraPosition);
				break;
				
				case RaceState.inProgress:
				
				// cameraShot makes the flash fire once when the player passes z 401.
				if (!cameraShot && race.members[0].physic.position.z > 401)
				{
					cameraShot = true;
					new TexturedRect().SetSprite(Atlas.Get("quest_1")["camera_flash"], SpriteSetMode.textureOnly)
						.Style("color:#fff0;width:100%;height:100%;z-index:200;")
						.AppendToRoot().FadeIn(0.15f).FadeRemove(0.25f);
				}
				
				// shaderPlane is still null here because SwitchToCamera assigns it only after
				// script_2, so this fade to black starts once past z 420. After 0.5 s it resets
				// both cars, drops the bots, enters script_2 and disables user control.
				if (shaderPlane == null && race.members[0].physic.position.z > 420)
				{
					shaderPlane = new TexturedRect().Style("color:#0000;width:100%;height:100%;z-index:200;")
					.AppendToRoot().Animate(0.5f, () => {
						RemoveDragInterface();
						race.members[0].physic.Reset();
						race.members[1].physic.Reset();
						
						race.bots = null;
						race.SetState(RaceState.script_2);
						race.enableUserControl = false;
					}, new Animations.Color(Color.black));
				}
				break;
				
				case RaceState.script_3:
				
				break;
			}
		}
		
		private bool cameraShot;
		
		/// <summary>
		/// The dialog result code is ignored. The race and scene are removed, the environment is
		/// popped and the activity is told the race ended with true.
		/// </summary>
		private void Complite(int code)
		{
			GameMetaData.milestones.Reach("TrainRace.Complited");
			Metrics.LogEvent("quests", new MetricEventParam("training", new MetricEventParam("begin", "complited")));
			
			environment.RemoveRace();
			environment.RemoveScene(true);
			
			LanteTra.Environment.PopEnvironment();
			
			quest_race.activity.RaceEnded(true);
		}
		
		/// <summary>
		/// The scenery cars are not race members, so they are removed here along with the quest_1
		/// atlas lock taken in LoadResource.
		/// </summary>
		public override void Remove ()
		{
			base.Remove ();
			
			for (int i = 0; i < cars.Length; i++)
			{
				var c = cars[i];
				c.Remove();
			}
			
			Atlas.UnlockTemporary("quest_1");
		}
	}
}
