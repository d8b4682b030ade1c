/*
 * Guides the player through learning a first perk in the garage. When the garage scene is ready,
 * the intro, skill and ending dialogs are created in a chain, and the intro starts. Closing the
 * intro points an InfoWindow at the bottom bar. Opening the character menu and then the perks menu
 * moves the hint and blocks those menus for training, and the first perks visit plays the skill
 * dialog. Learning a perk removes the hint and shows the ending dialog one second later; closing
 * it sets the character progress flag, completes the quest and unblocks the perk menu.
 */
using DB.Activty;
using DB.Environments;
using DB.Events;
using DB.GUI;
using DB.GUI.CityMap;
using DB.GUI.Controllers;
using DB.GUI.Garage;
using DB.GUI.Tutorial;
using DB.Progress.Rewards;
using LanteTra;
using LanteTra.UI.Animations;
using System;
using System.Collections.Generic;

namespace DB.Progress.Quests.Training
{
	public class LevelUp : HiddenQuest
	{
		/// <summary>
		/// Starts true when perk points are already used, so a garage visit goes straight to the
		/// ending dialog.
		/// </summary>
		private bool skillLerned;
		private GUI.Garage.Perks.MenuPerks perkTool;
		
		private DialogWindow dialog_Intro;
		private DialogWindow dialog_Skill;
		private DialogWindow dialog_Ending;

		private bool dialogShowed_Intro;
		private bool dialogShowed_Skill;
		/// <summary>
		/// Dialogs are created once; later garage visits only re-show the hint.
		/// </summary>
		private bool dialogsInited;
		private InfoWindow infoWindow;
		
		public LevelUp() : base (QuestID.training_LevelUp)
		{
		}

		public override void Init()
		{
			base.Init();
			skillLerned = Perk.GetUsedPoints() > 0;
			Manager.onEnvironmentStateChanged += OnEnvironmentStateChanged;
			Manager.onGarageToolkitChanged += OnToolkitChanged;
			Manager.onCharacterPerkLerned += OnPerkLerned;
			Manager.onEnvironmentTransition += EnvironmantsTransaction;
		}

		private void OnPerkLerned(Character_Perk_Lerned evnt)
		{
			skillLerned = true;
			// Expects infoWindow to exist from an earlier hint.
			infoWindow.RemoveInfo();
			new Timer(1f, ShowRevardWindow, "Training_LevelUp.OnPerkLerned");
		}

		private void OnToolkitChanged(Garage_ToolkitChanged evnt)
		{
			// After a perk is learned, menu changes no longer move the hints.
			if (skillLerned)
				return;

			if (evnt.toolkit is BottomBar)
			{
				// The bottom bar hint waits until the intro dialog has been closed.
				if (dialogShowed_Intro)
					ShowCharacterHelp();
			}
			else if (evnt.toolkit is Menu_Character)
			{
				Menu_Character menuCharacter = evnt.toolkit as Menu_Character;
				menuCharacter.TrainBlockCharacter();
				ShowSkillMenuHelp();
			}
			else if (evnt.toolkit is GUI.Garage.Perks.MenuPerks)
			{
				if (!dialogShowed_Skill)
				{
					// The hint is hidden while the skill dialog plays, and Dialog_Skill_Closed
					// shows it again.
					infoWindow.Hide();
					dialog_Skill.BindEvents(Dialog_Skill_Closed, null);
					dialog_Skill.Start();
					dialogShowed_Skill = true;
				}
				else
				{
					ShowSkillDescriptionHelp();
				}
				perkTool = (evnt.toolkit as GUI.Garage.Perks.MenuPerks);
				perkTool.BlockForTraining();
			}
		}

		private void OnEnvironmentStateChanged(Environment_StateChanged evnt)
		{
			if (evnt.environment is DB.Environments.OwnerGarage && evnt.state == Environment_State.sceneReady)
			{
				if (skillLerned)
				{
					// A fresh ending dialog is built; one second after its callback runs,
					// ShowRevardWindow binds and starts it.
					dialog_Ending = new DialogWindow("training/firstLevelUp.End", delegate
					{
						new Timer(1f, ShowRevardWindow, "Training_LevelUp.OnEnvironmentStateChanged");
					});
				}
				else
				{
					if (!dialogsInited)
						InitDialogs();
					else
						ShowCharacterHelp();

					// Every button flag is false until ShowCharacterHelp turns the first one on.
					BottomBar.current.EnableButtons(false, false, false, false, false, false, false);
				}
			}
		}

