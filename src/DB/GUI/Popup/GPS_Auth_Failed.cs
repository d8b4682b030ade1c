/*
 * Shows a popup after sign-in to the games service fails. It offers a retry button, which unlocks
 * after a countdown of about ten seconds, and a button that opens the store page of the games app.
 * Closing the popup by escape or by the base close path runs the caller's cancel callback.
 * Retrying runs the repeat action instead.
 */
using System;
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using DB.Progress;

namespace DB.GUI.Popup
{
    public class GPS_Auth_Failed: NotificatorBase
    {
        private  Atlas     atlas;
        private  Label     windowText;
        private  NotificationButtonGreen   repeatButton;
        private  NotificationButton   updateButton;

        private  Action            repeatAction;
        /// <summary>
        /// Holds the cancel callback passed to the constructor. RestartTap clears it so that a
        /// retry does not also count as a cancel.
        /// </summary>
        private  Action            onClose;
        /// <summary>
        /// True until the countdown ends; while true, Update keeps rewriting the retry button
        /// label.
        /// </summary>
        bool waiting;
        float time;

        public GPS_Auth_Failed(Action repeatAction, Action onClancel): base(Localization.GetString("popup.GPS_AuthFail.title"), null, false) {
            
            onClose = onClancel;


            zIndex = 600;
            waiting = true;

            windowBack.width  = 0.85f.sh();
            windowBack.height = 0.463f.sh();

            this.repeatAction = repeatAction;

            atlas = Atlas.LockTemporary("texture/gui/atlas/popup/", "popup");

            windowText = new Label(0.043f.sh(), TextAlign.center, TextVAlign.middle).SetText(Localization.GetString("popup.GPS_AuthFail.text")).SetColorFilling().Style("top:0.1sh;width:90%;height:0.1842sh;center:0px;").AppendTo(_container) as Label;

            // Starts disabled; Update enables it after the countdown.
            repeatButton = (new NotificationButtonGreen(Localization.GetString("popup.GPS_AuthFail.repeat"), RestartTap)).Disable().Style("bottom:0.015sh;right:0.015sh;width:0.400sh;").AppendTo(_container) as NotificationButtonGreen;
            updateButton = (new NotificationButton(Localization.GetString("popup.GPS_AuthFail.update"), UpdateTap)).Style("bottom:0.015sh;left:0.015sh;width:0.400sh;").AppendTo(_container) as NotificationButton;

            LanteTra.Environment.current.PushEscapeAction(delegate {
                Close();
                return false;
            });
        }

        void RestartTap() {
            repeatAction();
            // Cleared before Close because Close runs onClose when it is set, so retrying does not
            // also fire the cancel path.
            onClose = null;
            Close();
        }

        void UpdateTap() {
            UnityEngine.Application.OpenURL("market://details?id=com.google.android.play.games");
        }

        public override void Update() {
            base.Update();

            if(waiting) {
                time += UnityEngine.Time.deltaTime;

                // The same countdown as the asset error popup. The label shows 10 minus the
                // elapsed seconds as two digits, and the button is enabled once more than 9
                // seconds have passed.
                if (time > 9) {
                    waiting = false;
                    repeatButton.Disable(false);
                    repeatButton.SetLabelText(Localization.GetString("popup.GPS_AuthFail.repeat"));
                } else {
                    repeatButton.SetLabelText(Localization.GetFormatetString("popup.GPS_AuthFail.wait",((int)(10-time)).ToString("00")) );
                }
            }
        }

        /// <summary>
        /// The base close runs first, and then the cancel callback runs if it was not cleared.
        /// </summary>
        public override void Close() {
            base.Close();
            if(onClose != null) onClose();
        }

        public override void Remove() {
            LanteTra.Environment.current.PopEscapeAction();

            Atlas.UnlockTemporary("popup");
            base.Remove();
        }
    }
}
