/*
 * Builds the booster storage menu, a three-page slider with one page per card tier. Each page
 * holds a vertically scrolling grid of large booster cards. Tapping a card opens an InfoWindow for
 * that booster and hides this menu's container until the window raises onClosed. When a page
 * change starts, the tier label above the slider fades out, takes that tier's name and fades back
 * in.
 */
using System;
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Advanced;
using LanteTra.Tools.Unity;
using DB.GUI.Garage.Storage;
using DB;
using DB.Boosters;

namespace DB.GUI.Garage.Storage.Boosters
{
	///<summary>Класс меню выбора бустеров</summary>
	public class BoostersTB : Menu
	{
		public static Atlas storageAtlas;

		const int pageCount = 3;
		Label tierLabel;
		PageSlider pageSlider;

		///<summary>Конструктор меню выбора бустеров</summary>
		public BoostersTB (LanteTra.Environment environment) : base (environment)
		{
			#region Preload
			var atlas = Atlas.LockTemporary ("texture/gui/atlas/boosters/", "boosters");
			storageAtlas = Atlas.Get ("storage");
			#endregion
			#region Labels
			tierLabel = new Label (new Unit (0.06f, SUnit.screenHeight), TextAlign.center, TextVAlign.top) .SetText (Localization.GetString ("storage.boosters.tier.normal")) .SetColorFilling (Color.white, new Color (0.55f, 0.75f, 0.98f), FontColorFilling.verticalGradient) .SDF_SetThreshold (0.06f, 0.5f) .Style("center:0px;top:0.12sh;width:0.579sh;height:0.06sh;") .AppendTo (container) as Label;
			#endregion
			pageSlider = new PageSlider (3) .Style ("width:100%;height:0.7sh;top:0.2105sh;") .AppendTo (container) as PageSlider;
			var switcher = new PageSwitcher (pageSlider);
			switcher .Style("center:0px;bottom:0.02sh;") .AppendTo (container);

			var screenH = LanteTra.UI.GUI.active.screenHeight;
			var screenW = LanteTra.UI.GUI.active.screenWidth;

			// The grid is laid out in screen-height units. The column count is how many ySpacing
			// steps fit in the width after a 0.0657 margin on each side, and half the leftover
			// fraction plus half of size shifts the first column. On a 1000 by 1800 screen, (1800
			// − 131.4) / 340 = 4.91, which gives 4 columns and a first left of about 65.7 + 154.3
			// + 31.9 = 251.8.
			var center = 0.0657f * screenH;
			var ySpacing = 0.34f * screenH;
			var xSpacing = 0.33f * screenH;
			var size = ySpacing - 0.2763f * screenH;
			var offsetX = (screenW - center - center) / ySpacing;
			var iOffset = (int)offsetX;
			center +=  (offsetX - iOffset) * ySpacing * 0.5f + size * 0.5f;
			
			for (int pageIndex = 0; pageIndex < pageCount ; ++ pageIndex) {
				var tier = (Cards.CardsTier)(pageIndex + 1);
				var boosters = DB.Boosters.Booster.GetFiltred (tier);
				var page = pageSlider.GetPage (pageIndex);
				var scroll = new ScrollingZoneVertical () .Style ("width:100%;height:100%;") .AppendTo (page) as ScrollingZoneVertical;

				for (int i = 0; i < boosters.Count; ++ i) {
					var booster = boosters [i];
					var boostr = new BoosterBig () .SetScale (1.4f) .SetCount (booster.count).SetBooster (booster) .AppendTo (scroll) .OnTap ((s, e) => {
						var winf = new InfoWindow (booster);
						container.Hide();
						winf.onClosed += () => { 
							container.Show();
						};
					}) as BoosterBig;
					// Row and column come from the index. With 4 columns, booster 5 sits in row 1,
					// column 1, at left 591.8 and top 340 on that screen.
					var je = i / iOffset;
					var jo = i % iOffset;
					boostr.left = new Unit (center + jo * ySpacing);
					boostr.top = new Unit (je * xSpacing + screenH * 0.01f);
				}
				// The content height is the row count times the row step plus the top margin, so 5
				// boosters in 4 columns give 2 rows, or 670. With no boosters, (−1)/4 truncates to
				// 0 and one row is still reserved.
				scroll.scrollingZoneSize = ((boosters.Count-1) / iOffset + 1) * xSpacing + screenH * 0.01f;
			}

			pageSlider.onPageChangingStarted += PageChanged;
		}

		private void PageChanged (PageSlider arg1, int pageIndex)
		{
			tierLabel.FadeOut (0.1f, () => { 
				switch (pageIndex) { 
				case 0:
					tierLabel.SetText (Localization.GetString ("storage.boosters.tier.normal"), true);
					break;

				case 1:
					tierLabel.SetText (Localization.GetString ("storage.boosters.tier.special"), true);
					break;

				case 2:
					tierLabel.SetText (Localization.GetString ("storage.boosters.tier.legendary"), true);
					break;
				}
				tierLabel.FadeIn (0.1f);
			});
		}

		public override void Activation(Action onComplited)
		{
			base.Activation(onComplited);
		}

		public override void Deactivation(Action onComplited)
		{
			base.Deactivation(onComplited);
		}
		
		///<summary>Утилизация выбора бустеров</summary>
		public override void Remove ()
		{
			Atlas.UnlockTemporary ("boosters");
		}
	}
}
