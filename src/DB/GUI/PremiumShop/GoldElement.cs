/*
 * Builds one tile of the premium gold shop for the consumable named by its unify name. The
 * constructor shows a connecting placeholder price, then asks StoreManager to process products;
 * once that reports success, the callback fills in the localized store price. The icon, the count
 * title and the bonus badge come from the product's own data, and the icon texture loads
 * asynchronously from the shop bundle. A tap starts a purchase whose completion refreshes the
 * price, while Update watches the store receipt to lock or unlock the tile.
 */
using UnityEngine;
using UnityEngine.Purchasing;

using LanteTra;
using LanteTra.Develop;
using LanteTra.UI;

using DB.GUI.Popup;
using DB.IAP;
using DB.IAP.Products;
using System;

namespace DB.GUI.PremiumShop
{
    public class GoldElement : TexturedRect
    {
        /// <summary>
        /// Current store product; SetProdutInfo replaces it after store initialization or a
        /// completed purchase, and TapAction and Update read it.
        /// </summary>
        private Gold product;
        private TexturedRect iconBack;
        private TexturedRect priceHolder;

        // 0.2855sh x 0.3907sh

        private TexturedRect icon;
        private TexturedRect bonus;
        private Label priceLabel;
        private Label titleLabel;

        private string productUnifyName;
        private Element shaderElem;

        /// <summary>
        /// Tracks whether the tile is unlocked, so Update adds or removes the dimming overlay only
        /// when the receipt state actually flips.
        /// </summary>
        private bool buyAvailable = true;

