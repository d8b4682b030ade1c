/*
 * A left-edge column of up to four quest shortcuts. The Manager events for scripts being added,
 * removed and completed only set a rebuild flag. The next Update then clears the children and
 * recreates shortcuts for the highest-priority visible quests, so several events in one frame lead
 * to a single rebuild. Remove detaches the three event handlers.
 */
namespace DB.GUI.Garage.Quests
{
	using System;
	using System.Collections.Generic;
	using DB.Events;
	using DB.Progress.Quests;
	using LanteTra;
	using LanteTra.UI;
	using LanteTra.UI.Animations;
	using UnityEngine;

	public class ShortcutHolder : LanteTra.UI.Rect
	{
		List<QuestShortcut> actionIcons;
		public ShortcutHolder()
		{
			Style("color:#fff2;height:0.7sh;width:0.2157sh;top:0.1381sh;left:0sh;").AppendToRoot();

			obstruct3D = false;

			actionIcons = new List<QuestShortcut>(4);

			Manager.onScriptAdded += ScreptAdded;
			Manager.onScriptRemove += ScriptRemoved;
			Manager.onScriptComplited += ScriptComplited;

			// Makes the first Update build the initial list.
			needRebuildList = true;

		}

		private void ScriptComplited(Script_Complited evnt)
		{
			needRebuildList = true;
		}

		private void ScreptAdded(Script_Added evnt)
		{
			needRebuildList = true;
		}

		private void ScriptRemoved(Script_Remove evnt)
		{
			needRebuildList = true;
		}

		private void UpdateList()
        {
            // Discards the current children and the tracked list before rebuilding from scratch.
            Empty();
            actionIcons.Clear();
            var list = Quest.FiltredList<VisibleQuest>();
            //Сортируем список по горячности и по ID
            list.Sort((a, b) =>
            {
                // Descending by priority, with ties ascending by id. For example, priorities 2, 5,
                // 5 with ids 9, 3, 7 order as (5,3), (5,7), (2,9).
                int c = b.preority.CompareTo(a.preority);
                if (c == 0)
                {
                    c = a.id.CompareTo(b.id);
                }
                return c;
            });


            // At most four shortcuts are made; further quests in the sorted list get none.
            for (int i = 0; i<list.Count && i<4;++i)
			{
				VisibleQuest action = list[i];
				QuestShortcut ai = null;
				ai = new QuestShortcut(action);
				ai.right = new Unit(0);
				ai.AppendTo(this);

				actionIcons.Add(ai);
			}

            for (int i = 0; i < actionIcons.Count; ++i)
            {
                QuestShortcut icon = actionIcons[i];
                // Spacing of 0.1736sh is slightly more than the 0.1710sh shortcut height, so the
                // fourth shortcut sits at 0.5208sh.
                icon.top = new ScreenHeight(i * 0.1736f);
            }
        }

        public void Desable()
        {
            // Slides left off screen over 0.3 s and hides when the animation completes.
            Animate(0.3f, ()=>Hide(), new KeyFrame[] { new Left(-0.21f) });
        }

        public void Enable()
        {
            Show();
            Animate(0.3f, new KeyFrame[] { new Left(0.000f) });
        }

		bool needRebuildList;
		public override void Update()
		{
			base.Update();
			if(needRebuildList)
			{
				// The flag is cleared before rebuilding, so an event raised during UpdateList
				// schedules another rebuild on the next frame.
				needRebuildList = false;
				UpdateList();
			}


		}

		public override void Remove()
		{
			base.Remove();

			Manager.onScriptAdded -= ScreptAdded;
			Manager.onScriptRemove -= ScriptRemoved;
			Manager.onScriptComplited -= ScriptComplited;

		}
	}
}
