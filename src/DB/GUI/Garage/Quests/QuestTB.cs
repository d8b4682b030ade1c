/*
 * Builds the garage quest screen: a list of visible quests sorted by preority, highest first, and
 * a panel for the selected quest showing its name, steps, reward icons and one of two buttons. The
 * list is given targetQuest; its currentThumb, if any, is the first quest loaded into the panel.
 * SetQuest moves the state and progress subscriptions from the previous quest to the new one and
 * redraws the panel. Progress events redraw the steps, state events also switch the buttons, and
 * reaching finished hides the panel. The constructor locks an atlas and loads two bundles, and
 * Remove releases them along with the subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using DB.Progress.Quests;
using DB.GUI.Garage.Storage.Chests;
using Rect = LanteTra.UI.Rect;

namespace DB.GUI.Garage.Quests
{
	/// <summary>
	/// Задания гаража: слева список видимых заданий (выполненные первыми), справа выбранное: шаги, награды,
	/// кнопка "выполнять" (VisibleQuest.BeginExecution) или "забрать награду" (Quest.Finish)
	/// </summary>
	public class QuestTB : Menu
	{
		/// <summary>
		/// Static: each new QuestTB overwrites it with the atlas it locks, and Remove unlocks that
		/// atlas by the name quests.
		/// </summary>
		public static Atlas atlas;

		private Thumbs.Container questList;
		/// <summary>
		/// When true, Activation also fades the quest list in around the menu's own activation.
		/// </summary>
		private bool animated;

		private Element questHolder;
		private Label titleLabel;
		private Element stepsHolder;
		private Element rewardsHolder;
		private Button_Blue executeButton;
		private Button_Green finishButton;

		/// <summary>
		/// The quest shown in the panel and the only one this menu is subscribed to; it is null
		/// before the first SetQuest and after that quest reaches finished.
		/// </summary>
		private VisibleQuest currentQuest;

		public QuestTB(LanteTra.Environment environment, VisibleQuest targetQuest, bool animated) : base(environment)
		{
			this.animated = animated;

			atlas = Atlas.LockTemporary("texture/gui/atlas/quests/", "quests");
			BundleManager.LoadBundle("textures/gui/bmp_quests", "bmp_quests");
			BundleManager.LoadBundle("textures/gui/bmp_icons_small", "icon_small");

			CreateQuestHolder();

			// OrderByDescending is a stable sort, so quests with equal preority keep their order
			// from FiltredList.
			List<VisibleQuest> quests = Quest.FiltredList<VisibleQuest>().OrderByDescending(q => q.preority).ToList();
			questList = new Thumbs.Container(this, targetQuest, quests);

			// With no current thumb the panel is hidden and currentQuest stays null.
			if (questList.currentThumb != null)
				SetQuest(questList.currentThumb.quest);
			else
				questHolder.Hide();
		}

		private void CreateQuestHolder()
		{
			questHolder = new Rect().Style("width:1.3sh;height:0.87sh;right:0.03sh;top:0.1sh;").AppendTo(container);

			titleLabel = new Label(new Unit(0.065f, SUnit.screenHeight), TextAlign.left, TextVAlign.top)
				.SetColorFilling(Color.white, new Color(0.55f, 0.75f, 0.98f), FontColorFilling.verticalGradient)
				.SDF_SetThreshold(0.06f, 0.5f)
				.Style("width:100%;height:0.07sh;top:0px;")
				.AppendTo(questHolder) as Label;

			new Label(new Unit(0.046f, SUnit.screenHeight)).SetText(Localization.GetString("quest.steps")).Style("width:100%;top:0.09sh;color:#999;").AppendTo(questHolder);
			stepsHolder = new Rect().Style("width:100%;height:0.3sh;top:0.15sh;").AppendTo(questHolder);

			new Label(new Unit(0.046f, SUnit.screenHeight)).SetText(Localization.GetString("quest.rewards")).Style("width:100%;top:0.46sh;color:#999;").AppendTo(questHolder);
			rewardsHolder = new Rect().Style("width:100%;height:0.1710sh;top:0.52sh;").AppendTo(questHolder);

			// Both buttons share the bottom-centre spot; UpdateButtons leaves at most one of them
			// visible.
			executeButton = new Button_Blue(Localization.GetString("quest.button.execute"), ExecuteTap).Style("center:0px;bottom:0px;").AppendTo(questHolder) as Button_Blue;
			finishButton = new Button_Green(Localization.GetString("quest.button.finish"), FinishTap).Style("center:0px;bottom:0px;").AppendTo(questHolder) as Button_Green;
		}

		public void SetQuest(VisibleQuest quest)
		{
			// Detach from the previous quest first, or its events would keep redrawing the panel
			// for the new one.
			if (currentQuest != null)
			{
				currentQuest.onStateChanged -= QuestStateChanged;
				currentQuest.onProgressChanged -= QuestProgressChanged;
			}
			currentQuest = quest;
			// quest must not be null, because it is subscribed to and read right away.
			currentQuest.onStateChanged += QuestStateChanged;
			currentQuest.onProgressChanged += QuestProgressChanged;

			questHolder.Show();
			titleLabel.SetText(quest.name);

			// Rewards are rebuilt from scratch, with each icon 0.15sh right of the one before, so
			// the third icon (i=2) sits at left 0.3sh.
			rewardsHolder.Empty();
			if (quest.rewards != null)
			{
				for (int i = 0; i < quest.rewards.Length; i++)
				{
					quest.rewards[i].CreateIcon().Style("left:" + (0.15f * i) + "sh;").AppendTo(rewardsHolder);
				}
			}

			UpdateSteps();
			UpdateButtons();
		}

		private void UpdateSteps()
		{
			stepsHolder.Empty();
			// Null steps leave the steps area empty.
			if (currentQuest.steps == null)
				return;

			for (int i = 0; i < currentQuest.steps.Length; i++)
			{
				QuestStep step = currentQuest.steps[i];
				// Completed steps are drawn green (#7f7) and the others white; step i sits at
				// 0.06*i sh, so the fourth step is at about 0.18sh.
				string color = step.complited ? "#7f7;" : "#fff;";
				float top = 0.06f * i;
				new Label(new Unit(0.042f, SUnit.screenHeight), TextAlign.left, TextVAlign.top).SetText(step.name)
					.Style("width:70%;height:0.05sh;left:0px;top:" + top + "sh;color:" + color).AppendTo(stepsHolder);
				new Label(new Unit(0.042f, SUnit.screenHeight), TextAlign.right, TextVAlign.top).SetText(step.prorgessString)
					.Style("width:30%;height:0.05sh;right:0px;top:" + top + "sh;color:" + color).AppendTo(stepsHolder);
			}
		}

		private void UpdateButtons()
		{
			// A complited quest offers only the reward button; any other state hides it and lets
			// executingAllow decide whether execute is shown.
			if (currentQuest.state == QuestState.complited)
			{
				finishButton.Show();
				executeButton.Hide();
			}
			else
			{
				finishButton.Hide();
				if (currentQuest.executingAllow)
					executeButton.Show();
				else
					executeButton.Hide();
			}
		}

		private void QuestStateChanged(Quest quest)
		{
			// On finished the quest leaves the panel: the handlers come off, currentQuest is
			// cleared and the panel hides, so Remove later finds nothing to unsubscribe.
			if (quest.state == QuestState.finished)
			{
				quest.onStateChanged -= QuestStateChanged;
				quest.onProgressChanged -= QuestProgressChanged;
				currentQuest = null;
				questHolder.Hide();
				return;
			}
			UpdateSteps();
			UpdateButtons();
		}

		private void QuestProgressChanged(Quest quest)
		{
			UpdateSteps();
		}

		/// <summary>
		/// Both taps need currentQuest; their buttons live in questHolder, which is hidden whenever
		/// currentQuest is null.
		/// </summary>
		private void ExecuteTap()
		{
			currentQuest.BeginExecution();
		}

		private void FinishTap()
		{
			currentQuest.Finish();
		}

		public override void Activation(Action onComplited)
		{
			// The order matters: the list is prepared before base.Activation and started after it.
			if (animated)
				questList.PrepareToFade();
			base.Activation(onComplited);
			if (animated)
				questList.Activation();
		}

		public override void Remove()
		{
			// Null here means there is no selection or the quest already finished and was
			// unsubscribed in QuestStateChanged.
			if (currentQuest != null)
			{
				currentQuest.onStateChanged -= QuestStateChanged;
				currentQuest.onProgressChanged -= QuestProgressChanged;
			}
			base.Remove();
			// Releases, under the same names, what the constructor locked and loaded.
			Atlas.UnlockTemporary("quests");
			BundleManager.UnloadBundle("bmp_quests");
			BundleManager.UnloadBundle("icon_small");
		}
	}
}
