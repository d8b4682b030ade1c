/*
 * Runs the end-of-race reward screen for the first race member. It builds a list of reward items
 * from that member's race result, then plays them one at a time through a timed ActionSequence.
 * Each item adds its silver and experience to running totals, which are shown by counting labels
 * and by an experience bar. Execute queues the work in order: the base layout, then four steps per
 * item, then a final step that may apply a multiplier and credits the totals to the player. The
 * queued steps share the money, expa and levelUp fields. A tap on the parent element either
 * hurries the sequence or, once the reward is credited, detaches the handler and reports
 * completion.
 */
namespace DB.GUI.Race.RaceEnded.Results
{
	using DB.Activty;
	using DB.Race;
	using DB.Race.Drag;
	using LanteTra;
	using LanteTra.UI;
	using LanteTra.UI.Animations;
	using LanteTra.UI.Animations.Label;
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using DB.Progress;
	using DB.Events;
	using Rect = LanteTra.UI.Rect;
	using Event = LanteTra.UI.Event;
	using Color = LanteTra.UI.Animations.Color;

	public class Rewards : RewardAction
	{

		private ProgressState[] membersProgres;
		private DB.Race.Race race;
		private Atlas raceEndedAtlas;
		private Atlas sharedAtlas;

		private Element rewardContainer;
		private Element leftContainer;
		private Element rightContainer;

		private Element expaBG;
		private Element expaCurrent;
		private Element expaDelta;

		private Label levelCurrent;
		private Label levelNext;
		private Label totalSilver;
		private Label totalExpa;

		/// <summary>
		/// Set only by CollectRewards, and it decides what ParentTap does with a tap.
		/// </summary>
		private bool rewardCollected;

		/// <summary>
		/// Timed queue that every visual and reward step is added to. The order of Add calls is the
		/// order in which the steps play.
		/// </summary>
		private ActionSequence actionList;

		/// <summary>
		/// Snapshot of the player's level range taken in Execute. LevelProgressChenged measures the
		/// accumulated expa against its current, minExpa and maxExpa.
		/// </summary>
		private LevelProgress levelProgress;

		public Rewards(DB.Race.Race race)
		{
			this.race = race;

			// Indexes members 0 and 1, so construction needs a race with at least two members.
			membersProgres = new ProgressState[] { race.members[0].progress, race.members[1].progress };

			raceEndedAtlas = Atlas.Get("raceEnding");
			sharedAtlas = Atlas.Get("shared");
		}

		private List<RewardItem> rewardList;

		private Incrementor silverIncrement;
		private Incrementor expaIncrement;

		/// <summary>
		/// Scales the duration of the experience bar animations: timing * 0.1f gives 0.1 with the
		/// value 1.
		/// </summary>
		private const float timing = 1.0f;

		/// <summary>
		/// The call order matters. CreateBaseGUI queues the step that assigns leftContainer,
		/// rightContainer, expaDelta and the total labels, and the per-item steps that use them are
		/// queued after it. rewardList must be filled before ApplayRewards walks it.
		/// InitFinalProcessing comes last so the final step follows every item.
		/// </summary>
		protected override void Execute(Action onComplited, Element parentElement)
		{
			base.Execute(onComplited, parentElement);

			// Subscribed here and unsubscribed in Remove, which runs only after the reward is
			// collected.
			parentElement.onTap += ParentTap;

			actionList = new ActionSequence(15, true);

			levelProgress = PlayerState.GetLevelProgress();

			rewardList = new List<RewardItem>(10);

			silverIncrement = new Incrementor(0.25f);
			expaIncrement = new Incrementor(0.25f);

			CreateBaseGUI();
			CreateRewards();
			ApplayRewards();
			InitFinalProcessing();
		}

