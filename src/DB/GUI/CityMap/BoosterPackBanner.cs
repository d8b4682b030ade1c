/*
 * Tappable banner for a booster pack offer, drawn from the map atlas, with its text sprite chosen
 * by the current localization prefix.
 */
using LanteTra.UI;
using DB.PremiumShop.Actions.Pack;
using DB.Environments;
using LanteTra;

namespace DB.GUI.CityMap
{
    public class BoosterPackBanner : TexturedRect
    {
        BoosterPack packAction;

        public BoosterPackBanner(BoosterPack packAction)
        {
            this.packAction = packAction;

            SetSprite (MapViewNew.mapAtlas["_boosterPack.back"]);

            new TexturedRect ().SetSprite (MapViewNew.mapAtlas ["_boosterPack.text." + Localization.prefix])
                .Style ("top:0.01sh;right:0.002sh;").AppendTo (this);

            onTap += BannerTap;
        }

        /// <summary>
        /// While the pack's payment is not complete, a tap opens its purchase window; once it is
        /// complete, a tap removes the banner instead.
        /// </summary>
        void BannerTap (Element pSender, Event pEvent)
        {
            if (packAction.paymentState != DB.PremiumShop.Actions.ActionState.complited) 
            {
                packAction.OpenWindow ();

            }
            else 
            {
                Remove ();
            }
        }
    }
}
