/*
 * A tappable panel with a highlight overlay and a label that tilts in perspective toward the
 * touching finger. A finger going down is recorded, shows the highlight, darkens the label and its
 * first child, and subscribes to that finger's updates, which recompute the tilt target while the
 * button is highlighted. Update eases a progress value up while highlighted and back down after
 * the finger leaves, scaling the tilt by it. Lifting the finger that went down runs the tap action
 * through a 0.16 s timer.
 */
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using System;
using Event = LanteTra.UI.Event;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI
{
	public class BigButton : Panel
	{
		/// <summary>
		/// Shared by all instances; loaded by the first constructor call.
		/// </summary>
		static Atlas	atlas;
		Panel			hightlight = null;
		/// <summary>
		/// The finger that last went down here; over and up events from any other finger are
		/// ignored.
		/// </summary>
		FingerTouchState fingerTouch = null;
		Label			label;
		Action			tapAction;
		/// <summary>
		/// Tilt blend between 0 and 1, moved at 6 units per second in Update, so a full ramp takes
		/// about 0.17 s.
		/// </summary>
		float			perapectiveProgress;

		PerspectiveParams currentPerspective;
		bool nowHiglight = false;
		/// <summary>
		/// Set when the finger leaves, so Update keeps easing the tilt back until progress reaches
		/// zero.
		/// </summary>
		bool needUpdatePersp = false;

		public BigButton(string title, Action tapAction):base(new Unit(0.0289f, SUnit.screenHeight))
		{
			if(atlas == null)
				atlas = Atlas.Get("shared");

			SetSprite(atlas["button.big"], new Unit(22, SUnit.pixel));
			height = new Unit(0.12f, SUnit.screenHeight);

			label = new Label(new Unit(0.06f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
					.SetEmbedProcess(Helpers.DescIconDrow_StartRace)
					.SetLineHeight(1)
					.SDF_SetThreshold(0.1f, 0.5f) as Label;
			label.SetText(title);
			label.Style("width:100%;height:0.05sh;top:0.016sh;z-index:5;").AppendTo(this);

			hightlight = new Panel(new Unit(0.0289f, SUnit.screenHeight))
				.SetSprite(atlas["button.big.highlight"], new Unit(22, SUnit.pixel))
				.Style("width:100%;height:100%;")
				.AppendTo(this)
				.IgnoreEvents(true)
				.SetOuter(true)
				.Hide() as Panel;

			OnFingerDown(FingerDown).OnFingerOver(FingerOver).OnFingerOut(FingerOut).OnFingerUp(FingerUp);

			this.tapAction = tapAction;

			PrepareToPerspective();
		}

		public void SetLabelText(string text)
		{
			label.SetText(text);
		}

		void FingerDown(Element s, Event e)
		{
			var finger = e.addParams as FingerTouchState;
			fingerTouch = finger;

			hightlight.StopAnimation().FadeIn(0.1f);
			label.StopAnimation().Animate(0.07f, new Animations.Color(Color.black));
			if(label.firstChild != null)
				label.firstChild.StopAnimation().Animate(0.07f, new Animations.Color(Color.black));

			finger.onUpdate += finger_onUpdate;
			nowHiglight = true;
		}

		void finger_onUpdate (FingerTouchState finger)
		{
			if(nowHiglight)
			{
				var center = v2Position + v2Size * 0.5f;
				var delta = finger.position - center;

				// Example: a width of 200 gives a rate of 1/200*0.5 = 0.0025, and a finger offset
				// of (40, 10) from the center yields a rotation of (-10*0.0025*4, -40*0.0025) =
				// (-0.1, -0.1), with the vertical offset weighted four times more.
				var deltaXrate = 1f / v2Size.x * 0.5f;
				var rotToX = new Vector2(-delta.y * deltaXrate * 4, -delta.x * deltaXrate);

				currentPerspective = new PerspectiveParams(center, rotToX, 1f, 0.96f);
			}
		}

		void FingerUp(Element s, Event e)
		{
			var finger = e.addParams as FingerTouchState;
			// Only the finger that started the press can trigger the action.
			if(fingerTouch != finger)
				return;

			new Timer(0.16f, tapAction, "BigButton.FingerUp");
		}

		void FingerOver(Element s, Event e)
		{
			var finger = e.addParams as FingerTouchState;
			if(fingerTouch != finger)
				return;

			hightlight.StopAnimation().FadeIn(0.1f);
			label.StopAnimation().Animate(0.07f, new Animations.Color(Color.black));
			if(label.firstChild != null)
				label.firstChild.StopAnimation().Animate(0.07f, new Animations.Color(Color.black));

			nowHiglight = true;
		}

		void FingerOut(Element s, Event e)
		{
			// Runs for any finger, without the fingerTouch check.
			hightlight.StopAnimation().FadeOut(0.1f);
			label.StopAnimation().Animate(0.07f, new Animations.Color(Color.white));
			if(label.firstChild != null)
				label.firstChild.StopAnimation().Animate(0.07f, new Animations.Color(Color.white));

			nowHiglight = false;
			needUpdatePersp = true;
		}

		public override void Update ()
		{
			base.Update();

			if(nowHiglight)
			{
				perapectiveProgress += Time.deltaTime * 6;
				if(perapectiveProgress > 1)
				{
					perapectiveProgress = 1;
				}
			}
			else if(needUpdatePersp)
			{
				perapectiveProgress -= Time.deltaTime * 6;

				if(perapectiveProgress < 0)
				{
					perapectiveProgress = 0;
					// Identity is set here because the scaled call below is skipped once progress
					// is zero.
					SetPerspectiveRotation(PerspectiveParams.identity);
					needUpdatePersp = false;
				}
			}

			if(perapectiveProgress > 0)
				SetPerspectiveRotation(currentPerspective * perapectiveProgress);
		}

		public override Element FadeIn(float delay, Action cb = null)
		{
			// The label is faded with the same delay alongside the panel.
			label.FadeIn(delay);
			return base.FadeIn(delay, cb);
		}

		public override Element FadeOut(float delay, Action cb = null)
		{
			label.FadeOut(delay);
			return base.FadeOut(delay, cb);
		}
	}
}