		private void CreateBaseGUI()
		{
			// Only this outer container is created at once. Everything inside it is built by the
			// first queued action, so the other element fields stay null until that step runs.
			rewardContainer = new Rect().Style("width:1.3333sh;height:0.5960sh;center:0sh;top:0.23sh;z-index:5;").AppendTo(parentElement).SetName("ResultWindow");

			actionList.Add(0.5f, () =>
			{
				new TexturedRect()
					.SetSprite(raceEndedAtlas["splitter.v"], SpriteSetMode.textureAndSize)
					.Style("center:0px;middle:0.1sh;color:#fff1;")
					.Animate(0.3f, new Middle(-0.03f), new Color(UnityEngine.Color.white))
					.AppendTo(rewardContainer).SetName("splitter");

				leftContainer = new Rect()
					.SetName("leftContainer")
					.Style("height:0.552sh;width:0.640sh;")
					.AppendTo(rewardContainer);

				rightContainer = new Rect()
					.SetName("rightContainer")
					.Style("height:0.552sh;width:0.640sh;right:0px;")
					.AppendTo(rewardContainer);

				var titleBack = new TexturedRect()
					.SetSprite(raceEndedAtlas["reward.header.back"], SpriteSetMode.textureAndSize)
					.Style("width:100%;height:0.0723sh;top:0.0sh;")
					.AppendTo(rewardContainer).SetName("titleBack")
					.Animate(0.4f, new Color(UnityEngine.Color.white));

				var titleSplitter = new StretchHorizontal(0.2f.sh())
					.SetSprite(raceEndedAtlas["reward.header.splitter"], 30f.px())
					.Style("left:0px;width:100%;bottom:0px;")
					.AppendTo(titleBack).Animate(0.6f, new Color(UnityEngine.Color.white));

				var title = new Label(0.064f.sh())
					.SetLineHeight(1f).SDF_SetThreshold(0.1f, 0.5f)
					.SetText(Localization.GetString("race.ending.reward.2"))
					.Style("width:0.2447sh;height:0.0328sh;left:0.04sh;top:0.02sh;color:#fff0;")
					.Animate(0.4f, new Top(-0.007f), new Color(UnityEngine.Color.white))
					.AppendTo(titleBack) as Label;

				expaBG = new StretchHorizontal(0.00789f.sh())
					.SetSprite(raceEndedAtlas["level.back"], 6f.px())
					.Style("width:0.4015sh;center:0px;top:0.37sh;")
					.Render_VertexProcessing(RMode_VetrexProcess.morphMatrix).SetMatrixMeshModif(new Vector4(0.0f, 0.0f, -0.3f, 0.0f))
					.AppendTo(rightContainer);

				expaCurrent = new StretchHorizontal(0.00789f.sh())
					.SetSprite(raceEndedAtlas["level.current"], 6f.px())
					.Render_VertexProcessing(RMode_VetrexProcess.morphMatrix).SetMatrixMeshModif(new Vector4(0.0f, 0.0f, -0.3f, 0.0f))
					.AppendTo(expaBG);

				// Hidden until the first reward step shows it at zero width.
				expaDelta = new StretchHorizontal(0.00789f.sh())
					.SetSprite(raceEndedAtlas["level.delta"], 6f.px())
					.Style("width:0.13sh;right:-0.px;z-index:10;")
					.Render_VertexProcessing(RMode_VetrexProcess.morphMatrix).SetMatrixMeshModif(new Vector4(0.0f, 0.0f, -0.3f, 0.0f))
					.AppendTo(expaCurrent).Hide();

				// Maps progress 0..1 onto a bar width of 0.015..0.4015 sh. For example, progress
				// 0.5 gives 0.015 + 0.3865 * 0.5 = 0.20825 sh.
				expaCurrent.width = Mathf.Lerp(0.015f, 0.4015f, levelProgress.progress).sh(); ;

				// Shows the player's level before this reward. levelNext shows that level plus
				// one.
				levelCurrent = new Label(0.05f.sh(), TextAlign.center)
					.SetLineHeight(1f).SDF_SetThreshold(0.1f, 0.5f)
					.SetText(PlayerState.level.ToString())
					.SDF_Effect_Stroke(UnityEngine.Color.black, 0.3f, 0.7f)
					.Style("width:0.06sh;height:0.05sh;left:0.058sh;top:0.355sh;color:#fff0;")
					.Animate(0.4f, new Color(UnityEngine.Color.white))
					.AppendTo(rightContainer).SetOuter(parentElement) as Label;

				levelNext = new Label(0.05f.sh(), TextAlign.center)
					.SetLineHeight(1f).SDF_SetThreshold(0.1f, 0.5f)
					.SetText((PlayerState.level + 1).ToString())
					.SDF_Effect_Stroke(UnityEngine.Color.black, 0.3f, 0.7f)
					.Style("width:0.06sh;height:0.05sh;left:0.514sh;top:0.355sh;color:#fff0;")
					.Animate(0.4f, new Color(UnityEngine.Color.white))
					.AppendTo(rightContainer).SetOuter(parentElement) as Label;

				var silverHolder = new TexturedRect()
					.SetSprite(raceEndedAtlas["reward.digit.holder"], SpriteSetMode.textureAndSize)
					.Style("width:0.5sh;color:#fff0;center:0px;top:0.125sh;").Animate(0.5f, new Color(UnityEngine.Color.white))
					.AppendTo(rightContainer).SetName("silverHolder");

				// Starts at "0" and is rewritten by silverIncrement.onUpdate as the total counts
				// up.
				totalSilver = new Label(0.07f.sh())
					.MakeDynamic()
					.SetLineHeight(1f).SDF_SetThreshold(0.1f, 0.5f)
					.SetAutosize(false, false)
					.SetTextAreaSize(new Vector2(400f, 60f))
					.SetText("0")
					.Style("width:0.06sh;height:0.05sh;left:0.22sh;top:0.003sh;")
					.Animate(0.4f, new Color(UnityEngine.Color.white))
					.AppendTo(silverHolder) as Label;

				// Starts transparent. The first reward step fades it in by looking it up as
				// "silverHolder/icon", so these names must match that path. The experience icon
				// below is reached the same way through "cogsHolder/icon".
				new TexturedRect()
					.SetSprite(sharedAtlas["icon.silver.45"], SpriteSetMode.textureAndSize)
					.Style("left:0.15sh;top:0.02sh;color:#fff0;")
					.AppendTo(silverHolder).SetName("icon");

				var expaHolder = new TexturedRect()
					.SetSprite(raceEndedAtlas["reward.digit.holder"], SpriteSetMode.textureAndSize)
					.Style("width:0.5sh;color:#fff0;center:0px;top:0.240sh;").Animate(0.5f, new Color(UnityEngine.Color.white))
					.AppendTo(rightContainer).SetName("cogsHolder");

				totalExpa = new Label(0.07f.sh())
					.MakeDynamic()
					.SetLineHeight(1f).SDF_SetThreshold(0.1f, 0.5f)
					.SetAutosize(false, false)
					.SetTextAreaSize(new Vector2(400f, 60f))
					.SetText("0")
					.Style("width:0.06sh;height:0.05sh;left:0.22sh;top:0.003sh;")
					.Animate(0.4f, new Color(UnityEngine.Color.white))
					.AppendTo(expaHolder) as Label;

				new TexturedRect()
					.SetSprite(sharedAtlas["icon.expa.45"], SpriteSetMode.textureAndSize)
					.Style("left:0.15sh;top:0.02sh;color:#fff0;")
					.AppendTo(expaHolder).SetName("icon");
			});
		}

