/*
 * A smaller tappable panel drawn with the round button sprites. Pressing shows the highlight and
 * darkens the label and its first child, and leaving restores them. Lifting the finger that went
 * down runs the tap action through a 0.16 s timer. Unlike BigButton, it has no perspective tilt.
 */
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using System;
using Event = LanteTra.UI.Event;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI
{
	public class RoundButton : Panel
	{
		/// <summary>
		/// Shared atlas, loaded by the first instance.
		/// </summary>
		static Atlas atlas;
		Panel hightlight = null;
		/// <summary>
		/// The last finger to go down here; over and up events from any other finger are ignored.
		/// </summary>
		FingerTouchState fingerTouch = null;
		Label	label;
		Action	tapAction;

		public RoundButton(string title, Action tapAction):base(new Unit(0.0118f, SUnit.screenHeight))
		{
			if(atlas == null)
				atlas = Atlas.Get("shared");

			SetSprite(atlas["button.round"], new Unit(9, SUnit.pixel));
			height = new Unit(0.0565f, SUnit.screenHeight);

			label = new Label(new Unit(0.036f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
					.SetEmbedProcess(Helpers.DescIconDrow_StartRace)
					.SetLineHeight(1)
					.SDF_SetThreshold(0.1f, 0.5f) as Label;
			label.SetText(title);
			label.Style("width:100%;height:0.05sh;top:0.006sh;z-index:5;").AppendTo(this);
			hightlight = new Panel(new Unit(0.0118f, SUnit.screenHeight))
				.SetSprite(atlas["button.round.highlight"], new Unit(9, SUnit.pixel))
				.Style("width:100%;height:100%;")
				.AppendTo(this)
				.IgnoreEvents(true)
				.SetOuter(true)
				.Hide() as Panel;

			OnFingerDown(FingerDown).OnFingerOver(FingerOver).OnFingerOut(FingerOut).OnFingerUp(FingerUp);

			this.tapAction = tapAction;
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
			// The label's first child, such as an icon appended by the embed processor, is
			// recolored too; with no child, only the label changes.
			if(label.firstChild != null)
				label.firstChild.StopAnimation().Animate(0.07f, new Animations.Color(Color.black));
		}

		void FingerUp(Element s, Event e)
		{
			var finger = e.addParams as FingerTouchState;
			if(fingerTouch != finger)
				return;

			// The action runs 0.16 s later, not within this event.
			new Timer(0.16f, tapAction, "RoundButton.FingerUp");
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
		}

		/// <summary>
		/// Fires for any finger and leaves fingerTouch set, so the same finger coming back over the
		/// button highlights it again.
		/// </summary>
		void FingerOut(Element s, Event e)
		{
			hightlight.StopAnimation().FadeOut(0.1f);

			label.StopAnimation().Animate(0.07f, new Animations.Color(Color.white));
			if(label.firstChild != null)
				label.firstChild.StopAnimation().Animate(0.07f, new Animations.Color(Color.white));
		}
	}
}
