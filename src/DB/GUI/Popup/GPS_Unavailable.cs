/*
 * Shows a popup when the games service is unavailable. Its button opens the store page of the
 * games app and then closes the popup. Every close, whether from the button, the escape key or the
 * base close path, runs the callback passed to the constructor. Remove pops the escape handler and
 * releases the atlas lock.
 */
using System;
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using DB.Progress;

namespace DB.GUI.Popup
{
    public class GPS_Unavailable: NotificatorBase
    {
        private  Atlas     atlas;
        private  Label     windowText;
        private  NotificationButtonGreen   updateButton;

        /// <summary>
        /// Invoked on every Close. The constructor stores it as given.
        /// </summary>
        private  Action onClose;

        public GPS_Unavailable(Action onClose): base(Localization.GetString("popup.GPS_Unavailable.title"), null, false) {
            this.onClose = onClose;

            zIndex = 600;
            windowBack.width  = 0.85f.sh();
            windowBack.height = 0.463f.sh();

            atlas = Atlas.LockTemporary("texture/gui/atlas/popup/", "popup");

            windowText = new Label(0.043f.sh(), TextAlign.center, TextVAlign.middle).SetText(Localization.GetString("popup.GPS_Unavailable.text")).SetColorFilling().Style("top:0.1sh;width:90%;height:0.1842sh;center:0px;").AppendTo(_container) as Label;

            updateButton = (new NotificationButtonGreen(Localization.GetString("popup.GPS_Unavailable.install"), UpdateTap)).Style("bottom:0.015sh;center:0.0sh;width:0.400sh;").AppendTo(_container) as NotificationButtonGreen;

            LanteTra.Environment.current.PushEscapeAction(delegate {
                Close();
                return false;
            });
        }

        void RestartTap() {
            LanteTra.Application.Close();
        }

        void UpdateTap() {
            UnityEngine.Application.OpenURL("market://details?id=com.google.android.play.games");
            // The popup closes right after the store page opens, which also triggers onClose.
            Close();
        }

        /// <summary>
        /// The base close runs first, then the callback.
        /// </summary>
        public override void Close() {
            base.Close();
            onClose();
        }


        public override void Remove() {
            LanteTra.Environment.current.PopEscapeAction();

            Atlas.UnlockTemporary("popup");
            base.Remove();
        }
    }
}
