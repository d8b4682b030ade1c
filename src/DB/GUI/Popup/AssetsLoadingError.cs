/*
 * Shows a blocking popup after an asset download fails, logs the failure to metrics, and offers a
 * retry button that stays disabled during a countdown of about ten seconds. The constructor builds
 * the layout and pushes an escape handler. Update runs the countdown each frame. Remove releases
 * what the constructor acquired.
 */
using System;
using LanteTra;
using LanteTra.UI;
using DB.Progress;
using UnityEngine.Advertisements;

namespace DB.GUI.Popup
{
    public class AssetsLoadingError: NotificatorBase
    {
        private  Atlas     atlas;
        private  Label     windowText;
        private  NotificationButtonGreen   showButton;

        /// <summary>
        /// Set at construction and cleared when the countdown ends, so Update stops rewriting the
        /// button label.
        /// </summary>
        bool waiting;
        float time;

        public AssetsLoadingError(string url, string reason, Action repeatAction): base(Localization.GetString("popup.asset_download.title"), null, false) {
            zIndex = 550;
            windowBack.width  = 0.765f.sh();
            windowBack.height = 0.463f.sh();

            atlas = Atlas.LockTemporary("texture/gui/atlas/popup/", "popup");

            bool wasFound = false;
            if (string.IsNullOrEmpty(reason)) {
                reason = "?? Unknown ??";
            }

            // A reason containing "404:" or "Not Found" is logged as a CRITICAL event with only
            // the url. Any other reason, including the placeholder used for empty input, is logged
            // as an issue with both url and reason.
            if (reason.Contains("404:") || reason.Contains("Not Found")) {
                wasFound = true;
            }

            windowText = new Label(0.043f.sh(), TextAlign.center, TextVAlign.middle).SetText(Localization.GetString("popup.asset_download.error")).Style("top:0.1sh;width:90%;height:0.1842sh;center:0px;").AppendTo(_container) as Label;

            // The button runs the caller's retry action and then closes this popup.
            showButton = (new NotificationButtonGreen(Localization.GetString("popup.asset_download.repeat"), delegate {
                repeatAction();
                Close();
            })).Disable().Style("top:0.34sh;center:0.0px;width:0.450sh;").AppendTo(_container) as NotificationButtonGreen;

            if (wasFound) {
                Metrics.LogEvent("CRITICAL", new MetricEventParam("download.not_found", url));
            } else {
                Metrics.LogEvent("issue", new MetricEventParam("download.problem", new MetricEventParam(url, reason)));
            }

            // This handler only returns false, so the escape key does not dismiss this popup.
            LanteTra.Environment.current.PushEscapeAction(delegate {
                return false;
            });

            waiting = true;
        }

        public override void Update() {
            base.Update();

            if(waiting) {
                time += UnityEngine.Time.deltaTime;

                // The label shows whole seconds left. At time 0.3 it reads "09", and at 8.7 it
                // reads "01". Once more than 9 seconds have passed, the button is enabled and
                // shows the retry text.
                if (time > 9) {
                    waiting = false;
                    showButton.Disable(false);
                    showButton.SetLabelText(Localization.GetString("popup.asset_download.repeat"));
                } else {
                    showButton.SetLabelText(Localization.GetFormatetString("popup.asset_download.wait", ((int)(10-time)).ToString("00")) );
                }
            }
        }

        /// <summary>
        /// Pops the escape handler pushed in the constructor and releases the temporary atlas lock
        /// before the base teardown.
        /// </summary>
        public override void Remove() {
            LanteTra.Environment.current.PopEscapeAction();

            Atlas.UnlockTemporary("popup");
            base.Remove();
        }
    }
}
