/*
 * Builds the garage quest thumbnail column: a vertical scrolling zone inside the quest screen's
 * container, with one Thumb per visible quest at fixed vertical slots. The container tracks the
 * selected thumb and passes each selection to questTB.SetQuest. When a new visible quest arrives
 * through the event manager it slides in a new thumb, and when a thumb's quest finishes it closes
 * the gap. Each Thumb listens to its quest for progress and state changes to update its bar,
 * colors and background, and asks the container to remove it once the quest reaches finished. Both
 * classes unsubscribe in Remove.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using LanteTra;
using LanteTra.UI;
using LanteTra.Tools.Unity;
using DB.Progress.Quests;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI.Garage.Quests.Thumbs
{
	public class Container : ScrollingZoneVertical
	{
		QuestTB questTB;
		List<Thumb> thumbsList;


		/// <summary>
		/// Slot layout in pixels: thumb i sits at step*i + topOffset, with step truncated to whole
		/// pixels.
		/// </summary>
		float topOffset;
		float step;

		public Container(QuestTB questTB, VisibleQuest targetQuest, List<VisibleQuest> questsList) : base()
		{
			this.questTB = questTB;
			Style("height:100%;width:0.388sh;color:#222;")
				.AppendTo(this.questTB.container);

			thumbsList = new List<Thumb>(questsList.Count);


			float screenHeight = LanteTra.UI.GUI.active.screenHeight;
			topOffset = 0.0947f * screenHeight;

			// At a 1000 px screen step is 214 and topOffset 94.7, so thumbs sit at 94.7, 308.7 and
			// 522.7; each is 0.2039sh tall, leaving about 10 px between them.
			step = (int)(0.214f * screenHeight);

			// If targetQuest is not in the list, the first thumb is selected; with an empty list
			// nothing is. A repeated reference keeps the last match.
			int indexOfTArget = 0;
			for (int i = 0; i < questsList.Count; i++)
			{
				VisibleQuest quest = questsList[i];
				Thumb thumb = new Thumb(quest, this);
				thumb.top = new Unit(step * i + topOffset);
				if (ReferenceEquals(targetQuest, quest))
				{
					indexOfTArget = i;
				}
				thumb.onSelected += QuestSelected;
				thumb.AppendTo(this);
				thumbsList.Add(thumb);
			}

			if (indexOfTArget < thumbsList.Count)
			{
				Thumb targetThumb = thumbsList[indexOfTArget];
				// Forced selection applies the selected look at once and does not raise
				// onSelected, so questTB is not told here.
				targetThumb.Select(true);

				currentThumb = targetThumb;
			}

			// The zone height covers all slots plus a bottom margin: three thumbs at 1000 px give
			// 642 + 94.7 + 22.3 = 759.
			scrollingZoneSize = thumbsList.Count * step + topOffset + screenHeight * 0.0223f;

			Events.Manager.onScriptAdded += ScriptAdded;
		}

		void ScriptAdded(Events.Script_Added evnt)
		{
			// Only visible quests get thumbs; other added quests are ignored.
			VisibleQuest quest = evnt.quest as VisibleQuest;
			if (quest == null)
				return;

			Thumb thumb = new Thumb(quest, this);
			// The new thumb takes the next free slot at the bottom and slides in through
			// PrepareToFade then Activation.
			thumb.top = new Unit(step * thumbsList.Count + topOffset);

			Debug.Log("Quest added " + evnt.quest.id + "   " + thumb.top.value);

			thumb.onSelected += QuestSelected;
			thumb.AppendTo(this);
			thumb.PrepareToFade();
			thumb.Activation();
			thumbsList.Add(thumb);
			scrollingZoneSize = thumbsList.Count * step + topOffset + LanteTra.UI.GUI.active.screenHeight * 0.0223f;
		}

		public void RemoveThumb(Thumb thumb)
		{
			for (int i = 0; i < thumbsList.Count; i++)
			{
				Thumb scanThumb = thumbsList[i];
				if (ReferenceEquals(scanThumb, thumb))
				{
					// Clearing the selection means the next QuestSelected will not try to deselect
					// a thumb that has left the list.
					if (ReferenceEquals(thumb, currentThumb))
						currentThumb = null;

					thumb.Deactivation();
					thumbsList.RemoveAt(i);
					scrollingZoneSize = thumbsList.Count * step + topOffset + LanteTra.UI.GUI.active.screenHeight * 0.0223f;

					// Capacity is one opening step plus one per thumb below the removed one:
					// removing index 1 of 5 leaves 3 to move, which gives 4.
					ActionSequence seq = new ActionSequence(thumbsList.Count - i + 1);
					// The opening step queues one move per following thumb on the same sequence;
					// movedThomb and targetPos are per-iteration locals, so each closure keeps its
					// own thumb and slot.
					seq.Add(0.1f, ()=>
					{
                        for (int a = i; a < thumbsList.Count; a++)
						{
							Thumb movedThomb = thumbsList[a];
							float targetPos = step * a + topOffset;
							seq.Add(0.075f, () =>
							{
								movedThomb.Animate(0.25f, CurvesPrefab.smoothInertial, new Animations.Top(targetPos));
							});
						}
					});
					break;
				}
			}
		}

		/// <summary>
		/// Null when nothing is selected, including after the selected thumb is removed.
		/// </summary>
		public Thumb currentThumb { get; protected set; }

		public void PrepareToFade()
		{
			for (int i = 0; i < thumbsList.Count; i++)
			{
				Thumb thumb = thumbsList[i];
				thumb.PrepareToFade();
			}
		}

		public void Activation()
		{
			// Thumbs slide in one after another in list order, each queued with 0.05.
			ActionSequence seq = new ActionSequence(thumbsList.Count);

			foreach (Thumb thumb in thumbsList)
			{
				seq.Add(0.05f, thumb.Activation);
			}
		}

		public void Deactivation()
		{

		}

		void QuestSelected(Thumb selected)
		{
			// Deselecting the old thumb before switching keeps exactly one thumb styled as
			// selected.
			if (currentThumb != null)
			{
				currentThumb.Deselect();
			}

			currentThumb = selected;
			questTB.SetQuest(selected.quest);
		}


		public override void Remove()
		{
			base.Remove();
			// Drops the subscription, so quests added later no longer create thumbs here.
			Events.Manager.onScriptAdded -= ScriptAdded;
		}
	}


	public class Thumb : Border
	{

		TexturedRect picture;
		Label titleLabel;

		TexturedRect icon;

		TexturedRect progress;


		TexturedRect iconHolder;

		Atlas atlas;
		Atlas atlasGarage;
		Container parentContaner;

		public readonly VisibleQuest quest;

		/// <summary>
		/// Selected thumbs get a light frame and a white picture tint; deselected ones get a dark
		/// frame and a half-grey picture.
		/// </summary>
		static Color selectedColor = new Color(0.6f, 0.69f, 0.73f);
		static Color deselectedColor = new Color(0.16f, 0.2f, 0.21f);

		private const float animationTime = 0.2f;
		private bool selected;

		public Thumb(VisibleQuest quest, Container parentContaner) : base(new ScreenHeight(0.0039f))
		{
			this.quest = quest;
			this.parentContaner = parentContaner;

			atlas = Atlas.Get("quests");
			atlasGarage = Atlas.Get("garage");

			Style("height:0.2039sh;width:0.35sh;right:0.0sh;z-index:25;");

			picture = new TexturedRect().Style("width:100%;height:100%;z-index:-20;color:#7f7f7f;").AppendTo(this) as TexturedRect;
			// The picture comes from the bmp_quests bundle under picture_ plus the integer quest
			// id, e.g. picture_12; if it is missing, a warning is reported and the grey rect
			// remains.
			BundleManager.GetBundle
			(
				"bmp_quests", (BundleDescription b) =>
				{
					string objectName = "picture_" + (int)quest.id;
					Texture texture = b.GetObjectOrNull<Texture>(objectName);
					if (texture != null)
						picture.SetTexture(texture);
					else
						LanteTra.Develop.DevTools.Report("Quest icon not found", string.Empty, LanteTra.Develop.ReportLevel.warning);
				}
			);


			Element captionHolder = new TexturedRect().Style("width:100%;height:0.0552sh;color:#000000c0;").AppendTo(picture);

			titleLabel = new Label(new ScreenHeight(0.040f), TextAlign.center, TextVAlign.top, null).SetText(this.quest.name)
				.Style("width:100%;height:0.045sh;top:0.004sh;")
				.AppendTo(captionHolder) as Label;


			Element progressBack = new TexturedRect().SetSprite(atlas["thumb.progress.back"]).Style("width:100%;bottom:0.008sh;pixel-correction:0,0.0105#sh;").AppendTo(picture);
			progress = new TexturedRect().SetSprite(atlas["thumb.progress.forward"]).AppendTo(progressBack) as TexturedRect;
			// quest.progress is treated as a fraction from 0 to 1: 0.4 gives a bar 40% wide.
			progress.width = new Percent(quest.progress * 100);

			iconHolder = new TexturedRect().Style("z-index:5;left:0.0sh;bottom:-0.001sh;").AppendTo(picture) as TexturedRect;

			AtlasSprite iconSprite;
			string iconKey = "quest.icon." + quest.iconName;
			// Unknown icon names fall back to the character icon, so every thumb shows one.
			if (atlasGarage.ContainsSprite(iconKey))
			{
				iconSprite = atlasGarage[iconKey];
			}
			else
			{
				iconSprite = atlasGarage["quest.icon.character"];
			}

			icon = new TexturedRect().SetSprite(iconSprite).Style("center:0px;middle:0px;").AppendTo(iconHolder) as TexturedRect;

			// Both the icon and its background holder are drawn at 65% of their sprite sizes.
			icon.width = iconSprite.width * 0.65f;
			icon.height = iconSprite.height * 0.65f;

			ApplayComplited(quest.state == QuestState.complited);

			color = deselectedColor;
			onTap += IconTap;
			quest.onProgressChanged += Quest_onProgressChanged;
			quest.onStateChanged += Quest_onStateChanged;
		}


		private void Quest_onStateChanged(Quest quest)
		{
			QuestState state = quest.state;
			// finished removes the thumb through the container, which also moves the thumbs below
			// up; other states only toggle the completed look.
			if (state == QuestState.finished)
			{
				parentContaner.RemoveThumb(this);
			}
			else
				ApplayComplited(state == QuestState.complited);
		}

		private void Quest_onProgressChanged(Quest quest)
		{
			progress.width = new Percent(quest.progress * 100);
		}

		private void ApplayComplited(bool complited)
		{
			AtlasSprite back;

			back = new AtlasSprite();

			if (complited)
			{
				back = atlasGarage["quest.back.complited"];
				icon.color = new Color(0.7f, 1f, 0.7f);

				titleLabel
				.SDF_Effect_DropShadow(new Color(0.7137f, 0.9764f, 1f, 0.31f))
				.SetColorFilling(new Color(0.55f, 0.98f, 0.75f), new Color(0.275f, 1f, 0.375f), FontColorFilling.verticalGradient);
			}
			else
			{
				back = atlasGarage["quest.back.progress"];
				icon.color = Color.white;
				titleLabel
				.SDF_Effect_DropShadow(new Color(0.7137f, 0.9764f, 1f, 0.31f))
				.SetColorFilling(Color.white, new Color(0.55f, 0.75f, 0.98f), FontColorFilling.verticalGradient);
			}

			iconHolder.SetSprite(back);

			iconHolder.width = back.width * 0.65f;
			iconHolder.height = back.height * 0.65f;
		}

		public event Action<Thumb> onSelected;

		/// <summary>
		/// PrepareToFade sets a 0.4sh right offset so that Activation can animate it back to 0;
		/// Deactivation animates the same offset outward.
		/// </summary>
		public void PrepareToFade()
		{
			right = new ScreenHeight(0.4f);
		}

		public void Activation()
		{
			Animate(0.25f, CurvesPrefab.smoothStop, new Animations.Right(0));
		}

		public void Deactivation()
		{
			Animate(0.25f, CurvesPrefab.smoothStop, new Animations.Right(0.4f));
		}

		void IconTap(Element pSender, Event pEvent)
		{
			// Taps on the selected thumb are ignored, so the sound does not replay and the quest
			// is not sent again.
			if (selected)
				return;

			Helpers.PlayClickSound(SoundActionID.tap_common);

			// Listeners run before Select, so the container deselects the previous thumb before
			// this one starts animating.
			if (onSelected != null)
				onSelected(this);

			Select(false);
		}

		/// <summary>
		/// forsed applies the selected look at once; otherwise running animations are stopped and
		/// color and right offset animate over 0.2 s.
		/// </summary>
		public void Select(bool forsed)
		{
			selected = true;
			if (forsed)
			{
				this.color = selectedColor;
				picture.color = Color.white;

				right = new ScreenHeight(0.008f);
			}
			else
			{
				picture.StopAnimation(false).
					Animate(animationTime, new Animations.Color(new Color(1, 1, 1)));

				StopAnimation(false).
					Animate(animationTime, new Animations.Color(selectedColor), new Animations.Right(0.008f));
			}
		}

		public void Deselect()
		{
			selected = false;

			picture.StopAnimation(false).
				Animate(animationTime, new Animations.Color(new Color(0.5f, 0.5f, 0.5f)));

			StopAnimation(false).
				Animate(animationTime, new Animations.Color(deselectedColor), new Animations.Right(0));

		}

		public override void Remove()
		{
			base.Remove();
			// Detaching from the quest keeps its events, including the finished-state removal,
			// from reaching a removed thumb.
			quest.onProgressChanged -= Quest_onProgressChanged;
			quest.onStateChanged -= Quest_onStateChanged;
		}
	}


}
