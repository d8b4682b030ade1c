/*
 * Runs a two-car drag race in its classic, expert and rolling-start modes. It reacts to race state
 * changes and drives a per-frame countdown in Update. EnteryPoint starts tire heating or the race.
 * startPrepare plays the start animation, and its completion calls BeginStartProcess. The
 * start-process states place the cars and build the interface, and the countdown then sets
 * inProgress. That hook records reaction times, and subclasses call StandartDragWinCheck each
 * frame until ended runs DefaultRaceEnd. Member 0 is treated as the player and member 1 as the
 * opponent. stateTime is reset at each phase boundary so the timers measure from that point.
 */
using System;
using System.Collections.Generic;
using DB.Race.Drag;
using DB.Environments;
using DB.Cars;
using DB.Race.Bots.Drag;
using LanteTra;
using DB.Physic.Car;
using UnityEngine;
using DB.GUI.Cameras;
using DB.Race.Bots;
using DB.GUI.Race;
using DB.GUI.Race.RaceEnded;
using DB.Physic.Car.Modificators;
using LanteTra.UI;
using DB.Events;
using LanteTra.DataProcess;
using DB.Physic;
using Animator = DB.Cars.Animator.Animator;
using SerializedAnimator = DB.Cars.Animator.SerializedAnimator;

namespace DB.Race.Scripts.Drag
{
	public class Drag_Base : Script
	{
		/// <summary>
		/// Built once by CreateDragInterface; later calls reset its controllers instead of creating
		/// a second one.
		/// </summary>
		protected 		RaceProcess_Drag 	dragInterface;

		protected		DB.Race.Drag.Drag_Base	drag_race;
		protected 		Swoosh				swoosh;
		protected 		GUI.Cameras.Handled cameraController;

		/// <summary>
		/// Constant forward speed held by both cars during the rolling-start run-up, in the same
		/// units as physic.velocity.z.
		/// </summary>
		private const float rollonStartVelocity = 5.5555f;
		
		/// <summary>
		/// Copied from the race at construction; a car finishes when its position.z passes this
		/// value.
		/// </summary>
		public readonly float raceDistance;
		
		/// <summary>
		/// Start-line z of each member, captured in rollonStartProcess; Update drives the cars
		/// toward it and RolloutCheck measures rollout from it.
		/// </summary>
		private float[] rollonStartPosition;
		/// <summary>
		/// Run-up duration, random in 2.5–2.9. Cars are pushed back by rollonStartVelocity times
		/// this, so they reach the line as the countdown ends. For example, 2.7 gives a push-back
		/// of about 15.0.
		/// </summary>
		private float rollonStartingTime;
		/// <summary>
		/// Applied to member 0 every inProgress frame: 1 in classic and expert, 0 in rollon until
		/// EndRollonLaunch opens it.
		/// </summary>
		private float playerThrottle;
		private CameraAnimation currentCameraAnimation;
		protected GUI.Tutorial.InfoWindow launchHelpWindow;
		protected GUI.Tutorial.Action_Tap launchHelpTap;

		public Drag_Base (DB.Race.Drag.Drag_Base race):base (race){
			this.drag_race = race;
			this.raceDistance = race.raceDistance;
		}

		/// <summary>
		/// In both branches, SwitchToStarting is delayed by 0.6 s after the interface is created or
		/// reset.
		/// </summary>
		protected void CreateDragInterface ()
		{
			if (this.dragInterface == null) {
				this.dragInterface = new GUI.Race.RaceProcess_Drag (this.drag_race);
				new Timer(0.6f,()=>{
					this.dragInterface.SwitchToStarting ();
				},"Drag_Base.CreateDragInterface_N1");
			} else {
				this.dragInterface.ResetControllers ();
				new Timer(0.6f,()=>{
					this.dragInterface.SwitchToStarting ();
				},"Drag_Base.CreateDragInterface_N2");
			}
		}
		
