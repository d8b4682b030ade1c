/*
 * A right-edge column of shop-action icons. It first builds one icon for each non-silent action in
 * ShopAction.actionList, then follows the Manager start and removal events to add or drop icons.
 * The icon texture bundle is loaded when the list goes from empty to its first icon, and unloaded
 * when the last icon is removed. Icons are stacked top to bottom by list index. Remove detaches
 * both event handlers.
 */
namespace DB.GUI.Garage.Actions
{
	using System.Collections.Generic;
	using DB.PremiumShop.Actions;
	using DB.Events;
	using LanteTra;
	using LanteTra.UI;
	using LanteTra.UI.Animations;
	using UnityEngine;

	public class ActionsHolder : LanteTra.UI.Rect
	{
		List<ActionsIcon> actionIcons;
		public ActionsHolder()
		{
			Style("color:#fff0;height:0.5sh;width:0.25sh;top:0.35sh;right:0px;").AppendToRoot();

			obstruct3D = false;

			actionIcons = new List<ActionsIcon>(5);
			var list = ShopAction.actionList;
			for (int i = 0; i < list.Count; i++)
			{
				var action = list[i];
				if(action != null && !action.silent)
				{
					AddAction(action);
				}
			}

			RepositionIcons();


			Manager.onShopActionStarted += NewActionStarted;
			Manager.onShopActionRemoved += ActionRemoved;
		}

		void NewActionStarted(Shop_Action_Started evnt)
		{
			if(evnt.action.silent) return;

			// Must run before the icon is added to actionIcons, because it loads the bundle only
			// while the list is still empty.
			CheckResources();
			var ai = new ActionsIcon(evnt.action);
			ai.AppendTo(this);
			actionIcons.Add(ai);

			RepositionIcons();
		}

		void ActionRemoved(Shop_Action_Removed evnt)
		{
			for (int i = 0; i < actionIcons.Count; ++i)
			{
				var icon = actionIcons[i];
				// Matches by reference to the action object, and only the first matching icon is
				// removed.
				if (icon.action == evnt.action)
				{
					Debug.Log("Это нужная иконка!");
					actionIcons.RemoveAt(i);
					icon.Remove();
					if(actionIcons.Count == 0)
					{
						BundleManager.UnloadBundle("bmp_actions_icons");
					}
					break;
				}
			}
			RepositionIcons();
		}

		void CheckResources()
		{
			if(actionIcons.Count == 0)
			{
				BundleManager.LoadBundle("textures/gui/actions/bmp_action_icons","bmp_actions_icons");
			}
		}

		void AddAction(ShopAction action)
		{
			CheckResources();
			var ai = new ActionsIcon(action);
			ai.AppendTo(this);
			actionIcons.Add(ai);
		}

		void RepositionIcons()
		{
			for (int i = 0; i < actionIcons.Count; ++i)
			{
				ActionsIcon icon = actionIcons[i];
				// Each slot is 0.2 screen heights, so the third icon (i = 2) sits at 0.4sh.
				icon.top = new ScreenHeight(i*0.2f);
			}
		}

		public void Desable()
        {
            // Slides off to the right over 0.3 seconds and hides only when the animation ends.
            Animate(0.3f, ()=>Hide(), new KeyFrame[] { new Right(-0.21f) });
        }

		public void Enable()
		{
			Show();
			Animate(0.3f, new KeyFrame[] { new Right(0.0302f) });
		}

		public override void Remove()
		{
			base.Remove();
			Manager.onShopActionStarted -= NewActionStarted;
			Manager.onShopActionRemoved -= ActionRemoved;
		}
	}
}
