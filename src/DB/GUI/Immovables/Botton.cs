/*
 * Draws one hexagonal slot for an immovable and keeps it in step with that immovable. The
 * constructor builds layered sprites, hooks finger events on the background and subscribes to the
 * immovable's upgrade event. Update runs only when Application.localTime changes and shows either
 * a countdown or the reward text. Select collects a ready reward and makes this slot the selected
 * one, tracked in a static field so the previous slot gets its unselected look back. Remove must
 * run to drop the upgrade subscription.
 */
using UnityEngine;
using System.Collections.Generic;
using LanteTra;
using LanteTra.UI;
using Rect = LanteTra.UI.Rect;
using Event = LanteTra.UI.Event;
using Application = LanteTra.Application;

using DB.Immovables;
using DB.GUI.Controllers;

namespace DB.GUI.Immovables
{
	public class Botton : Rect
	{
		TexturedRect backGround;
		TexturedRect levelTexture;
		TexturedRect iconTexture;
		TexturedRect hoverBG;
		TexturedRect readyMark;

		Immovable immovable;

		// Reward
		Element rewardHolder;
		Label rewardLabel;

		/// <summary>
		/// Shared by all slots, so only one slot has the selected look at a time; Select swaps it
		/// and calls Deselect on the old one.
		/// </summary>
		static Botton selected;