		/// <summary>
		/// Builds the item list for member 0: a win or lose base item, an optional heating tier, a
		/// start or reaction tier for drag races, best and good shift counts, and a style item. The
		/// member's own adjustments are applied later, in ApplayRewards.
		/// </summary>
		private void CreateRewards()
		{
			RaceMember member = race.members[0];
			ProgressState progress = race.members[0].progress;

			if (progress.winner)
			{
				rewardList.Add(new RewardItem("reward.icon.win", Localization.GetString("race.ending.reward.win"), race.activity.winMoney, race.activity.winExpa));
			}
			else
			{
				rewardList.Add(new RewardItem("reward.icon.win", Localization.GetString("race.ending.reward.lose"), race.activity.looseMoney, race.activity.looseExpa));
			}

			// Only an exact 1.0 earns the best tier. For example, 0.8 falls to heatGood (75
			// silver, 6 exp), and anything below 0.5 adds no heating item.
			if (progress.heatingState == 1.0f)
			{
				rewardList.Add(new RewardItem("reward.icon.heating", Localization.GetString("race.ending.reward.heatBest"), 100, 12));
			}
			else if (progress.heatingState >= 0.75f)
			{
				rewardList.Add(new RewardItem("reward.icon.heating", Localization.GetString("race.ending.reward.heatGood"), 75, 6));
			}
			else if (progress.heatingState >= 0.50f)
			{
				rewardList.Add(new RewardItem("reward.icon.heating", Localization.GetString("race.ending.reward.heatNormal"), 50, 3));
			}

			// Only Drag_Base races get a start item. Classic mode uses the start wording, expert
			// and rollon use the reaction wording, and any other mode adds nothing.
			var drag = race as Drag_Base;
			if (drag != null)
			{
				switch (drag.mode)
				{
					case DragRaceMode.classic:
						{
							if (progress.startingTier == TierOfStarting.tier_best)
							{
								rewardList.Add(new RewardItem("reward.icon.start", Localization.GetString("race.ending.reward.bestStart"), 75, 10, false));
							}
							else if (progress.startingTier == TierOfStarting.tier_good)
							{
								rewardList.Add(new RewardItem("reward.icon.start", Localization.GetString("race.ending.reward.goodStart"), 50, 5, false));
							}
							break;
						}

					case DragRaceMode.expert:
					case DragRaceMode.rollon:
						{
							if (progress.startingTier == TierOfStarting.tier_best)
							{
								rewardList.Add(new RewardItem("reward.icon.start", Localization.GetString("race.ending.reward.bestReaction"), 75, 10, false));
							}
							else if (progress.startingTier == TierOfStarting.tier_good)
							{
								rewardList.Add(new RewardItem("reward.icon.start", Localization.GetString("race.ending.reward.goodReaction"), 50, 5, false));
							}
							break;
						}
				}
			}

			// A single best shift pays 50 silver and 5 exp. Several pay 50 silver and 4 exp each,
			// so 3 shifts give 150 silver, 12 exp and the name suffix " x3".
			if (progress.shiftingBest > 0)
			{
				int count = progress.shiftingBest;
				if (count == 1)
				{
					rewardList.Add(new RewardItem("reward.icon.shift", Localization.GetString("race.ending.reward.shift"), (50 * count), (5 * count)));
				}
				else
				{
					rewardList.Add(new RewardItem("reward.icon.shift", Localization.GetString("race.ending.reward.shift") + " x" + count, (50 * count), (4 * count)));
				}
			}

			// Good shifts pay 25 silver and 2 exp each in both branches. Only the name differs,
			// gaining " x" and the count when there is more than one.
			if (progress.shiftingGood > 0)
			{
				int count = progress.shiftingGood;
				if (count == 1)
				{
					rewardList.Add(new RewardItem("reward.icon.shift", Localization.GetString("race.ending.reward.shift.good"), 25 * count, 2 * count));
				}
				else
				{
					rewardList.Add(new RewardItem("reward.icon.shift", Localization.GetString("race.ending.reward.shift.good") + " x" + count, (25 * count), (2 * count)));
				}
			}

			// The doubled style ratio is used for both the money and the expa values of the style
			// item.
			var rew = member.car.GetStyleRatio() * 2;
			rewardList.Add(new RewardItem("reward.icon.style", Localization.GetString("race.ending.reward.style"), rew, rew, true));
		}

