/*
 * Shows a popup that offers fuel for watching rewarded ads. Each finished ad adds 2 fuel, and the
 * popup can be used again until the tank reaches its maximum. After each ad result, the text and
 * the button label show either a prompt for more or a "next" state. In that "next" state, the
 * button only closes the popup. The constructor also stores the current in-game time as the last
 * rate request, locks the popup atlas and pushes an escape handler that closes the popup. Remove
 * undoes the atlas lock and the escape handler.
 */
using System;
using UnityEngine.Advertisements;
using LanteTra;
using LanteTra.UI;
using DB.Progress;

namespace DB.GUI.Popup
{
    public class FuelAdvertisementRestore: NotificatorBase
    {
        private  Atlas     atlas;
        private  Label     windowText;
        private  NotificationButtonGreen   showButton;

        static string zoneID = "fuelRestore";
        /// <summary>
        /// Set once fuel reaches the maximum. From then on, ButtonTap closes the popup instead of
        /// showing an ad.
        /// </summary>
        bool tankFull = false;

        public FuelAdvertisementRestore(): base(Localization.GetString("popup.fuelAdvWindow.title"), null, true) {
            DB.Progress.MetaData.GameMetaData.rateGame.lastRateRequest = Statistics.ingameTime;

            windowBack.width = 0.95f.sh();
            windowBack.height = 0.463f.sh();

            atlas = Atlas.LockTemporary("texture/gui/atlas/popup/", "popup");

            var girl = (new TexturedRect()).SetSprite(atlas["rate.girl"], SpriteSetMode.textureAndSize).Style("bottom:0.003sh;left:-0.012sh;z-index:50;").SetOuter(this).AppendTo(_container);

            windowText = new Label(0.043f.sh(), TextAlign.left, TextVAlign.middle).SetText(Localization.GetString("popup.fuelAdvWindow.text")).Style("left:0.25sh;top:0.1sh;width:0.67sh;height:0.1842sh;").AppendTo(_container) as Label;

            showButton = (new NotificationButtonGreen(Localization.GetString("popup.fuelAdvWindow.button.view"), ButtonTap)).Style("top:0.34sh;left:0.37sh;width:0.450sh;").AppendTo(_container) as NotificationButtonGreen;

            LanteTra.Environment.current.PushEscapeAction(delegate {
                Close();
                return false;
            });
        }

        /// <summary>
        /// If no ad is ready and the tank is not full, the tap does nothing.
        /// </summary>
        void ButtonTap() {
            if (tankFull) {
                Close();
            } else {
                if (Advertisement.IsReady(zoneID)) {
                    var options = new ShowOptions {
                        resultCallback = AdsShowResult
                    };

                    Advertisement.Show(zoneID, options);
                }
            }
        }

        void AdsShowResult(ShowResult result) {
            switch(result) {
                case ShowResult.Finished:
                    // The fuel value is logged before AddFuel, so the metric records the amount
                    // before the restore.
                    Metrics.LogEvent("res.fuel.restore", new MetricEventParam("advertisement", new MetricEventParam("fuel", PlayerState.fuel)));
                    Metrics.LogEvent("payment", new MetricEventParam("advertisement", new MetricEventParam("fuel.restore", "popup")));

                    PlayerState.AddFuel(2);
                    break;
            }

            // This check runs for every ad result, not only Finished. For example, with fuel 3 and
            // a maximum of 5, one finished ad brings fuel to 5 and switches the popup to the
            // "next" state.
            if (PlayerState.fuel < PlayerState.maxFuel) {
                showButton.SetLabelText(Localization.GetString("popup.fuelAdvWindow.button.more"));
                windowText.SetText(Localization.GetString("popup.fuelAdvWindow.text.2"));
            } else {
                showButton.SetLabelText(Localization.GetString("popup.fuelAdvWindow.button.next"));
                windowText.SetText(Localization.GetString("popup.fuelAdvWindow.text.3"));
                tankFull = true;
            }

        }

        public override void Remove() {
            LanteTra.Environment.current.PopEscapeAction();

            Atlas.UnlockTemporary("popup");
            base.Remove();
        }
    }
}
