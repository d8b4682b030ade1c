/*
 * Walks the player through a first craft in the garage tuning tree. The first time an owner garage
 * reports its removed state, it pushes a tuning tree toolkit. When that toolkit appears, it resets
 * upgrade 5 if it is installed, adjusts resource counts, leaves only upgrade 5 clickable and
 * blocks escape. Selecting upgrade 5 points a hint at the bolt slot, choosing bolt in the resource
 * window points at its create button, and any crafting-sourced resource change re-enables icons
 * and slots and completes the quest. Remove clears the hints, the resource window and the escape
 * action.
 */
using System.Collections.Generic;
using System.Runtime;
using System.Security.Authentication;
using UnityEngine;
using DB.Cards;
using DB.Cars;
using DB.Environments;
using DB.Events;
using DB.GUI;
using DB.GUI.Garage.Tuning;
using DB.GUI.Tutorial;
using LanteTra;

namespace DB.Progress.Quests.Training
{
	public class FirstCrafting : HiddenQuest
	{
		/// <summary>
		/// AfterCreate sets it and the first qualifying garage event clears it, so the tree is
		/// pushed at most once.
		/// </summary>
		bool needShowTuning;
		OwnerGarage garageEnv;

		TreeElement[] upgrades;

		InfoWindow selectUpgradeInfo;
		InfoWindow resourceInfo;
		InfoWindow craftInfo;
		
		MenuTuningTree tuningTree;
		ResourceSlot[] slots;

		public FirstCrafting() : base(QuestID.training_FirstCrafting) {}

		public override void AfterCreate()
		{
			base.AfterCreate();
			needShowTuning = true;
		}

		public override void Init()
		{
			base.Init();
			
			Manager.onEnvironmentStateChanged += EnvironmentStateChanged;
			Manager.onGarageToolkitChanged += ToolkitChanged;
			ResourceDescripter.onWindowOpened += ResourceDescripterOpened;
			Manager.onResource_CountChanged += ResourceCountChanged;
		}

		void EnvironmentStateChanged(Environment_StateChanged evnt)
		{
			// Captures the garage on its removed state; later hints and the escape action use
			// garageEnv.
			if (evnt.environment is OwnerGarage && evnt.state == Environment_State.removed)
			{
				garageEnv = evnt.environment as OwnerGarage;
				if (needShowTuning)
				{
					needShowTuning = false;
					garageEnv.garageGUI.PushToolkit(new MenuTuningTree(garageEnv, 0));
				}
			}
		}

		void ToolkitChanged(Garage_ToolkitChanged evnt)
		{
			tuningTree = evnt.toolkit as MenuTuningTree;
			if (tuningTree != null)
			{
				Debug.Log("Это дерево тюнинга");

				tuningTree.onElementSelect += TuningElementSelected;
				
				upgrades = tuningTree.iconHolder.treeElements;
				// Blocks escape while the tutorial runs; Remove pops this action.
				garageEnv.PushEscapeAction(() => false);

				// If upgrade 5 is already installed, it is reset and stock is prepared: metal gets
				// 2 more when below 2 (1 becomes 3), bolts are zeroed, and a belt and a sheave are
				// each added when none exist. The case is logged as a metrics issue.
				if (Car.selected.GetUpgradeState(5))
				{
					Car.selected.ResetUpgrade(5);

					var _count = Resource.GetResource(ResourceID.metall).count;
					if (_count < 2)
					{
						Resource.GetResource(ResourceID.metall).AddCount(2, ResourceSource.quest);
					}

					_count = Resource.GetResource(ResourceID.bolt).count;
					if (_count != 0)
					{
						Resource.GetResource(ResourceID.bolt).AddCount(-_count, ResourceSource.quest);
					}

					_count = Resource.GetResource(ResourceID.belt).count;
					if (_count == 0)
					{
						Resource.GetResource(ResourceID.belt).AddCount(1, ResourceSource.quest);
					}
					
					_count = Resource.GetResource(ResourceID.sheave).count;
					if (_count == 0)
					{
						Resource.GetResource(ResourceID.sheave).AddCount(1, ResourceSource.quest);
					}
					
					Metrics.LogEvent("issue", new MetricEventParam[] { new MetricEventParam("Sheaves_Already_Installed", new MetricEventParam[0]) });
				}
				
				// Null entries are skipped; only upgrade 5 keeps input and gets the hint, and
				// every other icon ignores events.
				foreach (var _upgrade in upgrades)
				{
					if(_upgrade==null)
						continue;
					
					if(_upgrade.upgrade.id == 5)
					{
						selectUpgradeInfo = new InfoWindow().SetText(Localization.GetString("training.craft.selectUpgrade"),0.7f)
						                             .SetArrow(ArrowSide.top).StartArrawAnimation()
						                             .Style("top:0.15sh;center:0px;")
						                             .SetOuter(true, null)
						                             .AppendTo(_upgrade.icon) as InfoWindow;
					}
					else
					{
						_upgrade.icon.IgnoreEvents(true);
					}
				}
			}
		}

