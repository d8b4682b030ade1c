/*
 * Provides the sign-in method buttons: a colored card with an icon and a label that highlights and
 * tilts in perspective while a finger is over it. A finger down subscribes to that touch's update
 * and end events. Updates toggle the highlight as the finger enters or leaves, and a release
 * inside the button fires the action. Update eases a 0–1 progress value toward the highlight state
 * and scales the perspective by it.
 */
using System;
using LanteTra;
using LanteTra.UI;
using UnityEngine;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI.Controllers
{
	public abstract class MethodButton : LanteTra.UI.TexturedRect
	{
		protected MethodButton(Action action)
		{
			this.action = action;
			Style("width:0.35sh;height:0.0789sh;");
			icon = (new LanteTra.UI.TexturedRect().Style("height:0.0789sh;width:0.0789sh;").AppendTo(this) as LanteTra.UI.TexturedRect);
			label = (new Label(new ScreenHeight(0.04f), TextAlign.center, TextVAlign.top).Style("width:0.27sh;top:0.016sh;right:0px;").AppendTo(this) as Label);
			PrepareToPerspective();
			SetPerspectiveRotation(PerspectiveParams.identity);
			OnFingerDown(FingerDown);
		}

		protected void SetMainColor(Color baseColor, Color addColor)
		{
			this.baseColor = baseColor;
			this.addColor = addColor;
			color = baseColor;
		}

		protected void SetIcon(AtlasSprite sprite)
		{
			icon.SetSprite(sprite, SpriteSetMode.textureOnly);
		}

		protected void SetText(string text)
		{
			label.SetText(text);
		}

		protected virtual void HiglightOn()
		{
			StopAnimation(false).Animate(MethodButton.hightighton_on_time, new Animations.Color(addColor));
			fingerOver = true;
			var ratio = 1f;
			var ratioV = 0.96f;
			// The tilt is centered on the button and only compresses the vertical ratio, to 0.96.
			var center = v2Position + v2Size * 0.5f;
			currentPerspective = new PerspectiveParams(center, Vector2.zero, ratio, ratioV);
		}

		protected virtual void HiglightOff()
		{
			StopAnimation(false).Animate(MethodButton.hightighton_off_time, new Animations.Color(baseColor));
			fingerOver = false;
		}

		private void FingerDown(Element s, LanteTra.UI.Event e)
		{
			FingerTouchState fingerTouchState = e.addParams as FingerTouchState;
			fingerTouch = fingerTouchState;
			// Handlers attach to each new touch state, so every press gets its own tracking.
			fingerTouchState.onUpdate += delegate (FingerTouchState f)
			{
				if (TestPoint(f.position))
				{
					if (!this.fingerOver)
					{
						this.HiglightOn();
						return;
					}
				}
				else if (this.fingerOver)
				{
					this.HiglightOff();
				}
			};
			fingerTouchState.onEnded += delegate (FingerTouchState f)
			{
				// A release outside the button fires nothing. fingerOver was already cleared when
				// the finger left.
				if (TestPoint(f.position))
				{
					this.HiglightOff();
					if (this.action != null)
					{
						this.action();
					}
				}
			};
		}

		public override void Update()
		{
			base.Update();
			if (fingerOver)
			{
				// Progress rises at 1/0.15 per second. At 60 fps that is about 0.111 per frame,
				// reaching 1 in about 9 frames. Falling uses 0.1125 s, about 0.148 per frame.
				perapectiveProgress += Time.deltaTime / MethodButton.hightighton_on_time;
				if (perapectiveProgress > 1f)
				{
					perapectiveProgress = 1f;
				}
			}
			else
			{
				perapectiveProgress -= Time.deltaTime / MethodButton.hightighton_off_time;
				if (perapectiveProgress < 0f)
				{
					perapectiveProgress = 0f;
				}
			}
			SetPerspectiveRotation(currentPerspective * perapectiveProgress);
		}

		private Action action;
		private TexturedRect icon;
		private Label label;
		private const float hightighton_on_time = 0.15f;
		private const float hightighton_off_time = 0.1125f;
		private Color baseColor;
		private Color addColor;
		private float perapectiveProgress;
		private PerspectiveParams currentPerspective;
		protected FingerTouchState fingerTouch;
		private bool fingerOver;
	}

	public class GooglePlaySeriveButton : MethodButton
	{
		public GooglePlaySeriveButton(Action action) : base(action)
		{
			Color color = new Color(0.056f, 0.454f, 0.239f);
			// The highlight color is the base color moved 30% toward white.
			SetMainColor(color, Color.Lerp(color, Color.white, 0.3f));
			SetIcon(Atlas.Get("profileSelect")["method.google"]);
			SetText("GOOGLE PLAY");
		}
	}

	public class LocalSaveButton : MethodButton
	{
		public LocalSaveButton(Action action) : base(action)
		{
			Color color = new Color(0.07f, 0.29f, 0.478f);
			SetMainColor(color, Color.Lerp(color, Color.white, 0.3f));
			SetIcon(Atlas.Get("profileSelect")["method.local"]);
			SetText(Localization.GetString("profileSelect.method.local"));
		}
	}
}
