/*
 * One resource tile in the premium shop, showing how much of the resource the player owns, its
 * current gold price and a buy button. Buying checks the player's gold: when short, it opens a
 * NeedMoreGold popup with the shortfall; otherwise it spends the gold, buys through ResourceMarket
 * and starts a 0.3-second animation. During the animation, Update counts the price label from the
 * old price to the new one with a green blink, and moves, scales and fades a copy of the icon
 * along static curves. At the end it sets the final price and refreshes the owned count.
 * UpdatePrice runs the same count without showing the icon copy.
 */
using System;
using UnityEngine;

using LanteTra;
using LanteTra.UI;
using LanteTra.Tools.Unity;
using DB.GUI.Popup;
using DB.PremiumShop.Resource;
using DB.Progress;

namespace DB.GUI.PremiumShop
{
    public class ResourceSlot : TexturedRect
    {
        public readonly ResourceID resource;
        /// <summary>
        /// Position of this resource in ResourceMarket's price tables, set by the constructor's
        /// switch; it stays 0 for any resource the switch does not list.
        /// </summary>
        public readonly int resourceStoreIndex;

        /// <summary>
        /// Hidden 1px holder whose only child is an outer textured copy of the icon; animating the
        /// holder's position and scale moves that copy during the buy effect.
        /// </summary>
        private Element animatedIcon;

        private Label priceLabel;
        private Label storageCount;

        /// <summary>
        /// The curves are static, built once on the first construction and shared by every slot;
        /// all are evaluated at normalized progress from 0 to 1.
        /// </summary>
        static AnimationCurve colorBlinkAlpha;
        static AnimationCurve iconAnimation_Middle;
        static AnimationCurve iconAnimation_Center;
        static AnimationCurve iconAnimation_Scale;
        static AnimationCurve iconAnimation_Fade;

        /// <summary>
        /// Ресурсы имеют priceCooldown - кулдаун обновления цены, после того как её купили на примиум аккаунте. Чтобы цены не скакали.
        /// Но кулдаун никак не влияет на текущую цену. 
        /// Слоты ресурсов из-за этого кулдауна показывают цену на ресурс с учётом покупки до CD, но могут изменять её, когда CD закончится.
        /// Такая механика была задумана, и display цену мы можем точно получить лишь когда CD на прайс ещё выполняется, поэтому вытаскивать старую цену с стейта 
        /// здесь нет возможности.
        /// </summary>


        private bool incrementPrice;
        /// <summary>
        /// priceFrom and priceTo are the start and end of the label's count animation; priceTo also
        /// keeps the last target price, which UpdatePrice compares against.
        /// </summary>
        int priceFrom;
        int priceTo;
        float incrementProgress = 0f;

        /// <summary>
        /// Animation length in seconds: progress is divided by it, so a full count takes 0.3 s.
        /// </summary>
        const float incrementSpeed = 0.3f;
        