		void TuningElementSelected(UpgradeDesc desc)
		{
			// Picking upgrade 5 hides its hint and points a new one at the bolt slot, replacing
			// any earlier resource hint. Picking another upgrade fades the upgrade hint back in if
			// it is hidden.
			if (desc.id == 5)
			{
				selectUpgradeInfo.FadeOutRecursively(0.2f);
				
				slots = tuningTree.bottomMenu.resourceHolders;
				if(resourceInfo!=null)
					resourceInfo.Remove();
				
				resourceInfo = new InfoWindow().SetText(Localization.GetString("training.craft.selectPart"),0.7f)
                                        .SetArrow(ArrowSide.bottom).StartArrawAnimation()
				                        .Style("top:-0.19sh;center:0px;")
				                        .SetOuter(garageEnv.gui.rootNode) as InfoWindow;

				foreach (var _slot in slots)
				{
					if (_slot.resource.resource == ResourceID.bolt)
					{
						// Stops at the first bolt slot, which is the only slot enabled here.
						resourceInfo.AppendTo(_slot);
						_slot.IgnoreEvents(false);
						break;
					}
				}
			}
			else
			{
				if (!selectUpgradeInfo.realVisible)
				{
					selectUpgradeInfo.FadeInRecursively(0.2f);
				}
			}
		}

		ResourceDescripter currentResoutceWindow;
		void ResourceDescripterOpened(ResourceDescripter window)
		{
			Debug.Log("окошко открыто!");
			// Kept so ResourceSelected can find the create button; closing the window shows the
			// slot hint again.
			currentResoutceWindow = window;
            window.onReseourceSelected+=ResourceSelected;
			window.onClosed += () =>
			                   {
				                   if(resourceInfo!=null)
				                   	resourceInfo.Show();
			                   };
		}

		void ResourceSelected(ResourceID resourceId)
		{
			Debug.Log("Ресурс "+resourceId);
			if (resourceId == ResourceID.bolt)
			{
				// Looked up by child path; if it is absent, no craft hint is shown.
				var button = currentResoutceWindow["container/createButton"];
				if(button==null)
					return ;
				
				// The slot hint is hidden while the craft hint points at the create button.
				resourceInfo.Hide();
				craftInfo = new InfoWindow().SetText(Localization.GetString("training.craft.craftButton"),0.7f)
					.SetArrow(ArrowSide.top).StartArrawAnimation()
				    .Style("top:0.17sh;center:0px;")
                    .SetOuter(garageEnv.gui.rootNode)
                    .AppendTo(button) as InfoWindow;
			}
		}

		void ResourceCountChanged(Resource_CountChanging evnt)
		{
			// Only crafting-sourced changes finish the step, so the quest-sourced adjustments made
			// in ToolkitChanged do not count.
			if (evnt.source == ResourceSource.craft)
			{
				if (upgrades != null)
				{
					foreach (var _upgrade in upgrades)
					{
						if(_upgrade==null)
							continue;
						
						if (!_upgrade.icon.removed)
						{
							_upgrade.icon.IgnoreEvents(false);
						}
					}
				}

				// Restores input to every slot that is still present.
				foreach (var _slot in slots)
				{
					if (!_slot.removed)
					{
						_slot.IgnoreEvents(false);
					}
				}
				
				if(tuningTree!=null)
					tuningTree.onElementSelect -= TuningElementSelected;
				
				Complite();
			}
		}

		public override void Complite()
		{
			base.Complite();
			
			// Completion sets a progress flag and records a milestone.
			GameProgress.SetFlag(ProgressFlag.__Legacy__partition_available_upgrade_styling_wheels);
			DB.Progress.MetaData.GameMetaData.milestones.Reach("First Craft");
		}

		protected override void Remove()
		{
			base.Remove();
			
			if (craftInfo != null && !craftInfo.removed)
			{
				craftInfo.Remove();
			}
			if (resourceInfo!=null && !resourceInfo.removed)
			{
				resourceInfo.Remove();
			}
			if (selectUpgradeInfo != null && !selectUpgradeInfo.removed)
			{
				selectUpgradeInfo.Remove();
			}
			
			// Closes the resource window kept by ResourceDescripterOpened and pops the escape
			// action pushed in ToolkitChanged.
			currentResoutceWindow.Remove();
			garageEnv.PopEscapeAction();

			Manager.onEnvironmentStateChanged -= EnvironmentStateChanged;
			Manager.onGarageToolkitChanged -= ToolkitChanged;
			ResourceDescripter.onWindowOpened -= ResourceDescripterOpened;
			Manager.onResource_CountChanged -= ResourceCountChanged;
		}
	}
}