		/// <summary>
		/// Classic and expert heat the tires first; tireHeatingEnded then calls BeginRace. Rollon
		/// begins the race directly.
		/// </summary>
		public override void EnteryPoint ()
		{
			base.EnteryPoint();
			StartEffectSystem();
			switch(drag_race.mode){
				case DragRaceMode.classic:
				case DragRaceMode.expert:
					drag_race.StartHeating();
					break;
				case DragRaceMode.rollon:
					drag_race.BeginRace();
					break;
			}
		}

		/// <summary>
		/// Indexes members 0 and 1 directly, so both must be registered before this runs.
		/// </summary>
		public void StartEffectSystem ()
		{
			race.members [0].car.effectSystem.Start (environment);
			race.members [1].car.effectSystem.Start (environment);
		}

		protected void RemoveDragInterface ()
		{
			dragInterface.Remove ();
		}
		
		protected void SwitchInterfaceToRace ()
		{
			dragInterface.SwitchToRace ();
		}
		
		protected void SwitchInterfaceToFalstart ()
		{
			dragInterface.SwitchToFalseStart ();
		}
		
		/// <summary>
		/// Lets a tap skip the start animation. Gives each member the animator at its own index in
		/// the set, so set.cars needs one entry per member. Each physic is reset and prewarmed
		/// before the animator drives it.
		/// </summary>
		protected void StartPreparing ()
		{
			environment.gui.rootNode.OnTap (SkipStartAnimation);
			AnimationSet set = race.raceMap.GetStartAnimation ();
			for(int i=0;i<race.members.Length;i++){
				Animator animator = set.cars[i];
				RaceMember member=race.members[i];
				CarPhysic physic = member.physic;
				physic.control.throttle = 0f;
				physic.Reset ();
				physic.Prewarm (150);
				member.car.animator = animator; 
				PathPoint point = race.raceMap.GetPathPoint (i, 0.0f);
				// Relative tracks are shifted to the lane's x and back by the z of suspension
				// point 2, matching where PositionCarsToStart later places the car.
				if(set.relativeTrack){
					animator.animationOffset = new Vector3 (point.position.x, 0.0f, - physic.suspensionPhysic [2].basePoint.z);
				}
				animator.Play ();
			}
			if (cameraController == null) {
				this.cameraController = new GUI.Cameras.Handled ("drag.startAnimation");
			}
			// Only one start camera animation stays live, so its completion handler cannot fire
			// twice.
			if (currentCameraAnimation != null) {
				currentCameraAnimation.Remove ();
			}
			race.environment.cameraController = cameraController;
			currentCameraAnimation = set.camera.Prepare (environment,race.world).SetCameraController (cameraController).Play ();
			// On completion, the tap binding and the animators are removed before
			// BeginStartProcess, so physics drive the cars again.
			currentCameraAnimation.eventProcessing += delegate (string e) {
				switch (e) {
				case "__complite__":
					environment.gui.rootNode.OnTap_Remove (SkipStartAnimation);
					for (int i=0; i<race.members.Length; i++) {
						RaceMember member = race.members [i];
						member.car.animator = null;
					}
					BeginStartProcess ();
					break;
				}
			};
			currentCameraAnimation.eventProcessing += CameraAnimation.DefaultCameraEvents;
		}
		
		/// <summary>
		/// Forces the camera animation to complete, which runs the "__complite__" handler exactly
		/// as a natural finish would.
		/// </summary>
		private void SkipStartAnimation (Element s,LanteTra.UI.Event evnt){
			currentCameraAnimation.Complite ();
		}
		
		/// <summary>
		/// Zeroes stateTime so the countdown timers in Update start from the beginning of the start
		/// phase.
		/// </summary>
		public void BeginStartProcess ()
		{
			stateTime=0.0f;
			race.BeginStartProcess ();
		}
		
