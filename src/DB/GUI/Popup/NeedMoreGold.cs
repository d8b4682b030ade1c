/*
 * Tells the player how much gold is missing. When buying is allowed, it offers to open the gold
 * section of the premium shop; otherwise it only offers a close button. It is a popup at depth
 * 350, with a gold background sprite drawn under the text and buttons at z-index 10. The
 * constructor locks the popup atlas and pushes an escape handler that closes the popup, and Remove
 * undoes both.
 */
using System;
using DB.GUI.PremiumShop;
using DB.Progress;
using LanteTra;
using LanteTra.UI;

namespace DB.GUI.Popup
{
    public class NeedMoreGold: NotificatorBase
    {
        private  Atlas     atlas;
        private  Label     windowText;

        public NeedMoreGold(int needCount, bool allowBuy = true): base(Localization.GetString("popup.need_gold.title"), null, false) {
            zIndex = 350;

            windowBack.width  = 0.70f.sh();
            windowBack.height = 0.4052f.sh();

            atlas = Atlas.LockTemporary("texture/gui/atlas/popup/", "popup");

            new TexturedRect().SetSprite(atlas["gold.back"], SpriteSetMode.textureAndSize).Style("width:100%;height:100%;pixel-correction:0.08,0.003,0.003,0.003#sh;").AppendTo(_container);

            // The amount is formatted with the "N" pattern and Helpers.numberFormat before it is
            // placed into the localized text.
            windowText = new Label(0.055f.sh(), TextAlign.center, TextVAlign.middle).SetColorFilling().SetText(Localization.GetFormatetString("popup.need_gold.text", needCount.ToString("N", Helpers.numberFormat))).Style("top:0.07sh;width:90%;height:0.1842sh;center:0px;z-index:10;").AppendTo(_container) as Label;

            // With allowBuy false, a single close button is centered instead of the buy and close
            // pair.
            if (allowBuy) {
                new NotificationButtonGreen(Localization.GetString("popup.need_gold.buy"), BuyTap).Style("bottom:0.02sh;center:0.16sh;width:0.25sh;z-index:10;").AppendTo(_container);
                new NotificationButton(Localization.GetString("popup.need_gold.close"), Close).Style("bottom:0.02sh;center:-0.16sh;width:0.25sh;z-index:10;").AppendTo(_container);
            } else {
                new NotificationButton(Localization.GetString("popup.need_gold.close"), Close).Style("bottom:0.02sh;center:0.0px;width:0.25sh;z-index:10;").AppendTo(_container);
            }

            LanteTra.Environment.current.PushEscapeAction(delegate {
                Close();
                return false;
            });
        }

        /// <summary>
        /// The popup closes before the shop opens, so the popup's escape handler is removed before
        /// the shop runs.
        /// </summary>
        void BuyTap() {
            Close();
            Shop.OpenShop(PremiumShop.ShopPartition.gold);
        }


        public override void Remove() {
            LanteTra.Environment.current.PopEscapeAction();

            Atlas.UnlockTemporary("popup");
            base.Remove();
        }
    }
}
