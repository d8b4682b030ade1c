/*
 * First tutorial drag race, with fixed player and opponent cars, a scripted FirstRace bot and a
 * handheld script camera placed near the start. EnteryPoint switches to script_1 and after 2
 * seconds shows the intro dialog; closing it starts both cars' effects and heating. Each run ends
 * in PlayerRaceEnding. A faster player wins and the race ends; otherwise the attempt is counted,
 * the state moves to script_2 and the race restarts, the first time through a retry dialog and
 * afterwards through a fade.
 */
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using DB.Race.Maps.Region_1;
using DB.Race.Bots.Drag.Quest;

using DB.GUI.Race.RaceEnded;

using DB.GUI;
using DB.Cars;
using DB.GUI.Cameras;
using DB.Race.Maps.Region_2;

namespace DB.Race.Scripts.Drag
{
	public class Quest_FirstRace : Drag_Quest
	{
		DialogWindow dialog_Init;
		DialogWindow dialog_Retry;
		DB.GUI.Cameras.Handled scriptCamera;

		public Quest_FirstRace(DB.Race.Drag.Drag_Quest race) : base (race)
		{
		}

		public override void LoadResource (System.Action compliteCB)
		{
			// compliteCB runs only from the retry dialog's callback, and that dialog is itself
			// created from the intro's callback.
			dialog_Init = new DialogWindow ("training/firstRace.BeginRace", delegate() {
				dialog_Retry = new DialogWindow ("training/firstRace.Retry", delegate() {
					compliteCB();
				});
			});
		}

		public override void SetEnvironment (DB.Environments.Race environment)
		{
			base.SetEnvironment (environment);

			player = new RaceMember (0);
			player.car = new Car (CarDefenition.ParceInstanceDefinitionFromResource ("carsInstance/region/a/script/begin.carera.player"), environment);
			race.RegisterMember (player);
			player.car.physic.position = new Vector3 (3.22f, 0.74f, 225.5f);

			opponent = new RaceMember (1);
			opponent.car = new Car (CarDefenition.ParceInstanceDefinitionFromResource ("carsInstance/region/a/script/first.race.opponent"), environment);
			race.RegisterMember (opponent);

			race.bots = new Bots.Bot[]{ new Bots.Drag.Quest.FirstRace (opponent, race) };

			// Set camers setup
			scriptCamera = new Handled("quest.firstRace");
			this.environment.cameraController = scriptCamera;
			scriptCamera.cameraPosition = new Vector3 (5.92f, 0.42f, 223.86f);
			scriptCamera.cameraRotation = Quaternion.Euler (357.5f, 297.3f, 00);
		}

		public override void EnteryPoint ()
		{
			race.SetState (RaceState.script_1);

			new Timer (2, delegate() {
				dialog_Init.BindEvents (delegate(int code) {
					race.members [0].car.effectSystem.Start (environment);
					race.members [1].car.effectSystem.Start (environment);

					drag_race.StartHeating();
				}, null).Start ();
			}, "Quest_FirstRace.EnteryPoint");
		}

		void RestartRace ()
		{
			race.ResetmembersState ();
			// Resets both members' physics, consumables and progress before starting again, then
			// sets the player's heating progress to 1.
			this.BeginStartProcess ();

			player.physic.SetHeatingProgress (1);
		}

		public override void RaceStateChanged (RaceState oldState, RaceState newState, bool handled)
		{
			base.RaceStateChanged (oldState, newState, handled);
		}

		int tryCount;

		public override void Update (float dT)
		{
			base.Update (dT);

			switch (race.state) {
			case RaceState.inProgress:
				StandartDragWinCheck (PlayerRaceEnding);
				break;
			}
		}

		protected void PlayerRaceEnding ()
		{
			// The lower raceTime wins; equal times count as a loss for the player.
			if (race.members [0].progress.raceTime < race.members [1].progress.raceTime) {
				// Player Win

				// sound
				SoundManager.PlayIntarface ("race.race_win", 0.7f);

				// Progress
				race.members [0].progress.winner = true;
				// winner is set before EndRace, so handlers of the ended state already see it.
				race.EndRace (race.members [0].progress.winner);

				MusicManager.Disable (true);

				//Metrics
				Metrics.LogEvent ("quests", 
					new MetricEventParam ("training", 
						new MetricEventParam ("firstRace", 
							new MetricEventParam ("win", "tries_" + (tryCount + 1))
						)));
			} else {
				// player Loose
				tryCount++;

				// The loss metric is sent once, on exactly the third failed attempt.
				if (tryCount == 3) {
					Metrics.LogEvent ("quests", 
						new MetricEventParam ("training", 
							new MetricEventParam ("firstRace", "lose")
						));
				}

				race.SetState (RaceState.script_2);

				// The first loss shows the retry dialog, which restarts the race when closed.
				// Because dialog_Retry is then cleared, later losses take the fade path, which
				// restarts once the overlay has faded in.
				if (dialog_Retry != null) {
					new Timer (0.7f, delegate() {
						dialog_Retry.BindEvents ((int code) => {
							RestartRace ();
						}, null);
						dialog_Retry.Start ();
						dialog_Retry = null;
						dragInterface.ResetControllers ();
					}, "Quest_FirstRace.dialog_N1");
				} else {
					new Timer (0.5f, delegate() {
						new TexturedRect ().Style ("color:#0000;width:100%;height:100%;z-index:200;")
							.AppendToRoot ()
							.FadeIn (.8f, RestartRace)
							.FadeRemove (.2f);
					}, "Quest_FirstRace.dialog_n2");
				}
			}
		}
	}
}
