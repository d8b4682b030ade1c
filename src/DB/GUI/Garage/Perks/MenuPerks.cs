/*
 * Builds the perk menu, a three-page slider with one perk list per tier. Above it sit a title
 * naming the tier and a label that shows either the points still needed for that tier or the
 * points available. When a page change starts, both labels fade out, a short timer switches the
 * current tier and refreshes their text, and perk point change events refresh only the condition
 * label. The constructor locks the perk atlas and loads a sound bundle, and Remove releases both
 * and drops the event subscription.
 */
using System;
using UnityEngine;
using LanteTra;
using LanteTra.Develop;
using LanteTra.UI;
using LanteTra.UI.Advanced;
using LanteTra.Tools.Unity;
using DB;
using DB.GUI;
using DB.GUI.Garage;
using DB.Progress;
using DB.Boosters;
using DB.Events;

namespace DB.GUI.Garage.Perks
{
	///<summary>Класс меню перков</summary>
	public class MenuPerks : Menu
	{
		private const int pageCount = 3;
		//Label
		private Label titleLabel;
		private Label conditionLevel;
		private PerkTier currentTier;
		private PageSlider pageSlider;
		private PerksList perkList_1;
		private PerksList perkList_2;
		private PerksList perkList_3;
		private BundleDescription soundBandle;

		///<summary>Конструктор меню перков</summary>
		public MenuPerks (LanteTra.Environment environment) : base (environment)
		{
			#region Preload
			var atlas = Atlas.LockTemporary ("texture/gui/atlas/perks/", "perks");
			#endregion
			#region Labels
			titleLabel = new Label (new Unit (0.06f, SUnit.screenHeight), TextAlign.center, TextVAlign.top) .SetColorFilling (Color.white, new Color (0.55f, 0.75f, 0.98f), FontColorFilling.verticalGradient) .SDF_Effect_Stroke (new Color (0.512f, 0.512f, 0.512f), 0.5f, 0.8f).Style("width:100%;height:0.07sh;top:0.002sh;").AppendTo (container) .FadeIn (0.3f) as Label;
			conditionLevel = new Label (new Unit (0.045f, SUnit.screenHeight), TextAlign.center, TextVAlign.top) .SetColorFilling (Color.white, FontColorFilling.solid) .SDF_SetThreshold (0.06f, 0.5f) .SDF_Effect_Stroke (Color.black, 0.22f, 0.65f) .SetText (Localization.GetFormatetString ("menu.perks.needPoint", new object[] { 10 }))  .Style("width:100%;height:0.07sh;top:0.09sh;color:#f0f0f0;").AppendTo (container) .FadeIn (0.3f) as Label;
			#endregion

			pageSlider = new PageSlider (3) .Style ("width:100%;height:100%;pixel-correction:0.165,0,0.089,0#sh;") .AppendTo (container) as PageSlider;
			var switcher = new PageSwitcher (pageSlider);
			switcher .Style("center:0px;bottom:0.02sh;") .AppendTo (container);

			// Each page gets the perks of its tier: page 0 gets tier_1, page 1 gets tier_2 and
			// page 2 gets tier_3.
			for (int index = 0; index < pageCount; ++ index) {
				var page = pageSlider.GetPage (index);
				switch (index) {
				case 0:
					perkList_1 = new PerksList (Perk.GetByTier (PerkTier.tier_1)) .AppendTo (page) as PerksList;
					break;
				
				case 1:
					perkList_2 = new PerksList (Perk.GetByTier (PerkTier.tier_2)) .AppendTo (page) as PerksList;
					break;
				
				case 2:
					perkList_3 = new PerksList (Perk.GetByTier (PerkTier.tier_3)) .AppendTo (page) as PerksList;
					break;
				
				}
			}

			titleLabel.SetText (Localization.GetString ("menu.perks.tier.1"));
			Manager.onCharacterPerkPointsChanged += OnSkillPointsChanged;
			pageSlider.onPageChangingStarted += PageChangingStart;
			currentTier = PerkTier.tier_1;
			// Replaces the formatted text set on conditionLevel above with the real tier_1
			// requirement, because the handlers only run after a change.
			UpfateInfoLabel ();
			SwooshParticles.PrewardObjects ();

			BundleManager.LoadBundle ("sound/snd-misc", "misk-snd", b => { 
				soundBandle = b;
				ResourcesLoad ();
			});
		}

		private void ResourcesLoad ()
		{
			
		}

		private void OnSkillPointsChanged (Character_Perk_PointsChanged evnt)
		{
			UpfateInfoLabel ();
		}
		/// <summary>
		/// Labels fade out over 0.1 s and the 0.17 s timer swaps their text after that fade, then
		/// fades them back in. For page 2 the tier becomes (PerkTier)3 and the title key becomes
		/// "menu.perks.tier.3".
		/// </summary>
		private void PageChangingStart (PageSlider arg1, int page)
		{
			titleLabel.FadeOut (0.1f);
			conditionLevel.FadeOut (0.1f);
			new Timer (0.17f, () => { 
				currentTier = (PerkTier)(page + 1);
				titleLabel.SetText (Localization.GetString ("menu.perks.tier." + (page + 1)));
				titleLabel.FadeIn (0.1f);
				conditionLevel.FadeIn (0.1f);
				UpfateInfoLabel ();
			}, "MenuPerks.PageChangingStart");
		}

		/// <summary>
		/// A need of zero or less means the tier's requirement is met, so the free points are shown
		/// instead. A need of 4 shows the "needPoint" text with 4.
		/// </summary>
		private void UpfateInfoLabel ()
		{
			var needPoints = Perk.GetNeedUsedPoints (currentTier);
			if (needPoints <= 0) 
				conditionLevel.SetText (Localization.GetFormatetString ("menu.perks.currentPoints", new object[] { Perk.GetAvailablePoints () }));
			else
				conditionLevel.SetText (Localization.GetFormatetString ("menu.perks.needPoint", new object[] { needPoints }));
		}

		/// <summary>
		/// Stops page swiping and puts the first tier's list into its training state. Unblock
		/// re-enables that list's scrolling and the swiping.
		/// </summary>
		public void BlockForTraining ()
		{
			pageSlider.BlockPage (true);
			perkList_1.BlockToTraining ();
		}
		public void Unblock ()
		{
			perkList_1.BlockScrilling (false);
			pageSlider.BlockPage (false);
		}

		public override void Activation(Action onComplited)
		{
			base.Activation(onComplited);
			// Hides the middle of the garage top bar while this menu is active, and Deactivation
			// shows it again.
			DB.GUI.Controllers.OwnerGarage.current.topBar.HideMiddle();
		}

		public override void Deactivation(Action onComplited)
		{
			base.Deactivation(onComplited);
			DB.GUI.Controllers.OwnerGarage.current.topBar.ShowMiddle();
		}

		///<summary>Утилизация перков</summary>
		public override void Remove ()
		{
			Atlas.UnlockTemporary ("perks");
			BundleManager.UnloadBundle ("misk-snd");
			// Unsubscribing stops later point changes from running UpfateInfoLabel on the labels
			// of a removed menu.
			Manager.onCharacterPerkPointsChanged -= OnSkillPointsChanged;
			base.Remove ();
		}
	}
}