		/// <summary>
		/// Each car lands on its lane at height 0.5, with suspension point 2 at z = 0. Velocities,
		/// throttle and gearbox are cleared, and body rotation is locked while the wheels are left
		/// free.
		/// </summary>
		protected void PositionCarsToStart ()
		{
			race.enableSteering = false;
			for(int i=0;i<race.members.Length;i++){
				PathPoint point=race.raceMap.GetPathPoint(i,0.0f);
				CarPhysic physic=race.members[i].physic;
				physic.position = new Vector3 (point.position.x,0.5f,-physic.suspensionPhysic[2].basePoint.z);
				physic.velocity = Vector3.zero;
				physic.angularVelocity = Vector3.zero;
				physic.control.throttle = 0f;
				physic.gearBox.Reset();
				physic.LockRotation(true);
				physic.LockWheelsRotation(false);
				physic.Prewarm(30);
			}
		}

		/// <summary>
		/// Subscribed to gear-switch ends at inProgress. A negative reaction means not yet
		/// recorded, so only the first switch sets it. A random fraction of one timestep is added
		/// so the value is not snapped to physics steps.
		/// </summary>
		private void ClassicReactionCheck (GearBox gbx,RaceMember member){
			ProgressState progress=member.progress;
			if (progress.reaction < 0.0f) {
				progress.reaction = stateTime + race.world.updateCycleOffset + UnityEngine.Random.value * race.world.timeStep;
			}
		}

		/// <summary>
		/// Like ClassicReactionCheck, but the player's first recorded reaction also triggers the
		/// race's expert starting check.
		/// </summary>
		private void ExpertReactionCheck (GearBox gbx,RaceMember member){
			ProgressState progress=member.progress;
			if (progress.reaction < 0.0f) {
				progress.reaction = stateTime + race.world.updateCycleOffset + UnityEngine.Random.value * race.world.timeStep;
				if(member.index == 0){
					drag_race.CheckExpertStarting();
				}
			}
		}
		
		/// <summary>
		/// Subscribed to throttle events in rollon mode and ignored outside inProgress. The first
		/// call stores the reaction time and the rollout: the distance the car has moved past its
		/// captured start line.
		/// </summary>
		private void RolloutCheck (bool gbx,RaceMember member){
			if (drag_race.state != RaceState.inProgress) {
				return;
			}
			ProgressState progress=member.progress;
			if (progress.rollout < 0.0f) {
				progress.reaction = stateTime + race.world.updateCycleOffset + UnityEngine.Random.value * race.world.timeStep;
				progress.rollout = member.physic.position.z-rollonStartPosition[member.index];
				if(member.index == 0){
					drag_race.CheckRolloutStarting();
				}
			}
		}

		/// <summary>
		/// Only members 0 and 1 are checked, and null slots are skipped.
		/// </summary>
		protected void CheckDragProgress ()
		{
			for(int i=0;i<2;i++){
				RaceMember member = race.members[i];
				if (member == null) {
					continue;
				}
				CarPhysic physic=member.physic;
				ProgressState progress=member.progress;
				// to100 is stamped once, when forward velocity first exceeds the threshold, with
				// ±0.0075 s of jitter.
				if(physic.velocity.z > 27.7777f && progress.to100 < 0.0f){
					progress.to100 = stateTime + UnityEngine.Random.Range (-0.0075f,0.0075f);
				}
				Vector3 position = physic.position;
				// The frame time is pulled back to the moment of crossing. For example, with
				// raceDistance 400, z 401.2 and velocity 40, distoff is -1.2, giving -0.03 s, so
				// raceTime = stateTime - 0.03.
				if(position.z > raceDistance && !member.progress.raceEnded){
					member.progress.raceEnded = true;
					float distoff = raceDistance - position.z;
					float distoffSec = distoff/member.physic.velocity.z;
					member.progress.raceTime = stateTime + distoffSec;
					member.progress.speed = physic.velocity.z;
				}
			}
		}
		
