/*
 * Hidden training step that makes the player open the first random chest won in a race. In a
 * random-activity race with a chest bonus card, the card screen forces that card and blocks the
 * next button until a dialog closes. Exit code 1 closes the screen and alters the next transition
 * out of the race. Once chestInited is set, garage toolkits guide the player to the first full
 * chest slot. The step completes when a slot starts opening.
 */
using DB.GUI.Race.RaceEnded;
namespace DB.Progress.Quests.Training
{
	public class FirstRandomChest:HiddenQuest
	{
		/// <summary>
		/// Saved as "init"; once true, race hooks stop and garage guidance starts.
		/// </summary>
		bool chestInited=false;
		RandomCardScreen cardWindow;
		GUI.Garage.Storage.Chests.ChestsTB toolkit;
		GUI.Garage.Storage.Chests.ChestContainer targetSlot;
		GUI.Tutorial.InfoWindow chestSlotInfo;
		
		
		public FirstRandomChest():base(QuestID.training_FirstRandomChest)
		{
			
		}
		public override void Init()
		{
			base.Init();
			Events.Manager.onRacePlayerPrepare+=PlayerPrepare;
			Events.Manager.onGarageToolkitChanged+=ToolkitChanged;
			Chest.ChestSlot.onSlotChanged+=ChestSlotStateChanged;
		}
		
		private void PlayerPrepare(Events.Race_PlayerPrepare evnt)
		{
			if(chestInited)
				return;
						
			Activty.Activity_Random act=evnt.race.activity as Activty.Activity_Random;
			if(act==null)
				return;
			
			bool hasRndCard=false;
			// hasRndCard only records whether any bonus card is a chest card; the loop does not
			// stop at the first match.
			foreach(Cards.BonusCard card in act.bonusCards)
			{
				if(card is Cards.ChestRandomCard)
					hasRndCard=true;
			}
			
			if(hasRndCard)
				evnt.player.onRandomCardPreopen+=CardsPreopen;


		}
		
		private void CardsPreopen(RandomCardScreen cardWindow)
		{
			this.cardWindow=cardWindow;
			foreach(GUI.BigCard card in cardWindow.cardsGUI)
			{
				if(card.cardInfo is Cards.ChestRandomCard)
				{
					// The first chest card found becomes the forced card, and the next button
					// stays blocked until the dialog's close handler unlocks it.
					cardWindow.forcedCard=card;
					cardWindow.BlockNextButton();
					break;
				}
			}

			cardWindow.onCardOpened+=CardOpen;
		}
		private void CardOpen(GUI.BigCard card)
		{
			UnityEngine.Debug.Log("card opened "+card.cardInfo);
			if(card.cardInfo is Cards.ChestRandomCard)
			{
				// The dialog follows whichever card opens, but only a chest card sets chestInited.
				chestInited=true;
			}
			
			
			GUI.DialogWindow dialog_init=null;
			dialog_init=new GUI.DialogWindow("training/firstRandomChest.Init",()=>{
			                                 dialog_init.BindEvents((int code)=>{
			                                                     UnityEngine.Debug.Log("окно закрыто с кодом "+code);
			                                     
			                                     
			                                                     cardWindow.UnlockNextButton();
			                                                     if(code==1)
			                                                     {
			                                     				UnityEngine.Debug.Log("Надо пиздовать в гараж");
			                                     				cardWindow.Remove();
			                                     				Events.Manager.onEnvironmentTransition+=EnvironmentTransition;
			                                     			}
			                                 },null);
			                                 new LanteTra.Timer(1.2f,()=>{
			                                 	dialog_init.Start();
			                                 },"FirstRandomChest.CardOpen");			                                 		
			                                });
			
			
			// The handler detaches itself, so the dialog is scheduled once per card screen.
			cardWindow.onCardOpened-=CardOpen;

			}
		void EnvironmentTransition(Events.Environment_Transition evnt)
		{
			// A transition leaving a Race gets its target replaced with null; the handler then
			// unsubscribes, so only that one transition is affected.
			if(evnt.from is Environments.Race)
				evnt.ReplaceTagretEnvironment(null);
			
			Events.Manager.onEnvironmentTransition-=EnvironmentTransition;
		}
		