        public GoldElement(string unifyName)
        {
            productUnifyName = unifyName;
            Atlas atlas = Atlas.Get("shop");

            Style("width:0.2855sh;height:0.3907sh;");

            AtlasSprite barrowFrame = atlas["lot.border"];
            // The border sits at z-index 50, above the dimming overlay at 40, so the frame stays
            // undimmed when the tile is locked.
            Element barrow = new Border(new Unit(4f)).SetSprite(barrowFrame, new Unit(4f)).
                Style("width:100%;height:100%;pixel-correction:-2;z-index:50;").
                SetOuter(true).IgnoreEvents(true).AppendTo(this);

            TexturedRect back = new TexturedRect().SetSprite(atlas["lot.back"], SpriteSetMode.textureAndSize, 0, 0).
                Style("width:100%;height:100%;pixel-correction:0,0,0.083,0#sh;").
                AppendTo(this) as TexturedRect;
            iconBack = back;

            TexturedRect star = new TexturedRect().SetSprite(atlas["lot.star"], SpriteSetMode.textureAndSize, 0, 0).
                Style("center:0px;top:0.045sh;z-index:5;width:0.27sh;height:0.27sh;").
                AppendTo(this) as TexturedRect;

            priceHolder = new TexturedRect().SetSprite(atlas["lot.price.holder"], SpriteSetMode.textureAndSize, 0, 0).
                Style("width:100%;bottom:0px;z-index:20;").
                AppendTo(this) as TexturedRect;
            
            icon = new TexturedRect().
                Style("z-index:15;center:0px;top:0.065sh;").
                AppendTo(this) as TexturedRect;
            
            titleLabel = new Label(new Unit(0.072f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).
                SDF_Effect_Stroke(Color.black, 0.4f).SDF_SetThreshold(0.06f, 0.5f).
                SetColorFilling(new Color(0.961f, 0.925f, 0.463f), new Color(0.7f, 0.6f, 0.27f), FontColorFilling.verticalGradient).
                SetEmbedProcess(DescIconDrow).
                Style("width:100%;height:0.09sh;z-index:25;left:-0.01sh;top:-0.008sh;").
                AppendTo(this) as Label;

            priceLabel = new Label(new Unit(0.06f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).
                SetColorFilling(Color.white, new Color(0.55f, 0.75f, 0.98f), FontColorFilling.verticalGradient).
                Style("width:100%;height:0.04sh;top:0.006sh;").
                AppendTo(priceHolder) as Label;

            onTap += TapAction;

            bool getInfo = false;

            product = StoreManager.GetReadyConsumable(unifyName) as Gold;
            // Placeholder until the store reports success; SetProdutInfo then overwrites it with
            // the localized price and currency code.
            priceLabel.SetText(Localization.GetString("shop.gold.connectToShop"));
            getInfo = !StoreManager.ProcessProducts(es => {
                if(es == StoreInitializationState.success)
                {
                    SetProdutInfo( StoreManager.GetReadyConsumable(unifyName) as Gold);
                }                
            });

            SetCommonProductInfo(StoreManager.GetReadyConsumable(unifyName) as Gold);
        }

        private void SetCommonProductInfo(Gold product)
        {           
            BundleManager.GetBundle("shop", bundle => {
                Texture bottle = bundle.GetObjectOrNull<Texture>(product.shopIcon);
                if(bottle == null)
                {
                    DevTools.Report("Shop bundle haven't texture " + product.shopIcon, "Product " + product.storeId, ReportLevel.warning);
                    return;
                }
                // Icon size follows the texture's pixel size at 760 px per screen height, e.g. a
                // 380 x 190 texture becomes 0.5sh x 0.25sh.
                icon.width = new Unit((float)bottle.width / 760f, SUnit.screenHeight);
                icon.height = new Unit((float)bottle.height / 760f, SUnit.screenHeight);
                icon.SetTexture(bottle);
            });

            // The leading embed tag is drawn through DescIconDrow, followed by the count formatted
            // with the N specifier under Helpers.numberFormat.
            titleLabel.SetText("<* e=gold.huge;> " + String.Format(Helpers.numberFormat, "{0:N}", product.count));

            // Any previous badge is removed first, so repeated calls never stack two badges.
            if (bonus != null)
            {
                bonus.Remove();
                bonus = null;
            }

            if (product.addCount != 0)
            {
                Atlas atlas = Atlas.Get("shop");
                // The badge sprite name is built from the bonus amount, so a product with addCount
                // 20 uses the sprite "gold.bonus.20".
                bonus = new TexturedRect().SetSprite(atlas["gold.bonus." + product.addCount], SpriteSetMode.textureAndSize, 0, 0).Style("z-index:25;top:0.06sh;left:0.156sh;").
                    AppendTo(this) as TexturedRect;
            }
        }

        private void SetProdutInfo(Gold product)
        {
            // The store callback can arrive after the tile is removed; returning early keeps a
            // removed element from being updated.
            if (removed)
                return;
            
            this.product = product;
            ProductMetadata metadata = this.product.definition.metadata;

            priceLabel.SetText(metadata.localizedPriceString + " " + metadata.isoCurrencyCode);
        }

        private void TapAction(Element pSender, LanteTra.UI.Event pEvent)
        {
            Debug.Log("Tap on " + product.storeId);
            Metrics.LogEvent("premShop", new MetricEventParam("gold", new MetricEventParam("Tap", product.unifyName)));

            // OnTransactionComplited is passed as the completion callback, so the price label is
            // refreshed after the purchase flow.
            StoreManager.Buy(product, OnTransactionComplited);
        }

        void OnTransactionComplited()
        {
            Debug.Log("Обновляем инфу о продукте");
            // Looks the product up again by the stored unify name instead of reusing the field,
            // picking up whatever instance the store now holds.
            SetProdutInfo(StoreManager.GetReadyConsumable(productUnifyName) as Gold);
        }

        public void DescIconDrow(TextEmbed embed)
        {
            Helpers.DescIconDrow_Base(embed, 2.43f);
        }

        public override void Update()
        {
            base.Update();
            // Nothing to check until a product with a store definition exists.
            if (product == null || product._definition == null)
                return;

            // Two-state switch: a present receipt disables input and adds a translucent overlay at
            // z-index 40; when the receipt disappears, input returns and the overlay is removed.
            if(buyAvailable)
            {
                if(product.definition.hasReceipt)
                {
                    buyAvailable = false;
                    IgnoreEvents(true);
                    if (shaderElem == null)
                    {
                        shaderElem = new TexturedRect().Style("width:100%;height:100%;z-index:40;color:#0009;").AppendTo(this);
                    }                    
                }
            }
            else
            {
                if(!product.definition.hasReceipt)
                {
                    buyAvailable = true;
                    IgnoreEvents(false);
                    if(shaderElem != null)
                    {
                        shaderElem.Remove();
                        shaderElem = null;
                    }                        
                }
            }
        }
    }
}