		/// <summary>
		/// Acts only once the player has finished. An unfinished opponent's time is projected
		/// forward from its current speed. For example, at z 390 of 400 with velocity 35, it gets
		/// stateTime + 0.2857.
		/// </summary>
		protected void StandartDragWinCheck (Action playerEndAction){
			if (race.members [0].progress.raceEnded) {
				if (!race.members [1].progress.raceEnded) {
					float distoff = raceDistance - race.members [1].physic.position.z;
					float distoffSec = distoff/race.members [1].physic.velocity.z;
					race.members [1].progress.raceTime = stateTime+distoffSec;
				}
				playerEndAction.Invoke ();
			}
		}
		
		/// <summary>
		/// The player wins only with a strictly lower time, so a tie counts as a loss.
		/// </summary>
		protected void StandartDragWinAction (){
			if (race.members [0].progress.raceTime < race.members [1].progress.raceTime) {
				LanteTra.UI.SoundManager.PlayIntarface("race.race_win");
				race.members [0].progress.winner = true;
			}else{
				LanteTra.UI.SoundManager.PlayIntarface("race.race_lose");
				race.members [0].progress.winner = false;
			}
			race.EndRace (race.members [0].progress.winner);
			LanteTra.UI.MusicManager.Disable (true);
		}

		/// <summary>
		/// In expert mode, the player car is switched back from cockpit to body view.
		/// </summary>
		protected void DefaultRaceEnd ()
		{
			RemoveDragInterface ();
			if(drag_race.mode == DragRaceMode.expert){
				race.members[0].car.SwitchToBody ();
			}
			// Unless the race was lost to a second false start, an ending car and camera animation
			// plays at the finish line. Both are offset by raceDistance, and the results appear
			// when the camera animation completes. Otherwise the results appear at once.
			if (falstartState != FolstartState.falstartLose) {
				SerializedAnimator animator = SerializedAnimator.ParseJSON (Json.Parse (Resources.Load<TextAsset> ("car_animation/raceEnding/v1").text) as Dictionary<string,object>);
				RaceMember member = race.members [0];
				CarPhysic physic = member.physic;
				physic.control.throttle = 0f;
				physic.Reset ();
				physic.Prewarm (150);
				member.car.animator = animator;
				PathPoint point = race.raceMap.GetPathPoint (0, raceDistance);
				animator.animationOffset = new Vector3 (point.position.x, 0.0f, - physic.suspensionPhysic [2].basePoint.z + raceDistance);
				animator.Play ();
				if (cameraController == null) {
					this.cameraController = new GUI.Cameras.Handled ("drag.raceEnding");
				}
				if (currentCameraAnimation != null) {
					currentCameraAnimation.Remove ();
				}
				race.environment.cameraController = cameraController;
				currentCameraAnimation = CameraAnimation.ParseJSON (Json.Parse (Resources.Load<TextAsset> ("camera_animation/raceEnding/v1").text) as Dictionary<string,object>).Prepare (environment,race.world).SetCameraController (cameraController).Play ();
				currentCameraAnimation.targetPosition.relativeOffset = new Vector3 (point.position.x , 0.0f, point.position.z);
				currentCameraAnimation.cameraPosition.relativeOffset = new Vector3 (point.position.x , 0.0f, point.position.z);
				currentCameraAnimation.eventProcessing += delegate (string e) {
					switch (e) {
					case "__complite__":
						CreateComplitedGUI ();
						break;
					}
				};
			} else {
				race.environment.cameraController = cameraController;
				CreateComplitedGUI ();
			}
		}

		/// <summary>
		/// Results are created from the race before the scene and the race are removed.
		/// </summary>
		private void CreateComplitedGUI ()
		{
			new RaceResults (race);
			environment.RemoveScene (true);
			environment.RemoveRace ();
		}
		
