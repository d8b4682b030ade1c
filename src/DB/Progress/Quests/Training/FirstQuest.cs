/*
 * Hidden training step that leads the player to the quests toolkit. When the garage scene is
 * ready, a hint with a left arrow is shown. When the quests toolkit opens, the hint is removed,
 * escape is overridden, and half a second later a dialog runs. Closing that dialog restores
 * escape, reaches a milestone, completes the step and unlocks random activities.
 */
using System.Collections.Generic;

using DB.GUI;
using DB.GUI.Tutorial;
using DB.GUI.Garage.Quests;
using DB.Progress.MetaData;
using DB.Progress;
namespace DB.Progress.Quests.Training
{
	public class FirstQuest:HiddenQuest
	{
		InfoWindow infoWindow;
		
		public FirstQuest():base(QuestID.training_FirstQuest)
		{
		}
		public override void Init()
		{
			base.Init();
			Events.Manager.onEnvironmentStateChanged+=EnvironmentStateChanged;
			Events.Manager.onGarageToolkitChanged+=ToolkitChanged;
		}
		
		private void ToolkitChanged(Events.Garage_ToolkitChanged evnt)
		{
			if(evnt.toolkit is QuestTB)
				{
					UnityEngine.Debug.Log("Это квесты");

					if(infoWindow!=null)
					{
						infoWindow.Remove();
						infoWindow=null;
					}
					
					// An escape action returning false is pushed while the dialog is pending; it
					// is popped in the dialog's close handler, so the push and pop must stay
					// paired.
					LanteTra.Environment.current.PushEscapeAction(()=>false);
					new LanteTra.Timer(0.5f,ShowDialogs,"FirstQuest.ToolkitChanged");
				}
		}
		private void ShowDialogs()
		{
			DialogWindow dialog=null;
			dialog=new DialogWindow("training/training.firstQuest.info",()=>{
				dialog.BindEvents((int c)=>{
						LanteTra.Environment.current.PopEscapeAction();
						MetaData.GameMetaData.milestones.Reach("First Quest Accept");			
						Complite();
					
				              },null).Start();
			});
		}
		
		

		private void EnvironmentStateChanged(Events.Environment_StateChanged evnt)
		{
			
			if(evnt.environment is Environments.Garage&&evnt.state==LanteTra.Environment_State.sceneReady)
			{
				if(infoWindow!=null)
				{
					infoWindow.Remove();
					infoWindow=null;
				}
				infoWindow=((InfoWindow)new InfoWindow()
					.Style("top:0.19sh;left:0.3sh;"))
						.SetText(LanteTra.Localization.GetString("training.quests.shortcut"),0.7f)
						.SetArrow(ArrowSide.left,ArrowPosition.middle).StartArrawAnimation();
			}
		}
		
		
		public override void Complite()
		{
			base.Complite();
			// Completion unlocks the random activity type on the already existing global training
			// script.
			GloabelTrainingScript script=Quest.GetExisting<GloabelTrainingScript>();
			script.UnlockActivity(GloabelTrainingScript.ActivityType.random);
		}
		protected override void Remove()
		{
			Events.Manager.onEnvironmentStateChanged-=EnvironmentStateChanged;
			Events.Manager.onGarageToolkitChanged-=ToolkitChanged;
			
			base.Remove();
		}
		protected override void ToJSON(System.Text.StringBuilder stream)
		{
			base.ToJSON(stream);
		}
	}
}