		private void ToolkitChanged(Events.Garage_ToolkitChanged evnt)
		{
			if(chestInited)
			{
				// Each garage toolkit gets its own cue: ForseSing on the bottom bar, ShowAttention
				// on storage, and the slot hint on the chests toolkit.
				if(evnt.toolkit is GUI.Garage.BottomBar)
				{
					GUI.Garage.BottomBar toolkit=evnt.toolkit as GUI.Garage.BottomBar;
					toolkit.ForseSing(false,false,true);
				}
				else if(evnt.toolkit is GUI.Garage.Storage.StorageTB)
				{
					GUI.Garage.Storage.StorageTB toolkit=evnt.toolkit as GUI.Garage.Storage.StorageTB;
					toolkit.ShowAttention(true,false,false);
				}
				else if(evnt.toolkit is GUI.Garage.Storage.Chests.ChestsTB)
				{
					ChestopenTraining(evnt.toolkit as GUI.Garage.Storage.Chests.ChestsTB);
				}
			}
		}
		private void ChestopenTraining(GUI.Garage.Storage.Chests.ChestsTB toolkit)
		{
			this.toolkit=toolkit;
			foreach(GUI.Garage.Storage.Chests.ChestContainer con in toolkit.slots)
			{
				// Only the first slot holding a chest in full state is targeted; with none, no
				// hint is shown and no selection handler is added.
				if(con.chestData.chest!=null && con.chestData.state==Chest.ChestSlotState.full)
				{
					toolkit.onSlotSelected+=SlotSelected;
					BindChestSlot(con);
					toolkit.ClearSelection();
					break;
				}
			}
		}
		
		private void BindChestSlot(GUI.Garage.Storage.Chests.ChestContainer slot)
		{
			targetSlot=slot;
			
			chestSlotInfo=new GUI.Tutorial.InfoWindow()
				.SetText(LanteTra.Localization.GetString("training.firstRndChest.selectSlot"),0.7f)
						.SetArrow(GUI.Tutorial.ArrowSide.top,GUI.Tutorial.ArrowPosition.middle).StartArrawAnimation()
						.Style("bottom:-0.15sh;center:0px;")
						.SetOuter(slot.root).AppendTo(slot) as GUI.Tutorial.InfoWindow;
		}
		
		
		private void SlotSelected(GUI.Garage.Storage.Chests.ChestContainer slot)
		{

			if(removed)
				return;

			// Selecting the target slot switches the hint to the open-chest text with a right
			// arrow at -0.38; any other slot restores the select text, top arrow and -0.15 offset.
			if(targetSlot==slot)
			{
				chestSlotInfo.SetText(LanteTra.Localization.GetString("training.firstRndChest.openChest"),0.7f)
					.SetArrow(GUI.Tutorial.ArrowSide.right,GUI.Tutorial.ArrowPosition.middle);
				chestSlotInfo.Animate(0.3f,new LanteTra.UI.Animations.Bottom(-0.38f));
			}
			else
			{
				chestSlotInfo.SetText(LanteTra.Localization.GetString("training.firstRndChest.selectSlot"),0.7f)
					.SetArrow(GUI.Tutorial.ArrowSide.top,GUI.Tutorial.ArrowPosition.middle);
				chestSlotInfo.Animate(0.3f,new LanteTra.UI.Animations.Bottom(-0.15f));
			}
			
		}
		
		private void ChestSlotStateChanged(Chest.ChestSlot slot)
		{
			// Any slot entering openning completes the step, not only targetSlot; the fast opening
			// popup is then shown and the hint removed.
			if(slot.state==Chest.ChestSlotState.openning)
			{
				Complite();
				new GUI.Popup.FastChestOpening(slot);
				
				if(chestSlotInfo!=null&&!chestSlotInfo.removed)
					chestSlotInfo.Remove();
				
			}
		}
		public override void ParceJSON(System.Collections.Generic.Dictionary<string, object> json)
		{
			base.ParceJSON(json);
			// A missing "init" key reads as 0, so chestInited becomes false.
			chestInited=LanteTra.Common.DictionaryExtension.GetInt(json,"init",0)!=0;
		}
		protected override void ToJSON(System.Text.StringBuilder stream)
		{
			base.ToJSON(stream);
			stream.Append(",\"init\":").Append(chestInited?1:0);
		}
		
		protected override void Remove()
		{
			base.Remove();
			Events.Manager.onRacePlayerPrepare-=PlayerPrepare;
			Events.Manager.onGarageToolkitChanged-=ToolkitChanged;
			Chest.ChestSlot.onSlotChanged-=ChestSlotStateChanged;	
			// The slot handler is detached only while the toolkit still exists.
			if(toolkit!=null&&!toolkit.removed)
				toolkit.onSlotSelected-=SlotSelected;
		}
	}
}