		/// <summary>
		/// If a subclass has already handled the change, it goes straight to the base class.
		/// Otherwise the cases below run, and those that set handled pass true on to the base.
		/// </summary>
		public override void RaceStateChanged (RaceState oldState,RaceState newState,bool handled){
			RaceMember[] members = race.members;
			if (handled) {
				base.RaceStateChanged (oldState,newState,handled);
				return;
			}
			switch(newState){
			case RaceState.tireHeatingEnded:
				race.BeginRace ();
				handled = true;
				break;
			case RaceState.startPrepare:
				StartPreparing ();
				handled = true;
				break;
			// Time is slowed to 0.03 until the player launches; BeginRollonLaunch raises it, and
			// LaunchHelpInit tests for it. Each car's line position is stored, then the car is
			// moved back along the run-up at the run-up speed in a higher gear.
			case RaceState.rollonStartProcess:
				PositionCarsToStart ();
				CreateDragInterface ();
				CreateSwoosh ();
				StateTransitionFade ();
				race.environment.cameraController = new CarFallow (race,race.members [0].physic);
				handled = true;
				race.enableUserControl = true;
				race.environment.timeScale = 0.03f;
				LaunchHelpInit ();
				rollonStartingTime = UnityEngine.Random.Range (2.5f, 2.9f);
				rollonStartPosition = new float[2];
				for(int i=0;i<2;i++){
					RaceMember mem = members[i];
					if (mem != null) {
						rollonStartPosition[i] = mem.physic.position.z;
						mem.physic.velocity.z = rollonStartVelocity;
						mem.physic.position.z -= rollonStartVelocity * rollonStartingTime;
						mem.physic.gearBox.ChangeUp (true);
						// Only the opponent gets a random reaction delay of 0.03–0.19 s.
						// StartTimingProcessing receives it by ref before it becomes a modifier.
						if (i > 0) {
							float reactTime = UnityEngine.Random.Range (0.03f, 0.19f);
							mem.StartTimingProcessing (ref reactTime);
							mem.physic.AddModificator (new RollonStartTime (reactTime));
						}
					}
				}
				break;
			case RaceState.classicStartProcess:
				PositionCarsToStart ();
				CreateDragInterface ();
				// Expert mode drives from a cockpit camera; classic uses a follow camera with the
				// body view.
				if(drag_race.mode == DragRaceMode.expert){
					race.environment.cameraController = new GUI.Cameras.Race.Cocpit.CarCockpit (race,race.members [0].physic);
					race.members[0].car.SwitchToCockpit ();
				}else{
					race.environment.cameraController = new CarFallow (race,race.members [0].physic);
					race.members[0].car.SwitchToBody ();
				}
				CreateSwoosh ();
				StateTransitionFade ();
				handled = true;
				race.enableUserControl = true;
				break;
			case RaceState.inProgress:
				// Each member is declared inside its loop, so every delegate captures its own
				// member.
				switch(drag_race.mode){
					// Both cars get a random start delay of 0.1–0.25 s, and their reaction is
					// recorded on the first gear switch.
					case DragRaceMode.classic:
						SwitchInterfaceToRace();
						playerThrottle = 1.0f;
						for(int i=0;i<members.Length;i++){
							RaceMember member=members[i];
							if(member != null){
								float reactTime = UnityEngine.Random.Range(0.1f,0.25f);
								member.StartTimingProcessing (ref reactTime);
								member.physic.AddModificator(new DragStartTime(reactTime));
								member.physic.gearBox.onSwitchEnd += delegate(GearBox gbx){
									ClassicReactionCheck (gbx,member);
								};
							}
						}
						break;
					// The player gets no start delay because the launch is manual. The opponent
					// gets the same random delay as in classic mode.
					case DragRaceMode.expert:
						playerThrottle = 1.0f;
						for(int i=0;i<members.Length;i++){
							RaceMember member=members[i];
							if(member != null){
								if(i == 0){
									member.physic.gearBox.onSwitchEnd += delegate(GearBox gbx){
									ExpertReactionCheck (gbx,member);
								};
								}else{
									float reactTime = UnityEngine.Random.Range(0.1f,0.25f);
									member.StartTimingProcessing (ref reactTime);
									member.physic.AddModificator(new DragStartTime(reactTime));
									member.physic.gearBox.onSwitchEnd += delegate(GearBox gbx){
									ExpertReactionCheck (gbx,member);
								};
								}
							}
						}
						break;
					// Throttle stays closed until EndRollonLaunch, and reactions are recorded from
					// throttle events.
					case DragRaceMode.rollon:
						playerThrottle = 0.0f;
						for(int i=0;i<members.Length;i++){
							RaceMember member=members[i];
							if(member != null){
								member.physic.engine.onThrottling += delegate(bool opened){
									RolloutCheck (opened,member);
								};
							}
						}
						break;
				}
				break;
			// The events manager, the activity and each clone parent are notified of the result
			// before the ending sequence starts.
			case RaceState.ended:
				DB.Events.Manager.Race_Ended(race,player.progress);
				activity.RaceEnded(player.progress.winner);
				for(int i=0;i<members.Length;i++){
					RaceMember member=members [i];
					if (member != null && member.car.cloneParent != null) {
						member.car.cloneParent.OnActovityEnded (activity, member.progress);
					}
				}
				DefaultRaceEnd ();
				break;
			}
			base.RaceStateChanged (oldState,newState,handled);
		}

