/*
 * Offers to buy one styling variant for the selected car with silver or gold, and unlocks it on
 * success. The constructor builds an "or" label between two price buttons, disables the silver one
 * while the variant's tier is not open, and pushes an escape action that closes the dialog. Either
 * payment path checks the balance, marks the variant available for the car's model in that slot,
 * deducts the price, closes, and hands the variant id to the callback. The static current points
 * at the open dialog from construction until Remove.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DB.Cars;
using LanteTra;
using LanteTra.UI;
using DB.Progress;
using UnityEngine;
using DB.GUI.Popup;
using DB.Progress.Collections;

namespace DB.GUI.Garage.Styling
{
    public class BuyNotification : NotificatorBase
    {
        /// <summary>
        /// Set in the constructor and cleared in Remove, so it is null whenever no buy dialog is
        /// alive.
        /// </summary>
        public static BuyNotification current;

        private StylingVariantDescription variant;
        private Action<int> buyCallback;
        private StylingSlots slot;

        public BuyNotification(StylingVariantDescription variant, StylingSlots slot, Action<int> buyCallback) : 
            base(  LanteTra.Localization.GetString("bodyStyling.notification.title"), 
            LanteTra.Localization.GetString("bodyStyling.notification.buy"), true)
        {
            new Label(new Unit(0.045f, SUnit.screenHeight), TextAlign.center, TextVAlign.middle, null)
                .SetText(LanteTra.Localization.GetString("bodyStyling.notification.buy.or"))
                .Style("width:0.082sh;height:0.04sh;center:0px;top:0.295sh;color:#ccc;")
                .AppendTo(this._container);

            current = this;
            NotificationBuyButton silverButton = new NotificationBuyButton(variant.costSilver, NotificationButtonType.silver, PaySilver).Style("left:0.02sh;bottom:0.0197sh;").AppendTo(_container) as NotificationBuyButton;
            Element goldButton = new NotificationBuyButton(variant.costGold, NotificationButtonType.gold, PayGold).Style("right:0.02sh;bottom:0.0197sh;").AppendTo(_container);

            StylingCost tierOpenState = DB.Cars.Styling.GetTierOpenState(variant.tier);

            int silverCount = DB.Progress.Collections.Storage.GetItems(CollectionItemID.styling).count;
            // Only the silver price depends on the tier being open; the gold button stays enabled
            // either way.
            if (!tierOpenState.openned)
            {
                silverButton.Disable(true);
            }

            this.variant = variant;
            this.slot = slot;
            this.buyCallback = buyCallback;

            this.SetIcon(Atlas.Get("styling")["icon.buy"]);

            LanteTra.Environment.current.PushEscapeAction(() =>
            {
                Close();
                return false;
            });
        }

        private void PayGold()
        {
            // With too little gold the shortfall is shown instead: a 50 gold price against 30
            // owned asks for 20 more, and nothing is bought.
            if (PlayerState.gold < variant.costGold)
            {
                new NeedMoreGold(variant.costGold - PlayerState.gold, true);
                return;
            }

            // The variant is unlocked before the gold is deducted, and the callback runs only
            // after the dialog is closed.
            DB.Cars.Styling.SetAvailable(Car.selected.prefab.model, slot, variant.variantId);

            PlayerState.AddGold(-variant.costGold);
            Close();

            if (this.buyCallback != null) buyCallback(variant.variantId);
        }
        private void PaySilver()
        {
            if (PlayerState.silver < variant.costSilver)
            {
                new NeedMoreSilver(variant.costSilver - PlayerState.silver);
                return;
            }

            DB.Cars.Styling.SetAvailable(Car.selected.prefab.model, slot, variant.variantId);

            PlayerState.AddSilver(-variant.costSilver, CurrencyStream.out_car_styling_open);
            Close();

            if (this.buyCallback != null) buyCallback(variant.variantId);
        }
        public override void Remove()
        {
            // Pops the escape action pushed in the constructor.
            LanteTra.Environment.current.PopEscapeAction();
            base.Remove();
            current = null;
        }
    }
}
