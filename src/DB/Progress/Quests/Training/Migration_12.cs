/*
 * Shows a one-time notice over the first car selection screen. On every state change of a
 * FirstCarSelect environment, its standard action is blocked and ResourcesLoaded is hooked to its
 * resource event. When resources load, a message box appears, and closing it starts the
 * environment's dialog.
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
using DB.PremiumShop.Actions;
using LanteTra;
using System;
using System.Collections.Generic;

namespace DB.Progress.Quests.Training
{
	public class Migration_12 : HiddenQuest
	{
		private FirstCarSelect environment;
		
		public Migration_12() : base (QuestID.training_Migration_12)
		{
		}

		public override void Init()
		{
			base.Init();
			Manager.onEnvironmentStateChanged += EnvironmentStateChanged;
		}

		private void EnvironmentStateChanged(Environment_StateChanged evnt)
		{
			FirstCarSelect environment = evnt.environment as FirstCarSelect;
			if (environment != null)
			{
				environment.BlockStandartAction();
				// Stored for the message box close handler.
				this.environment = environment;
				// Removing before adding keeps a single subscription across repeated state changes
				// of the same environment.
				environment.onResourceLoaded -= ResourcesLoaded;
				environment.onResourceLoaded += ResourcesLoaded;
			}
		}

		private void ResourcesLoaded()
		{
			var MessageBox = new GUI.Popup.MessageBox(Localization.GetString("popup.something_new_12.title"), Localization.GetString("popup.something_new_12.text"));
			MessageBox.BindCloseAction(delegate 
				{
					UnityEngine.Debug.Log("Все закрыто!");
					environment.StartDialog();
				});

			// Resizes the message box background after the close action is bound.
			MessageBox.windowBack.Style("width:0.8sh;height:0.47sh;");
		}

		override protected void Remove()
		{
			base.Remove();
			Manager.onEnvironmentStateChanged -= EnvironmentStateChanged;
		}
	}
}