		/// <summary>
		/// Each timer shows help only if the player still has not launched after the delay. Rollon
		/// tests timeScale below 0.04 because launching raises it to at least 0.05.
		/// </summary>
		protected virtual void LaunchHelpInit ()
		{
			switch(drag_race.mode){
				case DragRaceMode.expert:
					new Timer(2.0f,()=>{
						if (race.state == RaceState.classicStartProcess && race.semophoreState == SemophoreState.waitLaunch) {
							ShowLaunchHelp ();
						}
					},"Drag_Base.ExpertLaunchHelpInit");
					break;
				case DragRaceMode.rollon:
					new Timer(2.5f,()=>{
						if (race.state == RaceState.rollonStartProcess && race.environment.timeScale < 0.04f) {
							ShowLaunchHelp ();
						}
					},"Drag_Base.ExpertLaunchHelpInit");
					break;
			}
		}
		
		/// <summary>
		/// Any earlier help window and tap marker are removed first, so repeated calls never stack
		/// them.
		/// </summary>
		protected void ShowLaunchHelp (){
			if (launchHelpWindow != null) {
				launchHelpWindow.Remove ();
			}
			if (launchHelpTap != null) {
				launchHelpTap.Remove ();
			}
			GUI.Tutorial.InfoWindow wnd = new GUI.Tutorial.InfoWindow ();
			launchHelpWindow = wnd;
			wnd.SetText (Localization.GetString ("training.firstExpert.holdLaunch"),0.9f);
			wnd.SetArrow (GUI.Tutorial.ArrowSide.left,GUI.Tutorial.ArrowPosition.middle)
				.StartArrawAnimation ();
			wnd.Style ("left:0.50sh;bottom:0.29sh;");
			GUI.Tutorial.Action_Tap tap = new GUI.Tutorial.Action_Tap ();
			launchHelpTap = tap.Style ("left:0.17sh;bottom:0.43sh;").AppendToRoot () as GUI.Tutorial.Action_Tap;
		}
		
