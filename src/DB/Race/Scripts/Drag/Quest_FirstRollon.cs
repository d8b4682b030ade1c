/*
 * Tutorial drag scenario for a rolling start: the player's clone of the selected car races the
 * activity's opponent, driven by a Drag_Bot of skill 0. On rollonStartProcess the launch control
 * is hidden and the intro dialog is shown after 0.2 seconds. Closing it shows the launch control
 * and help. A false start shows the retry dialog once, after 2.3 seconds, and resets; during the
 * run the standard win check ends the race.
 */
using UnityEngine;
using LanteTra;
using DB.Race.Maps.Region_1;
using DB.Race.Bots.Drag;
using System;
using DB.GUI;
using DB.GUI.Cameras;

namespace DB.Race.Scripts.Drag
{
	public class Quest_FirstRollon : Drag_Quest
	{
		DialogWindow dialog_Init;
		DialogWindow dialog_Retry;

		public Quest_FirstRollon (DB.Race.Drag.Drag_Quest race) : base (race)
		{
			Debug.Log ("Это первый рулон!");
		}

		public override void LoadResource (Action compliteCB)
		{
			// Loading completes only after both dialogs exist, since the retry dialog and
			// compliteCB both sit in the intro's callback chain.
			dialog_Init = new DialogWindow ("training/firstRollonRace.intro", delegate() {
				dialog_Retry = new DialogWindow ("training/firstRollonRace.falstart", delegate() {
					compliteCB();
				});
			});
		}

		public override void SetEnvironment (DB.Environments.Race environment)
		{
			base.SetEnvironment (environment);

			player = new RaceMember (0);
			player.car = Cars.Car.selected.Clone();
			race.RegisterMember (player);

			opponent = new RaceMember (1);
			opponent.car = new Cars.Car (Cars.CarDefenition.ParceInstanceDefinitionFromResource (activity.opponentCar.path, opponent, activity.opponentCar.variant), environment);
			race.RegisterMember (opponent);

			opponent.botSkill = 0; // все боты отстойные

			race.bots = new Bots.Bot[]{ new Drag_Bot (opponent, drag_race) };
		}

		void RestartRace ()
		{
			race.ResetmembersState ();
			this.BeginStartProcess ();
			this.player.physic.SetHeatingProgress (1);
		}

		public override void RaceStateChanged (RaceState oldState, RaceState newState, bool handled)
		{
			RaceMember[] member = race.members;

			// Handled transitions skip all processing, including the base stateTime reset. The
			// false-start branch also skips the base call.
			if (handled)
				return;

			switch (newState) {
			case RaceState.rollonStartProcess:
				{
					base.RaceStateChanged (oldState, newState, handled);

					// на короткое время, дабы с тока в глаза не кидалось и не привлекало
					dragInterface.HideLaunch ();
						
					if (dialog_Init != null) {
						// закрываем досрочно дилоги
						dialog_Init.BindEvents (delegate(int code) {
							PrepareTolaunch ();
						}, null);

						// стартует диалоги с опоздание в 0.2 секунды
						new Timer (0.2f, dialog_Init.Start, "Quest_FirstRollon.startInitDialog");
					} else {
						PrepareTolaunch ();
					}
					break;
				}

			case RaceState.folstart:
				{
					if (dialog_Retry != null) {
						dialog_Retry.BindEvents (delegate(int code) {
							// Only the first false start shows the dialog; after that
							// ResetFalstart runs alone.
							dialog_Retry = null;
						}, null);
						new Timer (2.3f, dialog_Retry.Start, "Quest_FirstRollon.startFalstartDialog");
					}

					ResetFalstart ();
					break;
				}

			default:
				base.RaceStateChanged (oldState, newState, handled);
				break;
			}
		}

		protected override void LaunchHelpInit ()
		{
		}

		void PrepareTolaunch ()
		{
			dragInterface.ShowLaunch ();
			// Dropping dialog_Init makes later rolling starts show the launch control at once.
			if (dialog_Init != null) {
				dialog_Init = null;
			}
			ShowLaunchHelp ();
		}

		public override void Update (float dT)
		{
			base.Update (dT);

			switch (race.state) {
			case RaceState.inProgress:
				StandartDragWinCheck (StandartDragWinAction);
				break;
			}
		}
	}
}
