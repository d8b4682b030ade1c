/*
 * Runs one race with two member slots. A Script drives the scenario, RegisterMember wires a
 * RaceMember's car and physics to this race, and Init binds boosters to the player and loads car
 * models. Update ticks the script, the bots, the map light anchor and the player's steering. State
 * changes go through SetState, which queues requests made during a notification so onStateChanged
 * sees them one at a time, in order.
 */
using UnityEngine;
using System.Collections.Generic;
using DB.Cars;
using DB.Physic.Car;
using DB.Race.Bots;
using DB.Boosters;
using DB.Activty;
using System;
using DB.GUI.Race.RaceEnded;

namespace DB.Race
{
	public class Race{

		public	RaceMember[]		members;

		public	Environments.Race	environment;
		public Physic.World			world;

		// user manage
		public	ControlState		currentControl;
		public Bots.Bot[]			bots;
		// script
		protected	Script			_script;
		public		Booster[]		boosters;

		public bool					enableUserControl;
		public bool					enableSteering;

		RaceState	_raceState;
		public event Action<RaceState, RaceState, bool> onStateChanged;

		public Map raceMap;

		SemophoreState			_semophoreState;
		public event Action<SemophoreState> onSephoreChanged;

		public Activity			activity;

		Queue<RaceState> stateChangeQueue;

		#region реализация вечного синглтона очередной раз
		public static Race currentRace;
		#endregion

		bool cockpitView;

		public Race(Activity activity)
		{
			#region реализация вечного синглтона очередной раз
			// Each new Race overwrites currentRace, so only the latest instance is reachable
			// statically.
			currentRace = this;
			#endregion

			members	= new RaceMember[2];

			// test;
			onStateChanged += delegate {
			};

			// This empty handler, like the one added above for onStateChanged, keeps the events
			// non-null. SetState and the semophoreState setter invoke them without a null check.
			onSephoreChanged += delegate {
			};

			_semophoreState = SemophoreState.stady;

			enableUserControl = true;

			this.activity = activity;

			stateChangeQueue = new Queue<RaceState> ();
		}

		#region script load area

		public Script script{
			get{ return _script; }
			protected set{ _script = value; }
		}

		public RaceState state{
			get{ return _raceState; }
		}

		public SemophoreState	semophoreState{
			get{ return _semophoreState; }
			set{ 
				_semophoreState = value;
				onSephoreChanged (value);
			}
		}

		#region Starting callback event
		public event Action<ShiftingState> onStarting;

		protected void StartEvent(ShiftingState state)
		{
			if (onStarting != null)
				onStarting (state);
		}
		#endregion
		#endregion

		#region normal action area
		public virtual void SetEnvironment(Environments.Race environment)
		{
			this.environment	=	environment;
			this.world			= environment.world;
			// script must already be assigned before this is called, since it is used here without
			// a null check.
			script.SetEnvironment (this.environment);
		}

		public virtual void RegisterMember(RaceMember member)
		{
			environment.RegisterCar (member.car);

			// member.index chooses the slot, so it must be 0 or 1; registering the same index
			// twice replaces the earlier member.
			members[member.index]	= member;

			member.physic			= member.car.physic;
			member.car.ShowPilot ();

			member.physic.SetRace( this );

			member.race	= this;
		}

		public virtual void ResetmembersState()
		{
			for (int i = 0; i < members.Length; ++i) {
				var member = members [i];

				member.physic.Reset ();
				member.physic.RestoreConsumables();
				member.progress.Reset ();
			}
		}

		public virtual void RaceEntaryPoint()
		{
			// метод для уставки того, что должно быть создано неполучается из Init и не получает начала рейса
		}
			
		public void Init()
		{
			// Slot 0 is treated as the player: boosters are bound to it and perks are applied to
			// it.
			var player	= members[0];

			if (player != null) {
				if (boosters != null) {
					// A non-null boosters array needs at least two entries. Each booster that is
					// present is bound to the player and has one use consumed.
					var boost = boosters [0];
					if (boost != null) {
						boost.BindToPlayer (player);
						boost.Decrement (1);
					}

					boost =boosters [1];
					if (boost != null) {
						boost.BindToPlayer (player);
						boost.Decrement (1);
					}
				}

				// Все сообщения о готовности системы к заезду отправляются в процессе обработки ивентов
				DB.Events.Manager.Race_PlayerPrepare (player, this);

				Progress.Perk.ApplayRacePerks (this, player);
			}

			for (int i = 0; i < members.Length; i++) {
				RaceMember member = members[i];
				if (member != null) {
					member.Prepare ();
					member.car.onModelFullLoad += delegate (Car car) {
					};

					// setup system effect
					member.car.InitEffectSystem(1);

					// setup model and static sound effects
					member.car.InitModel (true, member.prepareToCocpit, Car.LoadingType.oneMoment);
					member.physic.PrepareToRace ();
				}
			}

			DB.Events.Manager.Race_Begin (this);
		}

		#region change state

		public void SetState(RaceState raceState)
		{
			stateChangeQueue.Enqueue (raceState);

			// A call made from inside an onStateChanged handler only enqueues and returns. The
			// running loop dequeues after the handlers, so it picks the request up next. Example:
			// a handler for A calls SetState(B); B is queued, then set and notified with past A.
			if (stateChangeQueue.Count != 1) {
				// Дождемся окончательной обработки перехода
				return;
			}

			int i = 0;
			// process select state
			while (stateChangeQueue.Count != 0) {
				RaceState past = _raceState;
				RaceState current = stateChangeQueue.Peek ();

				_raceState = current;
				onStateChanged (past, current, false);

				stateChangeQueue.Dequeue ();

				++i;
				// More than 50 transitions in one drain is treated as a state loop and throws.
				if (i > 50) {
					throw new Exception ("race change state loop!");
				}
			}
		}
		#endregion

		public virtual void BeginRace()
		{
			SetState (RaceState.startPrepare);	
		}

		public virtual void BeginStartProcess()
		{
			new Exception ("method not implement");
		}

		public virtual void EndRace(bool win)
		{
			SetState (RaceState.ended);
		}

		public void EnableCarsSound()
		{
			foreach (var item in members) {
				if (item != null)
					item.car.effectSystem.engine.Endable();
			}
		}

		#region update call area
		public virtual void Update(float deltaTime)
		{
			if (script != null)
				script.Update (deltaTime);

			if (bots != null) {
				for (int i = 0; i < bots.Length; i++) {
					bots [i].Update ();
				}
			}

			if (members != null) {
				var player = members [0];
				if (player != null) {
					// Map lights follow the player's position, so raceMap must be set once a
					// player is registered.
					raceMap.lightAnchor = player.physic.position;
				}
			}

			if (enableUserControl) {
				if (enableSteering) {
					float angle = RotationController.angle;
					// Tilt within 0.11 either way is ignored, and larger tilt is moved toward zero
					// by 0.11 and then scaled by -1.6. For example, 0.31 becomes 0.20, giving a
					// steer angle of -0.32.
					float deadZone = 0.11f;

					if (angle < -deadZone) {
						angle += deadZone;
					} else if (angle > deadZone) {
						angle -= deadZone;
					} else {
						angle = 0;
					}

					members [0].physic.control.steerAngle = angle * -1.6f;
				}
				else
				{
					members [0].physic.control.steerAngle = 0;
				}
			}
		}
		#endregion
		#endregion

		public void Remove ()
		{
			// remove member ----
			for (int i = 0; i < members.Length; i++) {
				if (members [i] != null)
					members [i].Remove ();
			}

			// remove script
			if (script != null) {
				script.Remove ();
			}
		}
	}
}
