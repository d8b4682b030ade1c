/*
 * Keeps a new player in first-car selection until a car is added. It cancels the normal game start
 * and, after the current update, cuts the preloader, releases the shared sound listener, pops the
 * current environment and pushes a car-select environment created with true. Any transition from a
 * race inserts a car-select environment created with false. Adding a car completes the quest,
 * which creates and adds the ladder race and global script training quests.
 */
using System.Runtime;
using System.Security.Authentication;
using DB.Events;
using LanteTra;
using LanteTra.UI;

namespace DB.Progress.Quests.Training
{
	public class FirstCar:HiddenQuest
	{
		public FirstCar() : base(QuestID.training_FirstCar)
		{}

		public override void Init()
		{
			base.Init();
			Manager.onEnvironmentTransition += EnvironmantsTransaction;
			Manager.onBeginGame+=OnGameBegin;
			Manager.onCarAdded += AddCarToGarage;
		}

		void AddCarToGarage(Cars_AddToOwn obj)
		{
			Complite();
		}

		public override void Complite()
		{
			base.Complite();
			
			Quest.AddQuest(Quest.Create(QuestID.training_LadderRace));
			Quest.AddQuest(Quest.Create(QuestID.training_GlobalScript));
		}

		void OnGameBegin(Common_BeginGame evnt)
		{
			// Cancelling stops the default start; the replacement sequence runs through
			// ExecuteAfterUpdate rather than inside this handler.
			evnt.Cancel();
			
			Application.ExecuteAfterUpdate(() =>
			                               {
			                               	DB.GUI.Preloader.current.SetStatusText(Localization.GetString("startWindow.beginCareer"));
				                               	DB.GUI.Preloader.current.Cut();
				                               	SoundManager.ReleaseSharedListener();
				                               	Environment.PopEnvironment();
				
				                               	var env = new DB.Environments.FirstCarSelect(true);
				                               	Environment.PushEnvironment(env);
			                               });
		}

		void EnvironmantsTransaction(Environment_Transition evnt)
		{
			// Only transitions leaving a race get the car-select environment inserted.
			if(evnt.from is DB.Environments.Race)
			{
				var env = new DB.Environments.FirstCarSelect(false);
				evnt.InsertEnvironment(env);
			}
		}

		protected override void Remove()
		{
			base.Remove();
			Manager.onEnvironmentTransition -= EnvironmantsTransaction;
			Manager.onBeginGame -= OnGameBegin;
			Manager.onCarAdded -= AddCarToGarage;
		}
	}
}
