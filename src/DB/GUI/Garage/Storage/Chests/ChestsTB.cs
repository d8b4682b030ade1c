/*
 * The chest storage menu. It loads the chest bundle, locks a temporary atlas, builds one
 * ChestContainer per slot, six content counters and four alternative button panels, then selects
 * the first slot and subscribes to ChestSlot.onSlotChanged. Remove releases the atlas, the bundle
 * and that subscription. Selecting a slot fills the counters from the chest's content and shows
 * the button panel for its state. Every button handler rechecks the selected slot's state before
 * acting, and Update refreshes the boost labels and advert availability only when they change.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using LanteTra;
using LanteTra.UI;
using DB.Chest;
using DB;
using DB.Progress;
using DB.GUI.Popup;

namespace DB.GUI.Garage.Storage.Chests
{
	public class ChestsTB : Menu
	{
		private Label titleLabel;

		public ChestContainer[] slots;

		private Element contentHolder;

		private ContantHolder[] contents;
		private Element[] buttonsHolder;

		private Button_Orange boostGold;

		private Button_Blue_ADW boostVideo;
		private Label advUnavailable;
		
		private ChestContainer selected;
		/// <summary>
		/// Both start at -1, so the first Update comparison differs from any non-negative value and
		/// the labels get written.
		/// </summary>
		private int lastOpenPrice = -1;
		private int lastAdvBonus = -1;

		/// <summary>
		/// The values are indexes into buttonsHolder, and EnableButtonPanel relies on that order.
		/// </summary>
		private enum ButtonPanelID { openOther = 0, full = 1, boost = 2, take = 3}

		public static Atlas chestAtlas;
		private static string zoneID = "chestOpen";
		/// <summary>
		/// Starts false to match boostVideo, which is created disabled, and advUnavailable, which
		/// is created visible.
		/// </summary>
		private bool buttonEnabled = false;

		public ChestsTB( LanteTra.Environment environment) : base(environment)
		{
			BundleManager.LoadBundle("textures/gui/bmp_chest", "bmp_chests");

			chestAtlas = Atlas.LockTemporary("texture/gui/atlas/chests/", "chests");

			titleLabel = new Label(new Unit(0.065f, SUnit.screenHeight)).SetText(Localization.GetString("storage.chests.title")).SetColorFilling(Color.white, new Color(0.55f, 0.75f, 0.98f), FontColorFilling.verticalGradient).SDF_SetThreshold(0.06f, 0.5f).Style("center:0px;top:0.10sh;width:0.579sh;height:0.06sh;").AppendTo(container) as Label;

			CreateChestsSlots();
			CreateContentHolder();
			CreateButtons();


			// Selection needs slots, contents and buttonsHolder to exist already, so this comes
			// after all three Create calls.
			Slot_onSelect(slots[0]);

			ChestSlot.onSlotChanged += SlotStateChanged;
		}

		public event Action<ChestContainer> onSlotSelected;

		private void CreateChestsSlots()
		{
			slots = new ChestContainer[Chest.Chest.slotCount];
			Element slotsContainer = new LanteTra.UI.Rect().Style("width:1.25sh;height:0.4210sh;z-index:10;color:#fff2;top:0.19sh;center:0px;").AppendTo(container);

			float slotWidth = 0;
			float screenHeight = LanteTra.UI.GUI.active.screenHeight;
			// Wider screens get more space per slot and a wider container. With screenHeight 1000
			// in the narrow case, slot 1 sits at 313.16 + 3.
			if (LanteTra.UI.GUI.active.aspectRation > 1.4f)
			{
				slotWidth = 0.34605262f * screenHeight;
				slotsContainer.width = new Unit(1.35f*screenHeight);
			}
			else
			{
				slotWidth = 0.3131579f * screenHeight;
				slotsContainer.width = new Unit(1.25f*screenHeight);
			}

			for (int i = 0; i < Chest.Chest.slotCount; i++)
			{
				ChestContainer container = new ChestContainer(Chest.Chest.GetSlotState(i), Slot_onSelect).AppendTo(slotsContainer).Style("top:3px;") as ChestContainer;
				container.left = new Unit(slotWidth * i + 3);
				slots[i] = container;
			}
		}

		private void CreateContentHolder()
		{
			contentHolder = new LanteTra.UI.Rect().Style("width:1.23sh;height:0.4023sh;center:0px;bottom:0px;").AppendTo(container);
			new Label(new Unit(0.046f, SUnit.screenHeight)).SetText(Localization.GetString("storage.chests.content")).Style("width:100%;top:0.0sh;color:#999;").AppendTo(contentHolder);

			float offsetColumn1 = 0.05f;
			float offsetRow = 0.3f;

			float row0 = 0.075f;
			float row1 = 0.0921f;

			contents = new ContantHolder[6];
			for (int i = 0; i < 6; i++)
			{
				ContantHolder container = new ContantHolder(i, contentHolder);
				// i/3 picks the row and (i%3) - 1 picks the column as -1, 0 or 1. Index 4 gives
				// top 0.1671 and center 0.05; index 0 gives top 0.075 and center -0.25.
				container.top = new Unit(row0 + (row1 * (i/3)), SUnit.screenHeight);
				container.center = new Unit(offsetColumn1 + (offsetRow * ((i%3) - 1)), SUnit.screenHeight);
				contents[i] = container;
			}
		}

		private void CreateButtons()
		{
			// All four holders occupy the same spot at the bottom. EnableButtonPanel later shows
			// one and hides the rest.
			buttonsHolder = new Element[4];
			for (int i = 0; i < buttonsHolder.Length; i++)
			{
				Element holder = new LanteTra.UI.Rect().Style("width:100%;height:0.129sh;bottom:0px;").AppendTo(contentHolder);
				buttonsHolder[i] = holder;
			}

			Element holder3 = buttonsHolder[3];
			new Button_Green(Localization.GetString("storage.chests.button.take"), TakeChest).Style("center:0px;top:0.00sh;").AppendTo(holder3);

			Element holder1 = buttonsHolder[1];
			new Button_Blue(Localization.GetString("storage.chests.button.open"), StartOpenning).Style("center:0px;top:0.0sh;").AppendTo(holder1);

			Element holder2 = buttonsHolder[2];
			boostGold = new Button_Orange(Localization.GetString("storage.chests.button.open.now"), BoostGold).Style("center:-0.3sh;top:0.0sh;").AppendTo(holder2) as Button_Orange;
			// The video button starts disabled; Update enables it once an advert is ready.
			boostVideo = new Button_Blue_ADW(Localization.GetString("storage.chests.button.open.boost"), BoostAdv).Disable().Style("center:0.3sh;top:0.0sh;").AppendTo(holder2) as Button_Blue_ADW;
			advUnavailable = new Label(new Unit(0.035f, SUnit.screenHeight)).SetText(Localization.GetString("storage.chests.advUnavailable")).Style("center:0.3sh;top:-0.03sh;width:0.86sh;height:0.1842sh;color:#999;").SetOuter(true).AppendTo(holder2) as Label;

			Element holder0 = buttonsHolder[0];
			Element lbl_openBlock = new Label(new Unit(0.046f, SUnit.screenHeight)).SetText(Localization.GetString("storage.chests.openBlock")).Style("width:100%;top:0.01sh;color:#999;").AppendTo(holder0);
		}

		private void TakeChest()
		{
			// Each action first checks that the selected slot is in the state the action needs;
			// otherwise the tap does nothing.
			if (selected.chestData.state != ChestSlotState.opened) return;
			selected.chestData.Open();
		}

		private void StartOpenning()
		{
			if (selected.chestData.state != ChestSlotState.full || !Chest.Chest.OpeningAllow()) return;

			selected.chestData.BeginOpening();
		}

		private void BoostGold()
		{
			if (selected.chestData.state != ChestSlotState.openning) return;

			int price = selected.chestData.openingPrice;

			if (price > PlayerState.gold)
			{
				// The popup receives the shortfall: a price of 50 with 30 gold passes 20.
				new NeedMoreGold(price - PlayerState.gold, true);
				return;
			}

			PlayerState.AddGold(-price);
			selected.chestData.ForcedOpen();
		}

		private void BoostAdv()
		{
			if (selected.chestData.state != ChestSlotState.openning) return;

			// When no advert is ready in the zone, the tap does nothing.
			if (UnityEngine.Advertisements.Advertisement.IsReady(zoneID))
			{
				var options = new UnityEngine.Advertisements.ShowOptions { resultCallback = AdsShowResult };
				UnityEngine.Advertisements.Advertisement.Show(zoneID, options);
			}
		}

		private void AdsShowResult(UnityEngine.Advertisements.ShowResult result)
		{
			switch (result)
			{
				// Only a finished advert grants the time bonus; every other result is ignored.
				case UnityEngine.Advertisements.ShowResult.Finished:
					Metrics.LogEvent("payment", new MetricEventParam("advertisement", new MetricEventParam("chest.open", "storage")));
					selected.chestData.AdvTimeBonus();
					break;
			}

		}

		private void EnableButtonPanel(ButtonPanelID panel)
		{
			int targetID = (int)panel;
			for (int i = 0; i < buttonsHolder.Length; i++)
			{
				if (i == targetID)
					buttonsHolder[i].Show();
				else
					buttonsHolder[i].Hide();
			}
		}

		private void Slot_onSelect(ChestContainer slotContainer)
		{
			if (selected != null) selected.Deselect();
			selected = slotContainer;
			selected.Select();

			Chest.Chest chest = slotContainer.chestData.chest;

			if (chest != null)
			{
				Content content = chest.content;

				contents[0].SetCount(content.silverMin, content.silverMax);
				contents[1].SetCount(content.goldMin, content.goldMax);
				// Each bound is divided by 10 before summing: add 25 and base 37 give 2 + 3 = 5.
				contents[2].SetCount(((content.resource_add_min/10)+(content.resource_base_min/10)), ((content.resource_add_max/10)+(content.resource_base_max/10)));
				contents[3].SetCount(content.booster_normal_min/10, content.booster_normal_max/10);
				contents[4].SetCount(content.booster_special_min/10, content.booster_special_max/10);
				contents[5].SetCount(content.booster_legenadry_min/10, content.booster_legenadry_max/10);

				contentHolder.Show();

				UpdateButtonState();
			}
			else
			{
				contentHolder.Hide();
			}

			// Listeners are notified even when the slot has no chest.
			if (onSlotSelected!=null) onSlotSelected(slotContainer);
		}

		public void ClearSelection()
		{
			if (selected != null) selected.Deselect();
			selected = null;
			contentHolder.Hide();
		}

		private void UpdateButtonState()
		{
			switch (selected.chestData.state)
			{
				case ChestSlotState.opened:
					EnableButtonPanel(ButtonPanelID.take);
					break;
				case ChestSlotState.full:
					if (Chest.Chest.OpeningAllow()) EnableButtonPanel(ButtonPanelID.full);
					else EnableButtonPanel(ButtonPanelID.openOther);
					break;
				case ChestSlotState.openning:
					EnableButtonPanel(ButtonPanelID.boost);
					break;
			}
		}

		private void SlotStateChanged(ChestSlot obj)
		{
			// Any slot change refreshes every card, not only the one passed in.
			for (int i = 0; i < Chest.Chest.slotCount; i++)
			{
				slots[i].UpdateSlotState();
			}

			if (selected != null) UpdateButtonState();
		}

		public override void Remove()
		{
			base.Remove();
			// This undoes the atlas lock and the bundle load from the constructor and drops the
			// static event subscription.
			Atlas.UnlockTemporary("chests");
			BundleManager.UnloadBundle("bmp_chests");
			ChestSlot.onSlotChanged -= SlotStateChanged;
		}

		public override void Update()
		{
			base.Update();

			// The boost labels and advert check only matter while the selected chest is opening.
			if (selected != null && selected.chestData.state == ChestSlotState.openning)
			{
				int price = selected.chestData.openingPrice;
				if (price != lastOpenPrice)
				{
					lastOpenPrice = price;
					boostGold.SetLabelText(Localization.GetFormatetString("storage.chests.button.open.now", Helpers.numberFormat, price));
				}

				int bonus = selected.chestData.advertisementBonus;
				if (bonus != lastAdvBonus)
				{
					lastAdvBonus = bonus;

					// A bonus of 125 seconds gives minutes 2 and seconds "05" under the "boosth"
					// key; a bonus of 45 uses the seconds-only key.
					int minutes = lastAdvBonus/60;
					int seconds = lastAdvBonus%60;

					if (minutes > 0)
					{
						boostVideo.SetLabelText(Localization.GetFormatetString("storage.chests.button.open.boosth", Helpers.numberFormat, minutes, seconds.ToString("00")));
					}
					else
					{
						boostVideo.SetLabelText(Localization.GetFormatetString("storage.chests.button.open.boost", Helpers.numberFormat, seconds));
					}
				}

				// Readiness is polled every frame, but the button and label are switched only when
				// availability changes.
				if (UnityEngine.Advertisements.Advertisement.IsReady(zoneID))
				{
					if (!buttonEnabled)
					{
						buttonEnabled = true;
						boostVideo.Disable(false);
						advUnavailable.Hide();
					}
				}
				else
				{
					if (buttonEnabled)
					{
						buttonEnabled = false;
						boostVideo.Disable();
						advUnavailable.Show();
					}
				}
			}
		}
	}
}