		public Botton(Immovable immovable)
		{
			Style("width:0.2078sh;height:0.1631sh;");

			Atlas atlas = ImmovableGUI.atlas;
			int l = immovable.currentLevel;
			// Finger handlers are attached to this background, whose hit test is a horizontal
			// hexagon, so taps count only inside that shape; the overlays below ignore events so
			// they don't block it.
			backGround = new TexturedRect()
				.SetSprite(atlas["slot.back.normal"], SpriteSetMode.textureAndSize)
				.Style("top:0px;left:0px;z-index:1;")
				.AppendTo(this)
				.SetTestPointType(PointTestType.horizotnalHexogon) as TexturedRect;

			// Badge sprite keys are "level." plus the level number, so level 3 reads "level.3";
			// OnUpgrade swaps the badge the same way.
			levelTexture = new TexturedRect()
				.SetSprite(atlas["level." + l], SpriteSetMode.textureAndSize)
				.Style("top:0px;right:0px;")
				.AppendTo(this)
				.IgnoreEvents(true) as TexturedRect;

			iconTexture = new TexturedRect()
				.SetSprite(atlas[immovable.icon], SpriteSetMode.textureAndSize)
				.Style("center:0px;middle:0px;color:#8ed6f3;z-index:5;")
				.AppendTo(backGround) as TexturedRect;

			hoverBG = new TexturedRect()
				.SetSprite(atlas["slot.back.hover"], SpriteSetMode.textureAndSize)
				.Style("top:0px;left:0px;z-index:3;color:#fff7;")
				.AppendTo(this)
				.Hide()
				.IgnoreEvents(true) as TexturedRect;

			readyMark = new TexturedRect()
				.SetSprite(atlas["slot.readyMark"], SpriteSetMode.textureAndSize)
				.Style("top:0.004sh;left:0.03sh;z-index:3;")
				.AppendTo(this)
				.Hide()
				.IgnoreEvents(true) as TexturedRect;

			// Rewards
			rewardHolder = new Rect()
				.Style("width:0.19sh;height:0.05sh;left:0.01sh;top:0.17sh;color:#fff2;")
				.IgnoreEvents(true)
				.SetOuter(true)
				.AppendTo(this);

			rewardLabel = new Label(new Unit(0.04f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
				.SetEmbedProcess(Helpers.DescIconDrow_ImmovableIcon)
				.Style("width:100%;height:100%;")
				.AppendTo(rewardHolder) as Label;

			// Level 0 means not yet bought: the badge stays hidden until OnUpgrade reveals it, and
			// if buying isn't possible the slot is greyed with zero saturation and a grey icon.
			if (l == 0)
			{
				// Locked
				levelTexture.Hide();
				if(!immovable.CheckBuyAbility())
				{
					backGround.Render_Correction(RMode_Correction.saturation).saturation = 0;
					iconTexture.color = new Color(0.5f, 0.5f, 0.5f);
				}
			}

			this.immovable = immovable;

			backGround
				.OnFingerOver(FingerOver)
				.OnFingerOut(FingerOut)
				.OnFingerUp(FingerUp);

			// Removed again in Remove; without that the immovable's event keeps a reference to
			// this slot and keeps animating it.
			immovable.onUppgrade += OnUpgrade;

			// undef matches neither wait nor ready, so the first Update pass that reaches a state
			// check calls SetState.
			state = State.undef;
		}

		private void OnUpgrade(Immovable immovable)
		{
			Atlas atlas = ImmovableGUI.atlas;
			int l = immovable.currentLevel;

			int lastLevl = l - 1;
			
			// From level 2 up, the badge flickers between the old and new sprites, so 2 to 3
			// alternates "level.2" and "level.3"; at level 1 or lower there is no old badge, so it
			// blinks visibility instead. Both sequences end on the new state.
			if(l > 1)
			{
				// Перекрытия
				ActionSequence seqence = new ActionSequence(6, true);
				levelTexture.SetSprite(atlas["level." + l], SpriteSetMode.textureAndSize);
				
				seqence.Add(0.2f, () => levelTexture.SetSprite(atlas["level." + lastLevl], SpriteSetMode.textureAndSize));
				seqence.Add(0.2f, () => levelTexture.SetSprite(atlas["level." + l], SpriteSetMode.textureAndSize));
				seqence.Add(0.1f, () => levelTexture.SetSprite(atlas["level." + lastLevl], SpriteSetMode.textureAndSize));
				seqence.Add(0.3f, () => levelTexture.SetSprite(atlas["level." + l], SpriteSetMode.textureAndSize));
			}
			else
			{
				// Проявление
				ActionSequence seqence = new ActionSequence(6, true);
				levelTexture.SetSprite(atlas["level." + l], SpriteSetMode.textureAndSize);
				levelTexture.Show();
				
				seqence.Add(0.2f, () => levelTexture.Hide());
				seqence.Add(0.2f, () => levelTexture.Show());
				seqence.Add(0.1f, () => levelTexture.Hide());
				seqence.Add(0.3f, () => levelTexture.Show());
			}
		}


		/// <summary>
		/// The reward is collected before the already-selected check, so tapping a selected ready
		/// slot still takes it. lastTime != 0 needs an Update pass since the last SetState(wait),
		/// which resets lastTime to 0.
		/// </summary>
		public void Select()
		{
			if (immovable.ready && lastTime != 0)
			{
				immovable.TakeReward();
				SetState(State.wait);
			}

			// The removed check keeps Deselect from running on a slot that is no longer in the UI.
			if (selected != null && !selected.removed)
			{
				if (selected == this)
					return;

				selected.Deselect();
			}
			selected = this;

			Atlas atlas = ImmovableGUI.atlas;

			iconTexture.color = new Color(1, 1, 1);
			backGround.SetSprite(atlas["slot.back.selected"], SpriteSetMode.textureAndSize);

			Environments.Immovable.current.SelectImmovable(immovable);
		}

		/// <summary>
		/// Restores the unselected look: normal background and light blue icon when the immovable
		/// can be bought, otherwise the locked background and grey icon.
		/// </summary>
		private void Deselect()
		{
			Atlas atlas = ImmovableGUI.atlas;

			if(immovable.CheckBuyAbility())
			{
				backGround.SetSprite(atlas["slot.back.normal"], SpriteSetMode.textureAndSize);
				iconTexture.color = new Color(0.55f, 0.83f, 0.91f);
			} else
			{
				backGround.SetSprite(atlas["slot.back.locked"], SpriteSetMode.textureAndSize);
				iconTexture.color = new Color(0.5f, 0.5f, 0.5f);
			}
		}

		/// <summary>
		/// The selected slot gets no hover highlight, while FingerOut fades it out in every case.
		/// </summary>
		private void FingerOver(Element s, Event evnt)
		{
			if (selected == this)
				return;

			hoverBG.FadeIn(0.15f, null);
		}

		private void FingerOut(Element s, Event evnt)
		{
			hoverBG.FadeOut(0.3f, null);
		}

		private void FingerUp(Element s, Event evnt)
		{
			Select();
		}
		
		public override void Remove()
		{
			base.Remove();
			
			immovable.onUppgrade -= OnUpgrade;
		}

		enum State { wait, ready, undef }
		State state;

		int lastTextHash;
		int lastTime;

		/// <summary>
		/// wait hides the mark, clears the label and zeroes lastTextHash and lastTime, so the next
		/// Update recomputes at once and redraws any reward text; ready only shows the mark and
		/// leaves the text to Update; undef has no case.
		/// </summary>
		private void SetState(State state)
		{
			this.state = state;

			switch(state)
			{
				case State.wait:
					readyMark.Hide();
					rewardLabel.Empty();
					lastTextHash = 0;
					lastTime = 0;
					break;
				case State.ready:
					readyMark.Show();
					break;
			}
		}

		public override void Update()
		{
			base.Update();

			// lastTime also serves as the flag that Select checks.
			if (lastTime == Application.localTime)
				return;

			lastTime = Application.localTime;

			// Unbought immovables show neither a countdown nor a reward.
			if(immovable.currentLevel > 0)
			{
				if (immovable.ready)
				{
					string g = immovable.GetRevardString();
					
					// The hash comparison skips redrawing an unchanged reward string; once
					// SetState(wait) has zeroed lastTextHash, the first ready pass draws the text
					// and switches state.
					int hash = g.GetHashCode();
					
					if(hash == lastTextHash)
						return;

					lastTextHash = hash;
					
					rewardLabel.SetText(g);
					
					if (state != State.ready)
						SetState(State.ready);
				}
				else
				{
					// Remaining time is treated as seconds: 3725 gives h 1, a 125, m 2, s 5, shown
					// as "01:02:05"; hours are not capped.
					int time = immovable.nextReward - Application.localTime;
					
					int h = time / 3600;
					int a = time % 3600;
					int m = a / 60;
					int s = a % 60;
					
					rewardLabel.SetText(string.Format("{0:00}:{1:00}:{2:00}", h, m, s));
					
					if (state != State.wait)
						SetState(State.wait);
				}
			}
		}
	}
}