		/// <summary>
		/// Running totals built up by ProcessReward and possibly scaled in FinalrewardProcessing.
		/// levelUp is set once the bar fills and then stops further bar updates.
		/// </summary>
		private int money, expa;
		private bool levelUp;

		/// <summary>
		/// For each item, queues four steps in order: build the row, blink its icon, add the value
		/// to the totals, and play the holder animation.
		/// </summary>
		private void ApplayRewards()
		{
			silverIncrement.onUpdate = (value) =>
			{
				totalSilver.SetText(value.ToString("N", Helpers.numberFormat), true);
			};

			expaIncrement.onUpdate = (value) =>
			{
				totalExpa.SetText(value.ToString("N", Helpers.numberFormat), true);
			};

			RaceMember member = race.members[0];

			// Always 1 here, so the queued times are used exactly as written.
			float timeScale = 1f;

			for (int i = 0; i < rewardList.Count; i++)
			{
				// A C# for loop shares one loop variable among all closures, so the per-iteration
				// copy gives each step its own index.
				int index = i;
				var reward = rewardList[index];

				// Assigned by the row step and read by the blink and holder steps queued after it.
				// Those steps depend on the row step having run first.
				Element rewHold = null;

				// Runs now, while the steps are being queued, rather than during playback. Because
				// reward is captured by the closures, whatever ProcessReward later writes through
				// ref is what RewardHolderAnimation displays.
				member.RewardProcessing(ref reward);

				actionList.Add(0.25f * timeScale, () =>
				{
					rewHold = new TexturedRect()
						.SetSprite(raceEndedAtlas["reward.item.back"], SpriteSetMode.textureAndSize)
						.Style("width:100%;top:" + ((index * 0.0644f) + 0.1f) + "sh;")
						.AppendTo(leftContainer);

					new TexturedRect()
						.SetSprite(raceEndedAtlas["reward.item.feild"], SpriteSetMode.textureAndSize)
						.Style("right:0px;")
						.AppendTo(rewHold);

					new Label(0.04f.sh())
						.SetLineHeight(1f).SDF_SetThreshold(0.1f, 0.5f)
						.SetText(reward.name)
						.Style("width:100%;height:0.0328sh;left:0.14sh;color:#f8cb4300;top:0.0sh;")
						.AppendTo(rewHold).Animate(0.35f, new Left(0.075f), new Color(new UnityEngine.Color(0.972f, 0.796f, 0.262f, 1.00f)));
				});

				actionList.Add(0.15f * timeScale, () =>
				{
					var rewBlink = new TexturedRect()
						.SetSprite(raceEndedAtlas["reward.icon.blink"], SpriteSetMode.textureAndSize)
						.Style("middle:0px;z-index:5;left:-0.007sh;")
						.AppendTo(rewHold).FadeIn(0.15f, null).FadeRemove(0.15f);
				});

				#region reward actions

				actionList.Add(0.05f * timeScale, () =>
				{
					// Only the first item's step reveals the delta bar at zero width and fades in
					// both total icons.
					if (index == 0)
					{
						expaDelta.Show();
						expaDelta.width = 0.sh();

						rightContainer["silverHolder/icon"].Animate(0.300f, new Color(UnityEngine.Color.white));
						rightContainer["cogsHolder/icon"].Animate(0.300f, new Color(UnityEngine.Color.white));
					}

					ProcessReward(ref reward);

					// Once the bar has filled, it is left full. Later items still add to the
					// totals.
					if (!levelUp)
					{
						LevelProgressChenged();
					}
				});

				#endregion

				// Holder animation

				actionList.Add(0.07f * timeScale, () =>
				{
					RewardHolderAnimation(reward, rewHold);

				});

			}
		}

