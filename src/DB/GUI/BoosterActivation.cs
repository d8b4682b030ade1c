/*
 * Plays a short on-screen notice when a booster is used. A glow at the bottom fades in, a slot
 * frame flashes and the booster's localized usage text fades in, and then the booster icon
 * appears. After 1.2 seconds the whole element fades out and removes itself.
 */
namespace DB.GUI {
	using LanteTra.UI;
	using UnityEngine;
	using LanteTra;
	using DB.Boosters;
	using System.Collections.Generic;

	public class BoosterActivation : TexturedRect
	{
		float timing = 0.3f;
		Atlas atlas;

		public BoosterActivation(Booster booster, bool strongGlow = false)
		{
			atlas = Atlas.Get("boosters");
			SetSprite(atlas["glow"]).Style("center:0px;bottom:0px;z-index:150;width:1.0197sh;height:0.3342sh;color:#fff0;")
				.IgnoreEvents(true).AppendToRoot();

			Element container = new LanteTra.UI.Rect().Style("height:0.1184sh;;bottom:0.0723sh;color:#fff1;center:0px;").AppendTo(this);

			Element boosterSlot = new BoosterSmall(booster, null).Style("scale:0.8,0.8;top:0.0078sh;left:0.0078sh;").Hide().AppendTo(container);

			Label label = new Label(new Unit(0.065f, SUnit.screenHeight), TextAlign.left, TextVAlign.top)
				.SetAutosize(false, false).SetTextAreaSize(new Vector2(1500, 30)).SDF_Effect_Stroke(Color.black, 0.2f, 0.4f)
				.SetText(Localization.GetString("booster.using." + (int)booster.id), true)
				.Style("left:0.125sh;top:0.02sh;width:0.66sh;height:0.0605sh;color:#ffa400;").AppendTo(container) as Label;

			// The container width is the measured text width plus the label's 0.125sh left offset,
			// so the container wraps the text.
			container.width = new Unit(label.fontParams.calculatedSize.x + 0.125f * LanteTra.UI.GUI.active.screenHeight);

			Element overglow = new Panel(new Unit(0.0276f, SUnit.screenHeight))
				.SetSprite(atlas["slotOverglow"], new Unit(21f))
				.Style("width:0.141sh;height:0.141sh;z-index:20;left:-0.011sh;top:-0.011sh;color:#fff0;")
				.SetOuter(true)
				.AppendTo(container);

			overglow.Animate(timing * 0.6f, new LanteTra.UI.Animations.Color(1f, 1f, 1f, 1f));
			label.FadeIn(timing * 1f);
			// After 0.285 s the glow reaches alpha 0.7 or 0.2. The flashing frame then fades out
			// and the booster tile, hidden until now, is shown.
			Animate(timing * 0.95f, () =>
			{
				overglow.FadeOut(timing);
				boosterSlot.Show();
			},
			new LanteTra.UI.Animations.Color(new Color(1f, 1f, 1f, strongGlow ? 0.7f : 0.2f)));

			new Timer(1.2f, FadeOutBooster, "booster.activation.fade");
		}

		void FadeOutBooster()
		{
			Animate(timing * 0.75f, this.Remove, new LanteTra.UI.Animations.Color(1f, 1f, 1f, 0f));
			FadeOutChildrenRecursively(timing * 0.75f);
		}
	}
}