        public ResourceSlot(ResourceID resource)
        {
            // Checking one curve is enough because all five are assigned together.
            if(colorBlinkAlpha == null)
            {
                colorBlinkAlpha = Common.CurveDeserealize("0:0:4.046988:4.046988;0.4:0.9:0:0;0.67:0.9:-0.149224:-0.7000363;1:0:-2.778104:-2.778104");
                iconAnimation_Middle = Common.CurveDeserealize("0:-0.01:0:0;1:-0.1197026:0:0");
                iconAnimation_Center = Common.CurveDeserealize("0:0:0.01539025:0.01539025;1:0.04:0.08743505:0.08743505");
                iconAnimation_Scale = Common.CurveDeserealize("0:0.95:0:0;1:0.2:0:0");
                iconAnimation_Fade = Common.CurveDeserealize("0.4:1:0:0;1:0:-4.14908:-4.14908");
            }

             // 0.2855sh x 0.3907sh
            this.resource = resource;
            switch(resource)
            {
                case ResourceID.metall: resourceStoreIndex = 0; break;
                case ResourceID.aluminium: resourceStoreIndex = 1; break;
                case ResourceID.plastic: resourceStoreIndex = 2; break;
                case ResourceID.lubricate: resourceStoreIndex = 3; break;
                case ResourceID.chip: resourceStoreIndex = 4; break;
                case ResourceID.rubber: resourceStoreIndex = 5; break;
            }

            Atlas atlas = Atlas.Get("shop");
            Style("width:0.2855sh;height:0.3907sh;color:#0b0b0c;");

            AtlasSprite barrowFrame = atlas["lot.border"];
            Element barrow = new Border(new Unit(4f)).SetSprite(barrowFrame, new Unit(4f)).
                Style("width:100%;height:100%;pixel-correction:-2;z-index:50;").
                SetOuter(true).IgnoreEvents(true).AppendTo(this);

            TexturedRect back = new TexturedRect().SetSprite(atlas["lot.back"], SpriteSetMode.textureAndSize, 0, 0).
                Style("width:100%;height:100%;pixel-correction:0,0,0.075,0#sh;").
                AppendTo(this) as TexturedRect;

            // Kept hidden until the bundle texture arrives, so no empty icon frame is drawn.
            TexturedRect icon = new TexturedRect().
                Style("center:0px;middle:-0.01sh;width:0.19sh;height:0.19sh;").
                AppendTo(back).Hide() as TexturedRect;

            animatedIcon = new LanteTra.UI.Rect().
                Style("width:1px;height:1px;z-index:10;center:0sh;middle:-0.01sh;").
                AppendTo(back).Hide();

            /// Мы не можем установить текстуру иконки в этот момент потому что 
            /// animatedIcon не в курсе о контенте бундла.
            new TexturedRect().
                Style("center:0sh;middle:-0.01sh;width:0.19sh;height:0.19sh;z-index:80;").
                SetOuter(true).AppendTo(animatedIcon);

            storageCount = new Label(new Unit(0.05f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).
                SDF_Effect_Stroke(Color.black, 0.4f).SDF_SetThreshold(0.1f, 0.5f).
                SetColorFilling().
                Style("width:100%;height:0.09sh;z-index:25;top:0.0sh;").
                AppendTo(this) as Label;


            priceLabel = new Label(new Unit(0.072f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).
                MakeDynamic().
                SDF_Effect_Stroke(Color.black, 0.4f).
                SDF_SetThreshold(0.06f, 0.5f).
                SetColorFilling(new Color(0.961f, 0.925f, 0.463f), new Color(0.7f, 0.6f, 0.27f),  FontColorFilling.verticalGradient).
                SetEmbedProcess(DescIconDrow).
                Style("width:100%;height:0.09sh;z-index:25;left:-0.01sh;top:0.22sh;").
                AppendTo(this) as Label;

            // The initial price becomes priceTo, so a later UpdatePrice starts its count from this
            // value.
            priceTo = ResourceMarket.GetPrice(resourceStoreIndex);
            priceLabel.SetText("<* e=gold.huge;> " + String.Format(Helpers.numberFormat, "{0:N}", priceTo));
            storageCount.SetText(Localization.GetFormatetString("shop.resources.owningCount", Helpers.numberFormat, Resource.GetResource(resource).count));

            BundleManager.GetBundle("icon_big", bundle => {
                // The bundle may finish loading after the slot is removed; this check skips
                // touching its children in that case.
                if (removed)
                    return;
                
                // The static icon and the animated copy get the same texture, looked up by the
                // resource enum's integer value.
                Texture texture = bundle.GetObject<Texture>("res_" + (int)resource);
                icon.SetTexture(texture);
                (animatedIcon.firstChild as TexturedRect).SetTexture(texture);
                icon.Show();
            });

            Element buyBtn = new ResourceBuyButton(Localization.GetString("shop.resources.buyButton"), BuyAction).AppendTo(this);
        }

        private void BuyAction()
        {
            int currentPrice = ResourceMarket.GetPrice(resourceStoreIndex);
            // Short on gold: the popup gets the missing amount, e.g. a price of 500 with 320 gold
            // asks for 180, and nothing is spent.
            if(currentPrice > PlayerState.gold)
            {
                new NeedMoreGold(currentPrice - PlayerState.gold, true);
                return;
            }            
            else
            {
                Metrics.LogEvent("premShop", new MetricEventParam("resources", new MetricEventParam(resource.ToString(), ResourceMarket.GetPriceTier(resourceStoreIndex))));

                PlayerState.AddGold(-currentPrice);

                Helpers.PlayClickSound(SoundActionID.money_spend);

                // Prices are sampled before and after ResourceMarket.Buy, so the label can count
                // from the old price to the new one.
                priceFrom = ResourceMarket.GetPrice(resourceStoreIndex);
                ResourceMarket.Buy(resourceStoreIndex);
                priceTo = ResourceMarket.GetPrice(resourceStoreIndex);
                
                incrementPrice = true;
                incrementProgress = 0f;
                animatedIcon.Show();

                // Switches the label to an overlay tint starting at zero alpha, so Update's blink
                // curve fades the green in and out.
                priceLabel.Render_Tint(RMode_TintColor.overlay).color = new Color(0f, 1f, 0f, 0f);
            }
        }

        public void UpdatePrice()
        {
            // Starts from the previous target price; when the price has not changed, no animation
            // starts.
            priceFrom = priceTo;
            priceTo = ResourceMarket.GetPrice(resourceStoreIndex);
            
            if(priceFrom != priceTo)
            {
                incrementPrice = true;
                incrementProgress = 0f;
            }
        }

        public override void Update()
        {
            base.Update();
            if (incrementPrice)
            {
                incrementProgress += Time.deltaTime;
                // For example, after 0.15 s the normalized progress is 0.5, so a count from 100 to
                // 130 shows 115.
                float normalizedProgress = incrementProgress/incrementSpeed;

                if(normalizedProgress >= 1f)
                {
                    // On finishing, the final price is set, the tint returns to plain white
                    // multiply so the green overlay is gone, the icon copy is hidden, and the
                    // owned count is refreshed, since it only updates here.
                    incrementPrice = false;
                    priceLabel.SetText("<* e=gold.huge;> " + String.Format(Helpers.numberFormat, "{0:N}", priceTo));

                    priceLabel.Render_Tint(RMode_TintColor.multiplay).color = new Color(1f, 1f, 1f, 1f);
                    animatedIcon.Hide();

                    storageCount.SetText(Localization.GetFormatetString("shop.resources.owningCount", Helpers.numberFormat, Resource.GetResource(resource).count));
                }
                else
                {
                    priceLabel.SetText("<* e=gold.huge;> " + String.Format(Helpers.numberFormat, "{0:N}", (int)Mathf.Lerp(priceFrom, priceTo, normalizedProgress)));
                    priceLabel.color = new Color(0f, 1f, 0f, colorBlinkAlpha.Evaluate(normalizedProgress));

                    // Position, scale and the child's alpha all follow the static curves, so every
                    // slot plays the same motion.
                    animatedIcon.middle = new ScreenHeight(iconAnimation_Middle.Evaluate(normalizedProgress));
                    animatedIcon.center = new ScreenHeight(iconAnimation_Center.Evaluate(normalizedProgress));
                    float scale = iconAnimation_Scale.Evaluate(normalizedProgress);
                    animatedIcon.scale = new Vector2(scale, scale);
                    animatedIcon.firstChild.color = new Color(1f, 1f, 1f, iconAnimation_Fade.Evaluate(normalizedProgress));
                }
            }
        }

        public void DescIconDrow(TextEmbed embed)
        {
            // Same embed drawing as the gold tile, so the icon at the start of the price text
            // looks the same in both.
            Helpers.DescIconDrow_Base(embed, 2.43f);
        }
    }
}
