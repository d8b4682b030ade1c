/*
 * Runs queued reward screens one at a time in a shared parent element. ExecuteNext pops the head
 * and passes it a continuation, and the screen then calls Complited, which clears the parent's
 * children unless blockClearing is set and starts the next screen. An empty queue fires the final
 * callback from ExecuteRewards once. DesableRewards, which EnableRewards hooks to restart
 * preparation, drops the queue, the parent and the callback.
 */
using System;
using System.Collections.Generic;
using LanteTra.UI;
using DB.GUI.Race.RaceEnded.Results;

namespace DB.Activty
{
	/// <summary>
	/// Очередь экранов наград (после гонки, открытия сундука, повышения уровня).
	/// Экраны показываются по одному в общем контейнере; следующий начинается, когда текущий вызовет Complited()
	/// </summary>
	public class RewardAction
	{
		private static LinkedList<RewardAction> queue = new LinkedList<RewardAction>();
		private static bool _rewardAvailable = false;
		private static Element queueParent;
		private static Action queueComplited;

		public static bool rewardAvailable { get { return _rewardAvailable; } }

		public Element parentElement;
		// не очищать контейнер после экрана: он убирает своё сам
		public bool blockClearing = false;
		private Action onComplited;

		public static void EnableRewards()
		{
			queue.Clear();
			_rewardAvailable = true;
			// a restart ends the screens that would have taken the rewards
			LanteTra.Application.onApplicationRestartPreparing -= DesableRewards;
			LanteTra.Application.onApplicationRestartPreparing += DesableRewards;
		}

		public static void DesableRewards()
		{
			queue.Clear();
			_rewardAvailable = false;
			queueParent = null;
			queueComplited = null;
		}

		public static void EnqueueRewards(RewardAction reward)
		{
			queue.AddLast(reward);
		}

		public static void AddRewardToBegin(RewardAction reward)
		{
			queue.AddFirst(reward);
		}

		public static RewardAction Create(RewardActionInfo info)
		{
			switch (info.id)
			{
				case RewardActionType.regionOpened:
					return new DB.GUI.Race.RaceEnded.RegionOpened(info.param);
			}
			return null;
		}

		public static void ExecuteRewards(Element parentElement, Action onComplited)
		{
			queueParent = parentElement;
			queueComplited = onComplited;
			ExecuteNext();
		}

		private static void ExecuteNext()
		{
			if (queue.Count == 0)
			{
				// Cleared before the call, so a callback that starts another run keeps the new
				// callback it stores.
				Action complited = queueComplited;
				queueComplited = null;
				if (complited != null)
				{
					complited();
				}
				return;
			}
			RewardAction reward = queue.First.Value;
			// Dequeued before Execute, so a screen that completes at once finds the next item at
			// the head.
			queue.RemoveFirst();
			reward.Execute(() =>
			{
				if (!reward.blockClearing)
				{
					reward.parentElement.EachChildren((e) => { e.Remove(); });
				}
				ExecuteNext();
			}, queueParent);
		}

		protected virtual void Execute(Action onComplited, Element parentElement)
		{
			this.onComplited = onComplited;
			this.parentElement = parentElement;
		}

		protected void Complited()
		{
			// Nulling first makes the continuation fire at most once per Execute, even if
			// Complited is called twice.
			Action complited = onComplited;
			onComplited = null;
			if (complited != null)
			{
				complited();
			}
		}
	}
}
