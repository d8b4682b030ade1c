/*
 * A popup that shows the player's fuel as a column of slots, with a marker and countdown beside
 * the first empty slot and two refill buttons: one spends 50 gold for a full tank, the other plays
 * a rewarded ad that adds 2 fuel. Open keeps at most one window through the static current field.
 * The constructor locks the popup atlas and lays out the slots in pixels from the screen height.
 * UpdateFuelCount repaints the slots, moves the marker and toggles the paid button, and Update
 * drives it whenever the remaining restore seconds change. Remove unlocks the atlas, clears
 * current and calls onClose.
 */
using System;
using LanteTra;
using LanteTra.UI;
using DB.Progress;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI
{
	public class FuelWindow:WindowSimple
	{
		/// <summary>
		/// The open window, if any; set by Open and cleared by Remove only while it still refers to
		/// that instance.
		/// </summary>
		static FuelWindow current;

		Atlas atlas;
		Panel[] fuelSlots;
		Element markerRect;
		Label timerLabel;
		Label adwLabel;

		Action onClose;

		FreeFuel freeFuelButton;
		FullTankButton paidFuelButton;

		//едница высоты экрана
		float	sh;
		/// <summary>
		/// Pixel layout values computed once in the constructor and reused by UpdateFuelCount to
		/// place the marker.
		/// </summary>
		int		bottomOffset;
		int		stepSize;
		int		elemHeight;

		/// <summary>
		/// Minus one lies below any clamped timer value, so the first Update always redraws.
		/// </summary>
		int lastFuelCount = -1;
		int lastTimerValue = -1;
		/// <summary>
		/// True matches the advText set at construction; the label changes only when availability
		/// flips.
		/// </summary>
		bool lastFreeAvailable = true;

		public FuelWindow(Action onClose)
		{
			// Locked here and released in Remove.
			atlas = Atlas.LockTemporary("texture/gui/atlas/popup/", "popup");

			var icon = new TexturedRect().SetSprite(atlas["fuel.icon"])
				.Style("center:-0.56sh;top:0.12sh;")
				.AppendTo(container);

			var label1 = new Label(new Unit(0.05f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
				.SetText(Localization.GetString("popup.fuelWindow.fuel"))
				.Style("width:0.2sh;height:0.05sh;center:-0.576sh;top:0.29sh;").AppendTo(container);

			var scale = new StretchVertical(new Unit(0.0723f, SUnit.screenHeight))
				.SetSprite(atlas["fuel.scale"], new Unit(55))
				.Style("center:-0.35sh;top:0.03sh;height:0.4sh;").AppendTo(container);

			adwLabel = new Label(new Unit(0.037f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
				.SetLineHeight(0.9f)
				.SetText(Localization.GetString("popup.fuelWindow.advText"))
				.Style("width:0.75sh;height:0.05sh;center:0.40sh;bottom:0.045sh;color:#ccc;")
				.AppendTo(container) as Label;

			var splitterSprite = atlas["fuel.splitter"];

			new StretchVertical(new Unit(0.0078f, SUnit.screenHeight))
				.SetSprite(splitterSprite, new Unit(6))
				.Style("middle:0px;center:-0.7sh;height:0.33sh;")
				.AppendTo(container);

			new StretchVertical(new Unit(0.0078f, SUnit.screenHeight))
				.SetSprite(splitterSprite, new Unit(6))
				.Style("middle:0px;center:0.7sh;height:0.33sh;")
				.AppendTo(container);

			//рисуем слоты под дизель
			fuelSlots = new Panel[PlayerState.maxFuel];
			var emptySlot = atlas["fuel.slot.empty"];

			//глобальный множитель отступов
			sh = LanteTra.UI.GUI.active.screenHeight;
			//высота в пикселах доступного простарнства под слоты
			int totalSlotHeight = (int)(sh * 0.32f + 0.5f);
			//размер шага между слотами
			stepSize = totalSlotHeight / fuelSlots.Length;
			//высота отдельного слота (чуть меньше шага для разделения)
			elemHeight = (int)(stepSize * 0.9f);
			//отступ снизу до 1 слота
			bottomOffset = (int)(0.075f * sh) + (totalSlotHeight - stepSize * fuelSlots.Length) / 2;

			// Example: with a screen height of 1000 and six slots, totalSlotHeight is 320,
			// stepSize 53, elemHeight 47 and bottomOffset 75 + (320 - 318) / 2 = 76. Slot i then
			// sits at 76 + 53*i px, and the leftover pixels are split to center the column.
			for(int i=0; i < fuelSlots.Length; i++)
			{
				var rect = new Panel(new Unit(0.0079f, SUnit.screenHeight))
					.SetSprite(emptySlot, new Unit(6))
					.AppendTo(container) as Panel;
				rect.center = new Unit(-0.42f, SUnit.screenHeight);
				rect.bottom = new Unit(bottomOffset + i * stepSize);
				rect.width = new Unit(0.0631f, SUnit.screenHeight);
				rect.height = new Unit(elemHeight);

				fuelSlots[i] = rect;
			}

			//маркер топлива
			markerRect = new Rect().Style("width:0.26sh;height:0.053sh;center:-0.18sh;")
							.AppendTo(container)
							.Hide();

			var markerSprite = atlas["fuel.marker"];
			new TexturedRect().SetSprite(markerSprite)
				.Style("top:0.015sh;left:0px;z-index:5;")
				.AppendTo(markerRect);

			// Placeholder text, replaced on the first Update.
			timerLabel = new Label(new Unit(0.05f, SUnit.screenHeight), TextAlign.left, TextVAlign.top)
					.SetText("00:10:10")
					.Style("width:0.6sh;height:0.05sh;left:0.06sh;top:0.0px;")
					.AppendTo(markerRect) as Label;

			allowExcapeClose = true;

			this.onClose = onClose;

			paidFuelButton = new FullTankButton(()=>{BuyFuel();})
				.Style("center:0.4sh;middle:-0.08sh;").AppendTo(container) as FullTankButton;
			freeFuelButton = new FreeFuel().Style("center:0.4sh;middle:0.08sh;").AppendTo(container) as FreeFuel;

			// Initial paint of the slots, the marker and the paid button state.
			UpdateFuelCount();
		}

		public static FuelWindow Open(Action onClose)
		{
			// Removing the old window runs its onClose and clears current before the new one is
			// assigned.
			if(current != null)
				current.Remove();
			current = new FuelWindow(onClose);

			return current;
		}

		/// <summary>
		/// A full refill costs a fixed 50 gold. When the player is short, a popup receives the
		/// missing amount: with 32 gold it gets 50 - 32 = 18.
		/// </summary>
		void BuyFuel()
		{
			if(PlayerState.gold >= 50)
			{
				Metrics.LogEvent("res.fuel.restore",
				                 new MetricEventParam("gold", 50));
				// AddFuel receives maxFuel, the full slot count.
				PlayerState.AddFuel(PlayerState.maxFuel);
				PlayerState.AddGold(-50);
				UpdateFuelCount();
			}
			else
			{
				new DB.GUI.Popup.NeedMoreGold(50 - PlayerState.gold, true);
			}
		}

		void UpdateFuelCount()
		{
			int newFuelState = PlayerState.fuel;
			if(lastFuelCount == newFuelState)
				return;

			var emptySlot = atlas["fuel.slot.empty"];
			var fullSlot = atlas["fuel.slot.full"];

			for(int i=0; i < fuelSlots.Length; i++)
			{
				var slot = fuelSlots[i];
				// Slots with an index below the fuel count are drawn full, so fuel 3 fills slots
				// 0, 1 and 2.
				if(i >= newFuelState)
				{
					slot.SetSprite(emptySlot, new Unit(6));
				}
				else
				{
					slot.SetSprite(fullSlot, new Unit(6));
				}
			}

			// At or above the slot count the tank is full: the marker fades out, its timer text
			// resets, and the paid button is disabled.
			if(newFuelState >= fuelSlots.Length)
			{
				//заправка полная
				if(markerRect.realVisible)
				{
					markerRect.FadeOutRecursively(0.5f);
					timerLabel.SetText("00:00:00");
				}
				if(!paidFuelButton.isDisabled)
					paidFuelButton.Disable(true);
			}
			else
			{
				// The marker goes beside the first empty slot, index newFuelState, at half the
				// slot height and shifted down by 0.023 screen heights. With the numbers above and
				// fuel 2, its bottom is 76 + 106 + 23 - 23 = 182 px.
				if(!markerRect.realVisible)
					markerRect.FadeInRecursively(0.5f);

				//требуется обновить позицию маркера
				markerRect.bottom = new Unit(bottomOffset + (newFuelState) * stepSize + elemHeight / 2 - 0.023f * sh);
				//выход при полной заправке должен заблочить кнопку
				if(paidFuelButton.isDisabled)
					paidFuelButton.Disable(false);
			}
		}

		public override void Update ()
		{
			base.Update ();

			// Seconds left until the next restore, taken as the restore timestamp minus local time
			// and clamped at zero.
			int tempTimer = PlayerState.fuelRestore - Application.localTime;
			if(tempTimer < 0)
				tempTimer = 0;

			// Everything below runs only when the whole-second count changes.
			if(lastTimerValue == tempTimer)
				return;

			UpdateFuelCount();
			lastTimerValue = tempTimer;
			// Shows minutes and seconds with a fixed leading 00 field, so 125 seconds shows
			// 00:02:05.
			timerLabel.SetText(string.Format("00:{0}:{1}", (tempTimer/60).ToString("00"), (tempTimer%60).ToString("00")));

			// The advert hint follows the free button's disabled state and is reset only when that
			// state flips.
			if(freeFuelButton.buttonDesabled)
			{
				if(lastFreeAvailable)
				{
					lastFreeAvailable = false;
					adwLabel.SetText(Localization.GetString("popup.fuelWindow.advUnavailable"));
				}
			}
			else
			{
				if(!lastFreeAvailable)
				{
					lastFreeAvailable = true;
					adwLabel.SetText(Localization.GetString("popup.fuelWindow.advText"));
				}
			}
		}

		public override void Remove ()
		{
			// A second Remove throws, so the atlas unlock and onClose run once per window.
			if(removed == true)
				throw new Exception("fuel widtow alredy closed");

			Atlas.UnlockTemporary("popup");

			if(current == this)
				current = null;

			if(onClose != null)
				onClose();

			base.Remove ();
		}

		/// <summary>
		/// Paid refill button with a gold icon and a fixed price label of 50.
		/// </summary>
		public class FullTankButton:ButtonShared
		{
			TexturedRect iconSilver;
			Label goldPrice;
			UnityEngine.Color goldColor;

			public FullTankButton(System.Action tapAction):base(string.Empty, tapAction, ButtonShared.TextureSprite.roundBig)
			{
				SetLabelText(Localization.GetString("popup.fuelWindow.fullButton"));
				height = new Unit(0.1276f, SUnit.screenHeight);

				label.SetAlign(TextAlign.left);
				label.Style("width:0.23sh;left:0.05sh;top:0.03sh;");
				label.SetFontSize(new Unit(0.05f, SUnit.screenHeight));

				width = new Unit(0.5f, SUnit.screenHeight);
			}

			protected override void CreateAdditionContent()
			{
				base.CreateAdditionContent();

				iconSilver = new TexturedRect().SetSprite(Atlas.Get("shared")["icon.gold.45"])
					.Style("middle:0px;left:0.33sh;z-index:5;").AppendTo(this) as TexturedRect;

				goldPrice = new Label(new Unit(0.05f, SUnit.screenHeight), TextAlign.left, TextVAlign.top)
					.SetText("50")
					.Style("width:0.23sh;left:0.4sh;top:0.03sh;color:#f8cb43;")
					.AppendTo(this) as Label;
				// Keeps the styled price color so HiglightOff can restore it instead of white.
				goldColor = goldPrice.color;

			}

			protected override void HiglightOn ()
			{
				base.HiglightOn ();

				iconSilver.StopAnimation()
					.Animate(0.07f, new Animations.Color(UnityEngine.Color.black));
				goldPrice.StopAnimation()
					.Animate(0.07f, new Animations.Color(UnityEngine.Color.black));
			}

			protected override void HiglightOff ()
			{
				base.HiglightOff ();

				iconSilver.StopAnimation()
					.Animate(0.07f, new Animations.Color(UnityEngine.Color.white));
				goldPrice.StopAnimation()
					.Animate(0.07f, new Animations.Color(goldColor));
			}
		}

		/// <summary>
		/// Free refill button that shows the fuelRestore ad zone when the ad service reports it
		/// ready.
		/// </summary>
		public class FreeFuel:ButtonShared
		{
			TexturedRect iconSilver;

			static string zoneID = "fuelRestore";
			bool _desabled = false;

			public FreeFuel():base(string.Empty, TapAction, ButtonShared.TextureSprite.roundBig)
			{
				SetLabelText(Localization.GetString("popup.fuelWindow.advButton"));
				height = new Unit(0.1276f, SUnit.screenHeight);

				label.SetAlign(TextAlign.left);
				label.Style("width:0.35sh;left:0.05sh;top:0.03sh;");
				label.SetFontSize(new Unit(0.05f, SUnit.screenHeight));

				width = new Unit(0.5f, SUnit.screenHeight);
			}

			/// <summary>
			/// When the ad is not ready, only a warning is reported.
			/// </summary>
			static void TapAction()
			{
				if(UnityEngine.Advertisements.Advertisement.IsReady(zoneID))
				{
					var options = new UnityEngine.Advertisements.ShowOptions
					{
						resultCallback = AdsShowResult
					};
					UnityEngine.Advertisements.Advertisement.Show(zoneID, options);
				}
				else
					LanteTra.Develop.DevTools.Report("fuelRestore not ready ", string.Empty, LanteTra.Develop.ReportLevel.warning);
			}

			/// <summary>
			/// A finished ad logs two metric events and adds 2 fuel. A skipped ad, or any result
			/// not listed, grants nothing.
			/// </summary>
			static void AdsShowResult(UnityEngine.Advertisements.ShowResult result)
			{
				switch(result)
				{
				case UnityEngine.Advertisements.ShowResult.Finished:
					Metrics.LogEvent("res.fuel.restore",
					                 new MetricEventParam("advertisement",
					                                      new MetricEventParam("fuel", PlayerState.fuel)));

					Metrics.LogEvent("payment",
					                 new MetricEventParam("advertisement",
					                                      new MetricEventParam("fuel.restore", PlayerState.fuel)));

					PlayerState.AddFuel(2);
					break;

				case UnityEngine.Advertisements.ShowResult.Skipped:
					break;
				}
			}

			protected override void CreateAdditionContent()
			{
				base.CreateAdditionContent();

				iconSilver = new TexturedRect().SetSprite(Atlas.Get("shared")["adv.video"])
					.Style("middle:0px;left:0.37sh;z-index:5;").AppendTo(this) as TexturedRect;
			}


			protected override void HiglightOn ()
			{
				base.HiglightOn ();

				iconSilver.StopAnimation()
					.Animate(0.07f, new Animations.Color(UnityEngine.Color.black));
			}

			protected override void HiglightOff ()
			{
				base.HiglightOff ();

				iconSilver.StopAnimation()
					.Animate(0.07f, new Animations.Color(UnityEngine.Color.white));
			}

			public bool buttonDesabled
			{
				get
				{
					// Also true while left Shift is held.
					return _desabled || UnityEngine.Input.GetKey(UnityEngine.KeyCode.LeftShift);
				}
			}

			/// <summary>
			/// Polls ad readiness every frame and calls Disable only when readiness changes.
			/// </summary>
			public override void Update ()
			{
				base.Update ();
				if(UnityEngine.Advertisements.Advertisement.IsReady(zoneID))
				{
					if(_desabled)
					{
						_desabled = false;
						Disable(false);
					}
				}
				else
				{
					if(!_desabled)
					{
						_desabled = true;
						Disable(true);
					}
				}
			}
		}
	}
}