		/// <summary>
		/// Glows both totals, turns a percentage item into an amount, adds it to the totals and
		/// eases both counters toward the new values.
		/// </summary>
		private void ProcessReward(ref RewardItem reward)
		{
			totalSilver.Animate(0.1f, new Overglow(new UnityEngine.Color(0, 0, 0), 0.15f, 0.5f, new UnityEngine.Color(1f, 1f, 0f), 0.15f, 0.5f));
			totalExpa.Animate(0.1f, new Overglow(new UnityEngine.Color(0, 0, 0), 0.15f, 0.5f, new UnityEngine.Color(1f, 1f, 0f), 0.15f, 0.5f));

			if (reward.isPercent)
			{
				// The percentage applies to the totals collected so far, rounded to nearest. For
				// example, a value of 20 with money at 500 gives 20 * 0.01 * 500 + 0.5 = 100.5,
				// which becomes 100. Items queued earlier therefore count toward a later
				// percentage item.
				reward.money = (int)(reward.money * 0.01f * money + 0.5f);
				reward.expa = (int)(reward.expa * 0.01f * expa + 0.5f);
			}

			money += reward.money;
			expa += reward.expa;

			silverIncrement.SetValueSmooth(this.money);
			expaIncrement.SetValueSmooth(this.expa);
		}

