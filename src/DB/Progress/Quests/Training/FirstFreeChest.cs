/*
 * Hidden training step that points the player at a free chest in the garage and fixes what it
 * contains. When the garage scene is ready a hint is shown and the bottom bar is locked. When a
 * chest opens, its cards are replaced. After the opening screen completes, a dialog follows.
 * Closing that dialog re-enables the bar, pushes the map view and completes the step.
 */
using DB.GUI.Tutorial;
using LanteTra.UI.Animations;
namespace DB.Progress.Quests.Training
{
	public class FirstFreeChest:HiddenQuest
	{
		InfoWindow infoWindow;
		
		public FirstFreeChest():base(QuestID.training_FirstFreeChest)
		{
		}
		public override void Init()
		{
			base.Init();
			Events.Manager.onEnvironmentStateChanged += EnvironmentStateChanged;
			Events.Manager.onChest_OpeningProcessing += ChestOpening;
		}
		
		private void ChestOpening(Events.Chests_OpeningPreprocessing evnt)
		{
			// Whatever cards the chest would have given are dropped, so this chest yields exactly
			// the seven cards added below.
			evnt.cards.Clear();
			evnt.cards.Add(new Cards.SilverCard(3500));
			evnt.cards.Add(new Cards.GoldCard(25));
			evnt.cards.Add(new Cards.ResourceCard(ResourceID.metall,3));
			evnt.cards.Add(new Cards.ResourceCard(ResourceID.clamp,1));
			evnt.cards.Add(new Cards.BoosterCard(Boosters.BoosterId.economy_card_T2,1));
			evnt.cards.Add(new Cards.BoosterCard(Boosters.BoosterId.car_sport_fuel_T3,1));
			evnt.cards.Add(new Cards.BoosterCard(Boosters.BoosterId.pers_shifting_T2,1));
			// ChestOpened is deferred to run before the next update rather than inside the opening
			// screen's completion callback.
			GUI.Chests.ChestOpening.current.onComplited += 
				()=>LanteTra.Application.ExecuteBeforeUpdate(ChestOpened);
			infoWindow.Remove();
			infoWindow=null;
		}
		private void ChestOpened()
		{
			GUI.DialogWindow dialog=null;
			float time=UnityEngine.Time.realtimeSinceStartup;
			// The dialog is held back until at least 0.8 s of real time has passed since
			// ChestOpened; if its ready callback fires after 0.3 s, timeOut is 0.5 and a timer
			// starts it, and after 0.9 s it starts at once.
			dialog=new GUI.DialogWindow("training/training.firstFreeChest.opened",()=>{
			                            	
			                            	float timeOut=0.8f-(UnityEngine.Time.realtimeSinceStartup - time);                       
			                            	
			                            	dialog.BindEvents((int c)=>{
			                            	                  	GUI.Garage.BottomBar.current.EnableAvailableButton();
			                            	                  	LanteTra.Environment.PushEnvironment(
			                            	                  		new Environments.MapViewNew());
			                            	                  	Complite();
			                            	                  
			                            	                  },null);
			                            	if(timeOut<=0)
			                            	{dialog.Start();}
			                            	else
			                            	new LanteTra.Timer(timeOut,dialog.Start,"FirstFreeChest.ChestOpened");
			                            });
		}
		private void EnvironmentStateChanged(Events.Environment_StateChanged evnt)
		{
			
			// Garage sceneReady can arrive more than once, so any hint still on screen is removed
			// before a new one is built.
			if(evnt.environment is Environments.Garage&&evnt.state==LanteTra.Environment_State.sceneReady)
			{
				if(infoWindow!=null)
				{
					infoWindow.Remove();
					infoWindow=null;
				}
				infoWindow=((InfoWindow)new InfoWindow()
					.Style("top:0.19sh;right:0.3sh;"))
						.SetText(LanteTra.Localization.GetString("training.freechest.open"),0.7f)
						.SetArrow(ArrowSide.right,ArrowPosition.middle).StartArrawAnimation();
				// False is passed for all seven flags, leaving the hint window as the only
				// guidance on screen.
				GUI.Garage.BottomBar.current.EnableButtons(false,false,false,false,false,false,false);
			}
		}
		
		
		public override void Complite()
		{
			base.Complite();
			Quest.AddQuest(QuestID.training_FirstBoss_2);
		}
		protected override void Remove()
		{
			Events.Manager.onEnvironmentStateChanged-=EnvironmentStateChanged;
			Events.Manager.onChest_OpeningProcessing-=ChestOpening;
			base.Remove();
		}
		protected override void ToJSON(System.Text.StringBuilder stream)
		{
			base.ToJSON(stream);
		}
	}
}
