/*
 * A burger menu panel that shows how much space Unity's Caching currently occupies and offers a
 * clear button. The button opens a ClearNotification dialog. Its confirm action saves progress,
 * then after the current update asks the application to prepare a restart, and in that callback
 * saves again and closes. Its cancel action just closes the dialog. While open, the dialog
 * registers an escape action, and Remove pops it only if escape has not already consumed it.
 */
namespace DB.GUI.Garage.Burger
{
	using System;
	using DB.PremiumShop;
	using LanteTra;
	using LanteTra.UI;
	using UnityEngine;

	public class CashingContent : ContentHolder
	{
		public CashingContent(BurgerMenu menu) : base(menu)
		{

			// Bytes to mebibytes. For example, 5242880 bytes gives 5.0, shown with one decimal as
			// "5.0 MB".
			float mb = Caching.spaceOccupied/1048576.0f;

			new Label(new Unit(0.045f,SUnit.screenHeight),TextAlign.center,TextVAlign.top,null)
			.SetText(Localization.GetString("garage.burger.cash.used")).SDF_SetThreshold(0.1f,0.5f).Style("width:100%;height:0.05sh;top:0.40sh;color:#ccc;").AppendTo(this);


			new Label(new Unit(0.090f,SUnit.screenHeight),TextAlign.center,TextVAlign.top,null)
			.SDF_SetThreshold(0.04f,0.5f).SetText(mb.ToString("0.0")+" MB").SDF_SetThreshold(0.1f,0.5f).Style("width:100%;height:0.05sh;top:0.45sh;").AppendTo(this);

			new ClearCashButton().Style("center:0px;top:0.56sh;").AppendTo(this);
		}
	}

	public class ClearCashButton : ButtonShared
	{
		public ClearCashButton() : base(String.Empty, TapAction, ButtonShared.TextureSprite.roundBig)
		{
			SetLabelText(Localization.GetString("garage.burger.cash.clear"));
			style = "width:0.3618sh;height:0.1052sh;";
			label.SetFontSize(new LanteTra.UI.Unit(0.05f,SUnit.screenHeight)).style = "top:0.017sh;";

		}

		static void TapAction()
		{
			new ClearNotification();
		}
	}

	public class ClearNotification : NotificatorBase
	{
		/// <summary>
		/// Holds the most recently created dialog and is reset to null in Remove.
		/// </summary>
		public static ClearNotification current;

		public ClearNotification() : base(Localization.GetString("garage.burger.cashing.notification.title"),
			Localization.GetString("garage.burger.cashing.notification.text"),true)
		{
			new Label(new Unit(0.045f,SUnit.screenHeight),TextAlign.center,TextVAlign.middle,null)
			.SetText(Localization.GetString("painting.notification.buy.or")).Style("width:0.082sh;height:0.04sh;center:0px;top:0.295sh;color:#ccc;").AppendTo(_container);

			current = this;
			new NotificationButton(Localization.GetString("garage.burger.cashing.notification.clear"),Clear).Style("left:0.02sh;bottom:0.0197sh;").AppendTo(_container);
			new NotificationButton(Localization.GetString("garage.burger.cashing.notification.cansel"),Cansel).Style("right:0.02sh;bottom:0.0197sh;").AppendTo(_container);

			handlerBinded = true;
			// The escape handler clears handlerBinded before closing, so Remove does not pop the
			// escape stack a second time.
			LanteTra.Environment.current.PushEscapeAction(()=>{
				handlerBinded = false;
				Close();return false;
				});
		}

		void Clear()
		{
			// Progress is saved both before scheduling and inside the restart callback, right
			// before the application closes.
			DB.Progress.GameProgress.ImmediatelySave();
			LanteTra.Application.ExecuteAfterUpdate(()=>{
				LanteTra.Application.PrepareToRestert(()=>{

					DB.Progress.GameProgress.ImmediatelySave();
					LanteTra.Application.Close();
				});
			});
		}

		void Cansel()
		{
			Close();
		}

		bool handlerBinded;
        public override void Remove()
        {
            // True only while the escape action pushed in the constructor has not been consumed by
            // escape.
            if(handlerBinded)
			{
				LanteTra.Environment.current.PopEscapeAction();
			}
            base.Remove();
			current = null;
        }
	}
}