		private void LevelProgressChenged()
		{
			// Level fraction after the accumulated expa. For example, current 150, expa 30,
			// minExpa 100 and maxExpa 300 give (180 - 100) / 200 = 0.4, and level_Delta = 30 / 200
			// = 0.15.
			float levelProgress_current = ((this.levelProgress.current + expa) - this.levelProgress.minExpa) / (float)(this.levelProgress.maxExpa - this.levelProgress.minExpa);

			float level_Delta = (float)expa / (float)(this.levelProgress.maxExpa - this.levelProgress.minExpa);

			if (levelProgress_current < 1f)
			{
				expaCurrent.Animate(timing * 0.1f, new Width(Mathf.Lerp(0.015f, 0.4015f, levelProgress_current)));
				expaDelta.Animate(timing * 0.1f, new Width(Mathf.Lerp(0.015f, 0.4015f, level_Delta)), new Color(new UnityEngine.Color(1.000f, 1.000f, 1.000f, 2.0f)));
				expaDelta.Animate(timing * 0.1f, new Color(new UnityEngine.Color(1.000f, 1.000f, 1.000f, 1.0f)));
			}
			else
			{
				// Clamps at a full bar. The completion callback then snaps both bars to the full
				// 0.4015 sh, and levelUp stops later calls from this step.
				levelProgress_current = 1.0f;
				expaCurrent.Animate(timing * 0.1f, new Width(Mathf.Lerp(0.015f, 0.4015f, levelProgress_current)));
				expaDelta.Animate(0.1f,
					() =>
					{
						expaCurrent.width = 0.4015f.sh();
						expaDelta.width = 0.4015f.sh();
						expaDelta.Animate(0.6f, new Color(new UnityEngine.Color(1.000f, 1.000f, 1.000f, 1.0f)));

					}, new Width(Mathf.Lerp(0.015f, 0.4015f, level_Delta)), new Color(new UnityEngine.Color(1.300f, 1.300f, 1.300f, 2.0f)));
				levelUp = true;
			}
		}

		/// <summary>
		/// Adds the item's fading icon and a popping label of its money to the row, glows both
		/// totals, and plays a hit sound with randomized arguments so that repeated hits vary.
		/// </summary>
		private void RewardHolderAnimation(RewardItem reward, Element rewardHolder)
		{
			var icon = new TexturedRect().SetSprite(raceEndedAtlas[reward.icon], SpriteSetMode.textureAndSize)
				.Style("middle:0px;left:-0.007sh;color:#ffff;tint:overlay;").AppendTo(rewardHolder)
				.Animate(0.1f, new Delay())
				.Animate(0.6f, new Color(new UnityEngine.Color(1, 1, 1, 0)));

			var label_Holder = new Rect()
				.Style("top:0.023sh;height:1px;left:0.57sh;").AppendTo(rewardHolder)
				.Animate(0.3f, new Scale(new Vector2(1.3f, 1.3f), new Vector2(1, 1))).SetName("winnerLabel");

			var label = new Label(0.040f.sh(), TextAlign.center)
				.SetLineHeight(1f).SDF_SetThreshold(0.1f, 0.5f)
				.Style("height:0.0328sh;center:0px;middle:-0.004sh;width:0.15sh;").AppendTo(label_Holder)
				.SetOuter(true, null) as Label;

			// Shows only the silver amount, which by now has been converted if the item was a
			// percentage.
			label.SetText(reward.money.ToString("N", Helpers.numberFormat));

			totalSilver.Animate(0.25f, new Overglow(new UnityEngine.Color(1f, 1f, 0), 0.15f, 0.5f, new UnityEngine.Color(0f, 0f, 0f), 0.15f, 0.5f));
			totalExpa.Animate(0.25f, new Overglow(new UnityEngine.Color(1f, 1f, 0), 0.15f, 0.5f, new UnityEngine.Color(0f, 0f, 0f), 0.15f, 0.5f));

			LanteTra.UI.SoundManager.PlayIntarface("race.result_hit", 
								UnityEngine.Random.Range(0.5f, 0.6f), false, 0, UnityEngine.Random.Range(0.95f, 1.05f));
		}