		/// <summary>
		/// Valid only while the semaphore waits for launch. It resumes the countdown at ready_1
		/// with stateTime zeroed, and gives the player a launch-control modifier. It returns false
		/// at any other time.
		/// </summary>
		public bool BeginExpertLaunch (){
			if (race.semophoreState == SemophoreState.waitLaunch) {
				if (launchHelpWindow != null) {
					launchHelpWindow.Remove ();
					launchHelpWindow = null;
					launchHelpTap.Remove ();
					launchHelpTap=null;
				}
				race.semophoreState = SemophoreState.ready_1;
				stateTime = 0.0f;
				race.members [0].physic.AddModificator (new LaunchControll ());
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Moves from none to oneFS on the first false start, then to falstartLose on the second,
		/// which ends the race as a loss.
		/// </summary>
		private 		FolstartState	falstartState = FolstartState.none;
		public void ResetFalstart (){
			falstartState = FolstartState.none;
		}
		/// <summary>
		/// A release during classicStartProcess is a false start. Folstart state and a zeroed
		/// stateTime make Update rev the engine for one second. The first false start fades to
		/// black and restarts; the second ends the race as a loss.
		/// </summary>
		public void EndExpertLaunch (){
			race.members [0].physic.gearBox.ChangeUp (true);
			switch (race.state) {
			case RaceState.classicStartProcess:
				SwitchInterfaceToFalstart();
				race.semophoreState = SemophoreState.folstart;
				race.SetState (RaceState.folstart);
				stateTime=0f;
				ActionSequence seq = new ActionSequence (3);
				Element r = null;
				if(falstartState == FolstartState.oneFS){
					seq.Add (2.1f,delegate{
						race.members [0].progress.winner = false;
						falstartState = FolstartState.falstartLose;
						race.EndRace (false);	
					});
				}else{
					falstartState = FolstartState.oneFS;
					seq.Add (1.5f,delegate{
						r = new TexturedRect ()
							.Style ("width:100%;height:100%;color:#0000;z-index:50;")
							.Animate (1.15f,new LanteTra.UI.Animations.Color (new Color (0f, 0f, 0f, 1f)))
							.AppendToRoot ();
					}).Add (1.25f,delegate{
						RestartAfterFS();
						r.FadeRemove (0.2f);
					});
				}
				break;
			// A release after the green light only shifts up and shows the race interface.
			case RaceState.inProgress:
				SwitchInterfaceToRace();
				race.members[0].physic.gearBox.ChangeUp(true);
				break;
			}
		}
		
		/// <summary>
		/// falstartState is left at oneFS, so another false start after this restart loses the
		/// race.
		/// </summary>
		private void RestartAfterFS(){
			race.ResetmembersState ();
			BeginStartProcess ();
		}
		
		/// <summary>
		/// Removes any launch help, then ramps timeScale from 0.05 to 1 over 0.3. It always returns
		/// true.
		/// </summary>
		public bool BeginRollonLaunch (){
			if (launchHelpWindow != null) {
				launchHelpWindow.Remove ();
				launchHelpWindow = null;
				launchHelpTap.Remove ();
				launchHelpTap = null;
			}
			race.environment.timeScale = 0.05f;
			new ProgressRoutine ((float p)=>{
				race.environment.timeScale = Mathf.Lerp (0.05f,1.0f,p);
			},0.3f).Start ();
			return true;
		}
		
		/// <summary>
		/// Opens the throttle. If the run-up countdown has not yet reached go, the release is
		/// handled as a false start with the same one-retry rule as EndExpertLaunch.
		/// </summary>
		public void EndRollonLaunch (){
			SwitchInterfaceToRace ();
			playerThrottle = 1.0f;
			switch(race.state){
				case RaceState.rollonStartProcess:
					SwitchInterfaceToFalstart();
					race.SetState (RaceState.folstart);
					race.semophoreState = SemophoreState.folstart;
					stateTime=0f;
					ActionSequence seq = new ActionSequence (3);
					Element r = null;
					if(falstartState == FolstartState.oneFS){
						seq.Add (2.1f,()=>{
							race.members [0].progress.winner = false;
							falstartState = FolstartState.falstartLose;
							race.EndRace (false);	
						});
					}else{
						falstartState = FolstartState.oneFS;
						seq.Add (1.5f,()=>{
							r = new TexturedRect ()
								.Style ("width:100%;height:100%;color:#0000;z-index:50;")
								.Animate (1.15f,new LanteTra.UI.Animations.Color (new Color (0f, 0f, 0f, 1f)))
								.AppendToRoot ();
						}).Add (1.25f,()=>{
							RestartAfterFS();
							r.FadeRemove (0.2f);
						});
					}
					break;
				case RaceState.inProgress:
					SwitchInterfaceToRace();
					break;
			}
		}

		/// <summary>
		/// Created once and bound to the player's physic; Update advances it each inProgress frame.
		/// </summary>
		private void CreateSwoosh ()
		{
			if (swoosh == null) {
				swoosh = new Swoosh (race.members[0].physic);
			}
		}
		
		/// <summary>
		/// A full-screen black overlay fades to transparent over one second and then removes
		/// itself.
		/// </summary>
		private void StateTransitionFade ()
		{
			Element r = null;
			r = new TexturedRect ()
				.Style ("width:100%;height:100%;color:#000;z-index:50;")
				.Animate (1.0f,()=>{
					r.Remove();
				},new LanteTra.UI.Animations.Color (new Color (0f, 0f, 0f, 0f)))
				.AppendToRoot ();
		}

		private enum FolstartState{
			none,
			oneFS,
			falstartLose
		}

		public override void Update (float dT){
			base.Update (dT);
			switch(race.state){
				// During a false start, the player's throttle is held at 0.75 for one second, then
				// closed.
				case RaceState.folstart:
					if (stateTime < 1.0f) {
						race.members [0].physic.control.throttle = 0.75f;
					} else {
						race.members [0].physic.control.throttle = 0.0f;
					}
					break;
				case RaceState.rollonStartProcess:
					// t runs from 1 to 0 over the run-up. At t ≤ 0 it is clamped and the race
					// starts, so the cars sit exactly on their lines. For example, with a run-up
					// of 2.7 and stateTime 1.35, t is 0.5 and each car is about 7.5 behind its
					// line.
					float t = 1.0f - stateTime / rollonStartingTime;
					if(t <= 0.0f){
						t = 0.0f;
						race.semophoreState = SemophoreState.go;
						race.SetState (RaceState.inProgress);
					}
					for(int i=0;i<2;i++){
						RaceMember member = race.members[i];
						if (member != null) {
							member.physic.velocity.z = rollonStartVelocity;
							member.physic.position.z = rollonStartPosition [i] - rollonStartVelocity * t * rollonStartingTime;
							member.physic.SinchronizeModel ();
						}
					}
					// The lights step at t = 0.9, 0.6 and 0.3, at most one step per frame.
					switch(race.semophoreState){
						case SemophoreState.stady:
							if(t <= 0.9f){
								race.semophoreState = SemophoreState.ready_1;
							}
							break;
						case SemophoreState.ready_1:
							if(t <= 0.6f){
								race.semophoreState = SemophoreState.ready_2;
							}
							break;
						case SemophoreState.ready_2:
							if(t <= 0.3f){
								race.semophoreState = SemophoreState.ready_3;
							}
							break;
					}
					break;
				case RaceState.classicStartProcess:
					switch(race.semophoreState){
						case SemophoreState.waitLaunch:
							break;
						// After 2 s, expert waits for BeginExpertLaunch and classic moves to
						// ready_1. Each later light takes 0.6 s, and stateTime is reset at every
						// step.
						case SemophoreState.stady:
							if(stateTime > 2.0f){
								stateTime = 0.0f;
								if(drag_race.mode == DragRaceMode.expert){
									race.semophoreState = SemophoreState.waitLaunch;
									LaunchHelpInit ();
								}else{
									race.semophoreState = SemophoreState.ready_1;
								}
							}
							break;
						case SemophoreState.ready_1:
							if(stateTime > 0.6f){
								stateTime = 0.0f;
								race.semophoreState = SemophoreState.ready_2;
							}
							break;
						case SemophoreState.ready_2:
							if(stateTime > 0.6f){
								stateTime = 0.0f;
								race.semophoreState = SemophoreState.ready_3;
							}
							break;
						case SemophoreState.ready_3:
							if(stateTime > 0.6f){
								stateTime = 0.0f;
								race.semophoreState = SemophoreState.go;
								race.SetState (RaceState.inProgress);
							}
							break;
					}
					break;
				case RaceState.inProgress:
					race.members[0].physic.control.throttle = playerThrottle;
					swoosh.Update ();
					CheckDragProgress ();
					break;
			}
		}
	}
}
