/*
 * Shows a popup after sign-in to the games service is rejected. Its only button closes the
 * application through LanteTra.Application.Close. The escape key closes just the popup. Remove
 * pops the escape handler and releases the popup atlas lock.
 */
using System;
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using DB.Progress;

namespace DB.GUI.Popup
{
    public class GPS_Auth_Invalid: NotificatorBase
    {
        private  Atlas     atlas;
        private  Label     windowText;
        private  NotificationButtonGreen   showButton;

        public GPS_Auth_Invalid(): base(Localization.GetString("popup.GPS_AuthInvalid.title"), null, false) {
            // Uses 600, the same value as the other sign-in popups and MessageBox, which is above
            // the 550 of the asset error popup.
            zIndex = 600;
            windowBack.width  = 0.765f.sh();
            windowBack.height = 0.463f.sh();

            atlas = Atlas.LockTemporary("texture/gui/atlas/popup/", "popup");

            windowText = new Label(0.043f.sh(), TextAlign.center, TextVAlign.middle).SetText(Localization.GetString("popup.GPS_AuthInvalid.text")).Style("top:0.1sh;width:90%;height:0.1842sh;center:0px;").AppendTo(_container) as Label;

            showButton = (new NotificationButtonGreen(Localization.GetString("popup.GPS_AuthInvalid.restart"), ButtonTap)).Style("top:0.34sh;center:0.0px;width:0.450sh;").AppendTo(_container) as NotificationButtonGreen;

            // Escape closes only the popup. Leaving the application requires the button.
            LanteTra.Environment.current.PushEscapeAction(delegate {
                Close();
                return false;
            });
        }

        void ButtonTap() {
            LanteTra.Application.Close();
        }

        public override void Remove() {
            LanteTra.Environment.current.PopEscapeAction();

            Atlas.UnlockTemporary("popup");
            base.Remove();
        }
    }
}