		/// <summary>
		/// Queued after every item step, so the final processing starts only after all items have
		/// played.
		/// </summary>
		private void InitFinalProcessing()
		{
			actionList.Add(0.01f, () =>
			{
				FinalrewardProcessing();
			});
		}

		/// <summary>
		/// Asks member 0 for a multiplier. With exactly 1, the rewards are collected after 1.0.
		/// Otherwise a scaling step is queued first, with truncation, so 333 * 1.5 = 499.5 becomes
		/// 499, and collection follows after 1.8. These Add calls run from inside a playing step
		/// and append to the end of the sequence.
		/// </summary>
		private void FinalrewardProcessing()
		{
			float rewardMultipler = 1f;

			race.members[0].FinalRewardProcessing(ref rewardMultipler);

			if (rewardMultipler == 1f)
			{
				actionList.Add(1.0f, CollectRewards);
			}
			else
			{
				actionList.Add(0.01f, () =>
				{
					money = (int)(money * rewardMultipler);
					expa = (int)(expa * rewardMultipler);

					silverIncrement.SetValueSmooth(this.money);
					expaIncrement.SetValueSmooth(this.expa);
				});

				actionList.Add(1.8f, CollectRewards);
			}
		}

		/// <summary>
		/// Credits the final totals to the player, shows the tap-to-continue prompt, reports the
		/// amounts to Manager and plays a sound. The last thing it does is set rewardCollected,
		/// which switches the meaning of a tap.
		/// </summary>
		private void CollectRewards()
		{
			PlayerState.AddSilver(money, CurrencyStream.in_race_reward);
			PlayerState.AddExperiance(expa);

			new Label(0.05f.sh(), TextAlign.center)
				.SetText(Localization.GetString("race.ending.tapToContinue"))
				.Style("bottom:0.05sh;height:0.06sh;width:100%;color:#7770;")
				.AppendTo(parentElement).FadeIn(0.3f, null);

			Manager.Race_RewardApplayed(race, money, expa);

			SoundManager.PlayIntarface("shared.money_plus", 1f, false, 0, 1f);
			rewardCollected = true;
		}

		/// <summary>
		/// Before collection, a tap calls Complite on the sequence and stops all animations under
		/// the parent element. After collection, a tap detaches the handler and reports completion.
		/// </summary>
		private void ParentTap(Element pSender, Event pEvent)
		{
			if (rewardCollected)
			{
				Remove();
				Complited();
			}
			else
			{
				actionList.Complite();
				StopAnimation(parentElement);
			}
		}

		/// <summary>
		/// Passes true to StopAnimation on the target and on every element visited by EachChildren.
		/// </summary>
		private void StopAnimation(Element target)
		{
			target.StopAnimation(true);
			target.EachChildren((Element e) =>
			{
				e.StopAnimation(true);
			}, true);
		}

		/// <summary>
		/// Releases both incrementors and unsubscribes the tap handler, so a later tap cannot run
		/// Complited again.
		/// </summary>
		private void Remove()
		{
			this.silverIncrement.Remove();
			this.expaIncrement.Remove();
			this.parentElement.onTap -= ParentTap;
		}
	}
}
