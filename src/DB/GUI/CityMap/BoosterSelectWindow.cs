/*
 * Full-screen modal for picking a booster for a car or a character. The constructor freezes the 3D
 * camera into a backdrop image and builds a header that shows the chosen booster through
 * BoosterBig. It also loads the "icon_big" bundle and lists the filtered boosters as BoosterSmall
 * icons, with an empty entry first. Tapping an icon selects it, updates the header, and shows
 * either the OK button or the reason the booster cannot be used. OK reports the selection and
 * escape reports the booster passed in; both end in Remove, which resumes rendering and unloads
 * the bundle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using LanteTra;
using LanteTra.UI;
using Environment = LanteTra.Environment;

namespace DB.GUI.CityMap
{
	public class BoosterSelectWindow : TileTextureRect
	{
		Element freezeBack;

		Atlas boostersAtlas;

		Element titleHolder;

		Label boosterTitle;
		Label boosterDesc;

		Label reasonLabel;

		public readonly Boosters.BoosterTarget target;

		public BoosterSmall[] boostersIcons;

		System.Action<Boosters.Booster> callback;
		BoosterBig bigBooster;

		public event Action<Boosters.Booster> onBoosterSelect;

		Boosters.Booster currentBooster;
		bool escapeHandleBinded = false;
		Cars.Car car;
		Activty.Activity activity;

		/// <summary>
		/// Points at the most recently constructed window; nothing here clears it.
		/// </summary>
		public static BoosterSelectWindow current;

		#region Creation
		public BoosterSelectWindow(Action<Boosters.Booster> callback, Boosters.Booster currentBooster, Boosters.BoosterTarget target, Cars.Car car, Activty.Activity activity)
		{
			current = this;

			this.currentBooster = currentBooster;
			this.callback = callback;
			this.target = target;

			var atlasNonLoad = Atlas.Get("shared");

			var wrapSprite = atlasNonLoad["screen.shader"];

			SetTexture(wrapSprite.texture, wrapSprite.uv, new Vector2(100, 70), Vector2.zero);
			Style("width:100%;height:100%;z-index:50;");

			AppendToRoot();

			this.car = car;
			this.activity = activity;


			var cam = Environment.current.GetCamera();

			if (cam != null)
			{
				// One frame is captured and 3D rendering pauses while the window is open; Remove
				// calls ContinueRendering to resume it.
				RenderTexture s = cam.CaptureScreenAndStopRendering();

				freezeBack = new TexturedRect()
					.SetTexture(s)
					.Style("width:100%;height:100%;pixel-correction:1,1,1,1;z-index:-50;")
					.Render_Correction(RMode_Correction.alphaSmoothStep)
					.SetAlphaSmoothStep(-1, -1)
					.AppendTo(this);
			}

			boostersAtlas = Atlas.Get("boosters");

			var titleLabel = new Label(new Unit(0.055f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
			.SDF_SetThreshold(0.04f, 0.5f)
			.Style("width:1.27sh;height:0.07sh;z-index:10;top:0.12sh;center:0px;")
			.AppendTo(this) as Label;

			// Targets other than car and character leave the title empty.
			switch (target)
			{
				case Boosters.BoosterTarget.car: titleLabel.SetText(Localization.GetString("boosters.target.car")); break;
				case Boosters.BoosterTarget.character: titleLabel.SetText(Localization.GetString("boosters.target.pers")); break;
			}

			var header = new StretchHorizontal(new Unit(0.1302f, SUnit.screenHeight))
			.SetSprite(boostersAtlas["select.header.back"], new Unit(99.0f))
			.Style("width:1.27sh;top:0.225sh;z-index:10;center:0px;height:0.217sh;")
			.AppendTo(this);

			new StretchHorizontal(new Unit(0.1302f, SUnit.screenHeight))
			.SetSprite(boostersAtlas["select.header.line"], new Unit(99.0f))
			.Style("width:100%;height:0.0039sh;")
			.AppendTo(header);

			titleHolder = new TexturedRect()
				.SetSprite(boostersAtlas["select.header.title"])
				.Style("left:0.2302sh;top:0.0078sh;width:0.9342sh;height:0.0684sh;")
				.AppendTo(header);

			bigBooster = new BoosterBig()
			.Style("left:0.0289sh;top:0.0118sh;")
			.AppendTo(header) as BoosterBig;

			boosterTitle = new Label(new Unit(0.06f, SUnit.screenHeight), TextAlign.left, TextVAlign.top)
				.SetText("НАЗВАНИЕ")
				.SDF_Effect_Stroke(Color.black, 0.2f, 0.8f)
				.SetColorFilling(Color.white, new Color(0.55f, 0.75f, 0.98f), FontColorFilling.verticalGradient)
				.SDF_SetThreshold(0.04f, 0.5f)
				.Style("width:100%;height:0.07sh;top:-0.004sh;left:0.04sh;")
				.AppendTo(titleHolder) as Label;

			boosterDesc = new Label(new Unit(0.046f, SUnit.screenHeight), TextAlign.left, TextVAlign.top)
				.SetText("Увеличивает эффективность закиси азота на <* c:0f0;>30%</>\nИ ещё одна строка")
				.SDF_SetThreshold(0.13f, 0.5f)
				.SetColorFilling(Color.white, FontColorFilling.solid)
				.SetLineHeight(0.9f)
				.Style("width:0.98sh;height:0.1118sh;top:0.0828sh;left:0.25sh;")
				.AppendTo(header) as Label;

			reasonLabel = new Label(new Unit(0.052f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
				.Style("width:100%;height:0.09sh;bottom:0.07sh;color:#777;z-index:30;")
				.AppendTo(this)
				.Hide() as Label;

			// BoosterBig fetches its icons from this bundle under the "icon_big" name, and Remove
			// unloads it.
			BundleManager.LoadBundle("textures/gui/bmp_icons_big", "icon_big");

			escapeHandleBinded = true;
			// Escape acts as cancel and reports the booster the window was opened with. The flag
			// is cleared before Remove so that Remove does not pop the escape action a second
			// time.
			Environment.current.PushEscapeAction(() =>
			{
				Helpers.PlayClickSound(SoundActionID.escapeButton);
				if (callback != null) callback(currentBooster);
				escapeHandleBinded = false;
				Remove();
				return true;
			});

			// OK
			okButton = new OkButton(() =>
				{
					// Slot 0 carries no booster, so choosing it reports null.
					if (callback != null) callback(selected == null ? null : selected.booster);
					Remove();
				}
			)
			.Style("center:0px;bottom:0.075sh;z-index:10;")
			.AppendTo(this) as OkButton;

			// Get list
			var boosters = Boosters.Booster.GetFiltred(target, false);

			// Must run after the header labels, bigBooster and okButton exist. It can call
			// SetBoosterInfo, and the icons' selection callback uses okButton.
			CreateList(boosters);
		}

		public class OkButton : ButtonShared
		{
			public OkButton(Action tapAction) : base("", tapAction, ButtonShared.TextureSprite.roundBig)
			{
				SetLabelText(Localization.GetString("boosters.ok"));
				label.SetFontSize(new Unit(0.045f, SUnit.screenHeight)).Style("top:0.016sh;");
				width = new Unit(0.4f, SUnit.screenHeight);
			}
		}

		OkButton okButton;
		public void DisableOKButton(bool disabled)
		{
			okButton.Disable(disabled);
		}
		#endregion

		#region Scrolling
		Element listHolder;
		float maxScrollOffset;

		BoosterSmall selected;

		void CreateList(List<Boosters.Booster> boosters)
		{
			// Index 0 holds the entry with no booster, hence the extra slot.
			boostersIcons = new BoosterSmall[boosters.Count + 1];

			float w = LanteTra.UI.GUI.active.screenWidth;
			float h = LanteTra.UI.GUI.active.screenHeight;

			// Each icon takes 0.1526 screen heights. On 1920x1080, sW is about 164.8 and maxWidth
			// about 1740.7, so 10 icons fit. With 5 boosters (6 icons) the zone shrinks to 6 ×
			// 164.8 − 17.0 + 28.1 ≈ 999.9 px; with more, it is 10 icons wide plus 0.076 screen
			// heights.
			float sW = h * 0.1526f;

			float maxWidth = w - 0.14f * h - 0.026f * h;

			int iconsCount = boosters.Count + 1;
			int iconsOnScreen = (int)(maxWidth / sW);
			float maxHolderWidth = 0;

			if (iconsOnScreen > iconsCount)
			{
				iconsOnScreen = iconsCount;
				maxHolderWidth = iconsOnScreen * sW - 0.0157f * h + 0.026f * h;
			}
			else
			{
				maxHolderWidth = iconsOnScreen * sW + 0.05f * h + 0.026f * h;
			}

			// The scroll extent covers every icon, however many are visible.
			maxScrollOffset = iconsCount * sW;

			var scrollZone = new ScrollingZoneHorizontal()
				.Style("height:0.175sh;center:0px;top:0.56sh;z-index:10;color:#fff1;")
				.AppendTo(this) as ScrollingZoneHorizontal;

			scrollZone.width = new Unit(maxHolderWidth);
			scrollZone.scrollingZoneSize = maxScrollOffset;

			for (int i = 0; i < iconsCount; i++)
			{
				var booster = (i == 0) ? null : boosters[i - 1];
				var b = new BoosterSmall(booster, OnBossterSelected).CheckAvailableCondition(car, activity);

				boostersIcons[i] = b;

				if (booster != null)
				{
					b.SetCount(booster.count);
				}

				b.AppendTo(scrollZone)
					.Style("middle:0px;");

				b.left = new Unit(i * sW + 0.014f * h);

				// A null currentBooster matches the empty slot 0, so that slot starts selected.
				// This initial selection only fills the header; OK and reason visibility change
				// only on a later tap.
				if (booster == currentBooster)
				{
					b.Select();
					selected = b;

					SetBoosterInfo(currentBooster);
				}
			}

			// Shows the unselected header text when the window opens with no booster.
			if (currentBooster == null)
			{
				SetBoosterInfo(null);
			}
		}

		void OnBossterSelected(BoosterSmall sender)
		{
			if (selected != null) selected.Deselect();
			selected = sender;

			// Subscribers hear about every tap, including taps on unavailable boosters and the
			// empty slot.
			if (onBoosterSelect != null) onBoosterSelect(sender.booster);

			SetBoosterInfo(sender.booster);

			// The realVisible checks keep Show and Hide from repeating. The reason text is
			// refreshed on every unavailable pick because it can differ per booster.
			if (selected.boosterAvailable.available)
			{
				if (!okButton.realVisible)
				{
					okButton.Show();
					reasonLabel.Hide();
				}
			}
			else
			{
				if (okButton.realVisible)
				{
					okButton.Hide();
					reasonLabel.Show();
				}

				reasonLabel.SetText(selected.boosterAvailable.reason);
			}
		}
		bool touchLocked = false;
		float scrollOffset = 0;

		void BindScrollingEvents()
		{
			listHolder.OnFingerDown((s, e) =>
			{
				if (touchLocked) return;
				touchLocked = true;

				var fs = e.touchState;
				float san = scrollOffset;
				fs.onUpdate += (t) =>
				{
					scrollOffset = san - t.dragOffset.x;

					if (scrollOffset < 0) scrollOffset = 0;

					if (scrollOffset > maxScrollOffset) scrollOffset = maxScrollOffset;

					listHolder.scrollX = scrollOffset;
				};

				fs.onEnded += (t) =>
				{
					touchLocked = false;
				};
			});
		}
		#endregion

		void SetBoosterInfo(Boosters.Booster booster)
		{
			// Null hides the icon and title and centers the placeholder across the full width. The
			// non-null path below must restore left alignment and the 0.25sh indent, since both
			// cases share one description label.
			if (booster == null)
			{
				bigBooster.Hide();
				titleHolder.Hide();

				boosterDesc.SetAlign(TextAlign.center)
				.SetText(Localization.GetString("boosters.unselected"))
				.Style("width:100%;height:0.1118sh;top:0.0828sh;left:0px;");

				return;
			}

			bigBooster.Show();
			titleHolder.Show();

			// Name and description keys are built from the numeric booster id.
			boosterTitle.SetText(Localization.GetString("booster.name." + (int)booster.id));
			boosterDesc.SetAlign(TextAlign.left)
			.SetText(Localization.GetString("booster.desc." + (int)booster.id))
			.Style("width:0.98sh;height:0.1118sh;top:0.0828sh;left:0.25sh;");


			bigBooster.SetBooster(booster);
		}

		public override void Remove()
		{
			base.Remove();
			// Pops only when escape has not already handled closing.
			if (escapeHandleBinded) Environment.current.PopEscapeAction();

			var cam = Environment.current.GetCamera();
			if (cam != null) cam.ContinueRendering();

			BundleManager.UnloadBundle("icon_big");
		}
	}
}