		private void EnvironmantsTransaction(Environment_Transition evnt)
		{
			if (evnt.from is Environments.Race)
			{
				// While subscribed, any transition that leaves a race has its target environment
				// replaced with null.
				evnt.ReplaceTagretEnvironment(null);
			}
		}

		private void ShowRevardWindow()
		{
			// The close handler sets the flag, re-enables buttons, completes the quest and then
			// unblocks the perk menu.
			dialog_Ending.BindEvents(delegate (int c)
			{
				GameProgress.SetFlag(ProgressFlag.partition_available_character);
				BottomBar.current.EnableAvailableButton();
				Complite();
				MetaData.GameMetaData.milestones.Reach("First Skill Learned");
				if (perkTool != null)
					perkTool.Unblock();
			}, null);

			dialog_Ending.Start();
		}

		private void InitDialogs()
		{
			dialogsInited = true;

			float time = UnityEngine.Time.realtimeSinceStartup;
			// Each dialog's callback creates the next, so the intro starts only after all three
			// exist. The 0.6 s delay counts from before the intro was created: for example, 0.2 s
			// of setup leaves a 0.4 s timer.
			dialog_Intro = new DialogWindow("training/firstLevelUp.intro", delegate
			{
				dialog_Skill = new DialogWindow("training/firstLevelUp.LernSkill", delegate()
				{
					dialog_Ending = new DialogWindow("training/firstLevelUp.End", delegate()
					{
						var p2 = 0.6f - (UnityEngine.Time.realtimeSinceStartup - time);
						dialog_Intro.BindEvents(Dialog_Intro_Closed, null);
						if (p2 <= 0)
							dialog_Intro.Start();
						else
							new Timer(p2, dialog_Intro.Start, "Training_LevelUp.InitDialogs");
					}
				);
				}
			);
			}
		);
		}



		private void ShowCharacterHelp()
		{
			// An existing hint is animated into place; a new one is placed directly by style.
			if (infoWindow != null)
			{
				infoWindow.Animate(
					0.33f, new Bottom(0.25f), new Center(-0.475f)
				);
			}
			else
			{
				infoWindow = new InfoWindow();
				infoWindow.Style("bottom:0.25sh;center:-0.565sh;");
			}
			infoWindow.SetText(
				Localization.GetString("training.levelup.tapBottomIcon"), 0.7f
				);
			infoWindow.SetArrow(ArrowSide.bottom, ArrowPosition.middle).StartArrawAnimation();

			BottomBar.current.EnableButtons(true, false, false, false, false, false, false);
		}

		private void ShowSkillMenuHelp()
		{
			if (infoWindow != null)
			{
				infoWindow.Animate(
					0.33f, new Top(0.5f), new Center(-0.57f)
				);
			}
			else
			{
				infoWindow = new InfoWindow();
				infoWindow.Style("top:0.50sh;center:-0.57sh;");
			}
			infoWindow.SetText(
				Localization.GetString("training.levelup.tapSkillsIcon"), 0.7f
				);
			infoWindow.SetArrow(ArrowSide.top, ArrowPosition.middle).StartArrawAnimation();

			BottomBar.current.EnableButtons(true, false, false, false, false, false, false);
		}

		private void ShowSkillDescriptionHelp()
		{
			// Unlike the other hint methods, this one never creates infoWindow, so an earlier hint
			// must exist.
			infoWindow.SetArrow(ArrowSide.top, ArrowPosition.end);
			infoWindow.SetText(
				Localization.GetString("training.levelup.tapSkillsUp"), 0.7f
				);
			infoWindow.Animate(0.33f, new Top(0.38f), new Right(0.06f));
		}

		private void Dialog_Intro_Closed(int exitCode)
		{
			dialogShowed_Intro = true;
			ShowCharacterHelp();
		}

		private void Dialog_Skill_Closed(int exitCode)
		{
			infoWindow.SetText(
				Localization.GetString("training.levelup.tapSkillsUp"), 0.7f
				).Show();
			// Places the hint at the same spot that ShowSkillDescriptionHelp animates to, but
			// without animation.
			infoWindow.style = "right:0.06sh;top:0.38sh;";
			infoWindow.SetArrow(ArrowSide.top, ArrowPosition.end);
		}

		override protected void Remove()
		{
			base.Remove();
			Manager.onEnvironmentStateChanged -= OnEnvironmentStateChanged;
			Manager.onGarageToolkitChanged -= OnToolkitChanged;
			Manager.onCharacterPerkLerned -= OnPerkLerned;
			Manager.onEnvironmentTransition -= EnvironmantsTransaction;
		}
	}
}
