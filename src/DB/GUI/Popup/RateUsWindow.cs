/*
 * Builds two popups on the shared notification base: a prompt asking the player to rate the game,
 * and a notice that the save is corrupted. The rating prompt stores the time it was shown in game
 * metadata. For its whole life it holds a temporary popup atlas and an escape-key handler, and
 * Remove releases both. Its buttons either record a final answer in the metadata or just close.
 * The corruption notice has one button, which closes the window and then runs the caller's restore
 * action.
 */
using System;
using System.Collections.Generic;
using DB.Chest;
using DB.Progress.MetaData;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Animations;
using UnityEngine;

namespace DB.GUI.Popup
{
	public class RateUsWindow : NotificatorBase
	{
		private LanteTra.UI.Atlas atlas;
		public RateUsWindow() : base(Localization.GetString("popup.rateWindow.title"))
		{
			// This is set on every construction, so even the "later" button, which only closes,
			// leaves this timestamp behind.
			DB.Progress.MetaData.GameMetaData.rateGame.lastRateRequest = DB.Progress.Statistics.ingameTime;

			windowBack.width = new ScreenHeight(0.855f);
			windowBack.height = new ScreenHeight(0.463f); 

			// Paired with UnlockTemporary("popup") in Remove; the sprites below are looked up in
			// this atlas.
			atlas = LanteTra.UI.Atlas.LockTemporary("texture/gui/atlas/popup/", "popup");

			// Элементы
			(new TexturedRect())
				.SetSprite(atlas["rate.girl"])
				.Style("bottom:0.003sh;left:-0.012sh;")
				.SetOuter(this)
				.AppendTo(_container);

			(new TexturedRect())
				.SetSprite(atlas["rate.stars"])
				.Style("top:0.05sh;left:0.3sh;")
				.AppendTo(_container);

			(new NotificationButtonGreen(LanteTra.Localization.GetString("popup.rateWindow.button.rate"),
					this.Rate))
				.Style("top:0.26sh;left:0.34sh;width:0.408sh;")
				.AppendTo(this._container);

			(new NotificationButton(LanteTra.Localization.GetString("popup.rateWindow.button.no"),
					this.No))
				.Style("left:0.340sh;top:0.355sh;width:0.21sh;")
				.AppendTo(this._container);

			(new NotificationButton(LanteTra.Localization.GetString("popup.rateWindow.button.latter"),
					this.Close))
				.Style("left:0.539sh;top:0.355sh;width:0.21sh;")
				.AppendTo(this._container);

			// Pushed here and popped in Remove, so each window must be removed exactly once to
			// keep the escape stack balanced. Escape goes to the same Close as the "later" button,
			// so the rate state stays unchanged.
			LanteTra.Environment.current.PushEscapeAction(delegate() {
				this.Close();
				return false;
			});
		}


		// Нет
		private void No()
		{
			// Records a refusal before closing; the constructor already stored the request time.
			GameMetaData.rateGame.state = RateState.no;
			this.Close();
		}

		// заценить
		private void Rate()
		{
			// The store page address is built from the app's own bundle identifier. The state is
			// then set to rated unconditionally after the call.
			UnityEngine.Application.OpenURL("market://details?id=" + UnityEngine.Application.bundleIdentifier);
			GameMetaData.rateGame.state = RateState.rated;
			this.Close();
		}

		// освободили слот
		public override void Remove()
		{
			// Undoes the two pushes from the constructor before the base removal.
			LanteTra.Environment.current.PopEscapeAction();

			LanteTra.UI.Atlas.UnlockTemporary("popup");

			base.Remove();
		}

	}

	public class SaveCorrupted : NotificatorBase
	{
		private Label windowText;

		public SaveCorrupted(Action onRestore) : base(Localization.GetString("popup.saveCorrupt.title"))
		{
			windowBack.width = new ScreenHeight(0.95f);
			windowBack.height = new ScreenHeight(0.485f);

			
			// Элементы
			this.windowText = (Label) (new Label(new ScreenHeight(0.043f), TextAlign.center, TextVAlign.middle))
				.SetText(Localization.GetString("popup.saveCorrupt.text"))
				.Style("top:0.1sh;width:90%;height:0.1842sh;center:0px;")
					.AppendTo(_container);

			(new NotificationButtonGreen(Localization.GetString("popup.saveCorrupt.goAhead"), () => {
					// Close is called before onRestore, so the restore action runs after this
					// window has begun closing.
					Close();
					onRestore();
				}))
				.Style("bottom:0.02sh;center:0.0px;width:0.450sh;")
					.AppendTo(this._container);
		}
	}
}
