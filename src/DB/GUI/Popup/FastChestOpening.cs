/*
 * Shows a popup that offers to speed up opening a chest slot, either by paying its gold price or
 * by watching a rewarded ad that cuts its waiting time. Each frame, Update refreshes the countdown
 * title, the price and the bonus texts from the chest slot. It also enables or disables the ad
 * button whenever ad availability changes. The constructor locks the popup atlas and pushes an
 * escape handler, and Remove undoes both. GoldOpen and Button_Blue_ADW are the two styled buttons
 * this popup uses.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using DB.GUI;
using DB.Progress;
using DB.Chest;
using LanteTra;
using LanteTra.UI;
using LanteTra.Social;

namespace DB.GUI.Popup
{
    public class FastChestOpening: NotificatorBase
    {
        private  Atlas                  atlas;
        private  Label                  windowText;
        private  Label                  advUnavailable;
        private  Button_Blue_ADW        advButton;
        private  GoldOpen               goldbutton;
        private  ChestSlot              chestSlot;
        /// <summary>
        /// The last delay shown in the title. It starts at 0, and UpdateTitleTimer clamps the delay
        /// to at least 1, so the first Update always fills in the texts.
        /// </summary>
        private  int                    lastDelay;
        /// <summary>
        /// Tracks whether the ad button is enabled. It starts false to match the disabled button
        /// and the visible "unavailable" label.
        /// </summary>
        private  bool                   buttonEnabled;

        /// <summary>
        /// The ad placement used for both the readiness checks and Show.
        /// </summary>
        static string zoneID = "chestOpen";

        public FastChestOpening (ChestSlot chestSlot): base(Localization.GetString("training.firstRndChest.windowTitle"), null, true) {
            this.chestSlot = chestSlot;
            windowBack.width = 1.15f.sh();
            windowBack.height = 0.49f.sh();

            // The title text can contain embeds, and EmbedProcedding turns them into icons.
            SetTitleEmbed(this.EmbedProcedding);

            atlas = Atlas.LockTemporary("texture/gui/atlas/popup/", "popup");

            var girl = (new TexturedRect()).SetSprite(atlas["rate.girl"], SpriteSetMode.textureAndSize).Style("bottom:0.003sh;left:-0.012sh;z-index:50;").SetOuter(this).AppendTo(_container);

            windowText = new Label(0.043f.sh(), TextAlign.left, TextVAlign.middle).SetText(Localization.GetString("training.firstRndChest.windowText.1")).Style("left:0.25sh;top:0.07sh;width:0.86sh;height:0.1842sh;").AppendTo(_container) as Label;

            advButton  = (new Button_Blue_ADW(Localization.GetFormatetString("training.firstRndChest.bottonAdv", this.chestSlot.advertisementBonus), AdvTap)).Style("top:0.38sh;left:0.685sh;width:0.450sh;").AppendTo(_container) as Button_Blue_ADW;
            goldbutton = (new GoldOpen(chestSlot.openingPrice, GoldTap)).Style("top:0.38sh;left:0.24sh;width:0.450sh;").AppendTo(_container) as GoldOpen;
            // Starts disabled. Update enables it once an ad in zoneID is ready.
            advButton.Disable();

            advUnavailable = new Label(0.035f.sh(), TextAlign.right, TextVAlign.top).SetText(Localization.GetString("popup.fuelAdvWindow.advUnavailable")).Style("left:0.25sh;top:0.34sh;width:0.86sh;height:0.1842sh;color:#999;").AppendTo(_container) as Label;

            // Returns false without closing, so the escape key cannot dismiss this popup.
            LanteTra.Environment.current.PushEscapeAction(delegate {
                return false;
            });

        }

        /// <summary>
        /// Places an icon for a text embed in the title. It reuses a child of the label being
        /// rebuilt that has the embed's name, or creates and names one, so rebuilding the label
        /// does not add duplicate icons. Only "clock" gets an atlas sprite and an offset of 1.9.
        /// Any other name keeps an empty sprite and an offset of 1.
        /// </summary>
        public void EmbedProcedding(TextEmbed embed) {
            var textIcon = Label.currentRebuilding[embed.name] as TexturedRect ?? new TexturedRect().AppendTo(Label.currentRebuilding).SetName(embed.name) as TexturedRect;

            AtlasSprite sprite = new AtlasSprite();
            float offset = 1;

            switch (embed.name) {
                case "clock" :
                    sprite = atlas["title.clock"];
                    offset = 1.9f;
                    break;
            }

            textIcon.SetSprite(sprite);

            // Runs after layout. Top is the embed's y plus (0.033 × offset − sprite height value)
            // × screen height. For example, with offset 1.9, a height value of 0.04 and a screen
            // of 1000 px, that is y + 22.7 px.
            embed.finalProcessing = delegate(TextEmbed e) {
                textIcon.top  = new Unit(e.position.y + (0.033f * offset - sprite.height.value)*LanteTra.UI.GUI.active.screenHeight, SUnit.pixel);
                textIcon.left = new Unit(e.position.x, SUnit.pixel);
            };

            // Reserves the sprite's width in the text flow so the following characters do not
            // overlap the icon.
            embed.width = sprite.width;
        }

        void GoldTap() {
            var price = chestSlot.openingPrice;
            // If gold is short, a NeedMoreGold popup shows the missing amount; with price 30 and
            // gold 12 it shows 18. Otherwise the price is deducted and the chest is opened at
            // once.
            if (price > PlayerState.gold) {
                new NeedMoreGold(price - PlayerState.gold);
            } else {
                PlayerState.AddGold(-price);
                chestSlot.ForcedOpen();
            }
        }

        void AdvTap() {
            // When no ad is ready, the tap does nothing.
            if (Advertisement.IsReady(zoneID)) {
                var options = new ShowOptions {
                    resultCallback = AdsShowResult
                };

                Advertisement.Show(zoneID, options);
            }
        }

        void AdsShowResult(ShowResult result) {
            switch(result) {
                // Only a finished view grants the bonus, logs the payment and changes the text.
                // Skipped or failed results fall through with no effect.
                case ShowResult.Finished: 
                    Metrics.LogEvent("payment", new MetricEventParam("advertisement", new MetricEventParam("chest.open", "popup")));
                    windowText.SetText(Localization.GetString("training.firstRndChest.windowText.2"));
                    chestSlot.AdvTimeBonus();
                    break;
            }
        }

        void UpdateTitleTimer() {
            var totalSec = chestSlot.openingDelay;
            if (totalSec < 1) totalSec = 1;

            // Texts are rebuilt only when the delay changes. For example, 3725 seconds becomes 1
            // hour, 2 minutes and 5 seconds. The gold price and the ad bonus labels are refreshed
            // in the same step.
            if (lastDelay != totalSec) {
                lastDelay = totalSec;

                var hours = totalSec / 3600;
                var sec1  = totalSec % 3600;

                var minutes = sec1 / 60;
                var sec2 = sec1 % 60;

                goldbutton.SetCost(chestSlot.openingPrice);
                SetTitleText(Localization.GetFormatetString("training.firstRndChest.windowTitle", hours, minutes, sec2));
                advButton.SetLabelText(Localization.GetFormatetString("training.firstRndChest.bottonAdv", chestSlot.advertisementBonus));
            }
        }

        public override void Update() {
            base.Update();

            UpdateTitleTimer();

            // The button and the label change only when availability flips, not on every frame.
            if (Advertisement.IsReady(zoneID)) {
                if (!buttonEnabled) {
                    buttonEnabled = true;
                    advButton.Disable(false);
                    advUnavailable.Hide();                    
                }
            } else {
                if (buttonEnabled) {
                    buttonEnabled = false;
                    advButton.Disable(true);
                    advUnavailable.Show();
                }
            }
        }

        public override void Remove() {
            LanteTra.Environment.current.PopEscapeAction();
            Atlas.UnlockTemporary("popup");
            base.Remove();
        }

// ---

        public class GoldOpen: ButtonShared {
            /// <summary>
            /// Created with an empty title. The label then gets an embed processor for the price
            /// icon and the formatted gold cost.
            /// </summary>
            public GoldOpen(int cost, Action tapAction): base(String.Empty, tapAction, ButtonShared.TextureSprite.roundBig_Orange) {
                label.SetEmbedProcess(Helpers.DescIconDrow_45).SetFontSize(Unit.screenHeight(0.045f)).Style("top:0.0185sh;left:-0.0075sh;");
                SetLabelText(Localization.GetFormatetString("training.firstRndChest.buttonGold", cost));
                Style("width:0.40sh;");
            }

            /// <summary>
            /// Rewrites the label with the same key as the constructor, so the cost can follow the
            /// chest slot.
            /// </summary>
            public void SetCost(int cost) {
                SetLabelText(Localization.GetFormatetString("training.firstRndChest.buttonGold", cost));
            }
        }

// ---

        public class Button_Blue_ADW: ButtonShared {
            TexturedRect iconADW;

            public Button_Blue_ADW(string title, Action tapAction): base(title, tapAction, ButtonShared.TextureSprite.roundBig_Green) {
                label.SetFontSize(Unit.screenHeight(0.045f)).Style("top:0.0185sh;left:-0.03sh;");
                SetLabelText(String.Format(Helpers.numberFormat, title));
                Style("width:0.28sh;");
            }

            protected override void CreateAdditionContent() {
                base.CreateAdditionContent();
                // Adds a video icon from the shared atlas on top of the button. The highlight
                // overrides below tint this icon.
                iconADW = new TexturedRect().SetSprite(Atlas.Get("shared")["adv.video"], SpriteSetMode.textureAndSize).Style("middle:0px;left:0.37sh;z-index:5;").AppendTo(this) as TexturedRect;
            }

            protected override void HiglightOn() {
                base.HiglightOn();
                // Stops any running tint before starting the new one, so quick highlight on/off
                // changes do not overlap. The icon fades to black over 0.07 s here and back to
                // white in HiglightOff.
                iconADW.StopAnimation().Animate(0.07f, new LanteTra.UI.Animations.Color(UnityEngine.Color.black));
            }

            protected override void HiglightOff() {
                base.HiglightOff();
                iconADW.StopAnimation().Animate(0.07f, new LanteTra.UI.Animations.Color(UnityEngine.Color.white));
            }
        }

// ---

    }

}
