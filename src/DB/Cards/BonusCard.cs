/*
 * Abstract base for reward cards. Each card carries a type, a display tier and a count, builds a
 * small face element for the UI, and grants its reward in GetBonus. Subclasses call the base
 * GetBonus, which raises the card-opened event, either before or after granting.
 * CreateFromDefinition turns a stored type plus one integer parameter into the matching subclass.
 * The static blot and border colours are grouped by tier for drawing cards.
 */
using System;
using LanteTra.Common;
using LanteTra.UI;
using UnityEngine;
using DB.GUI;
using DB.Chest;
using DB.Progress.Collections;
using DB.Progress;
using DB.Boosters;
using DB.GUI.Race.RaceEnded;
using DB.Progress.Rewards;
using DB.Activty;

namespace DB.Cards
{
    public abstract class BonusCard
    {
        public readonly CardType cardType;
        /// <summary>
        /// Set to normal in the constructor; subclasses overwrite this field to choose their own
        /// tier, because the public property has no setter.
        /// </summary>
        protected CardsTier _tier;
        public CardsTier tier
        {
            get { return _tier; }
        }
        public readonly int count;
        
        
        /// <summary>
        /// Each blot table holds four colours: the first two are equal and the last two are equal.
        /// </summary>
        public static Color[] blotColor_normal = new Color[]{
            new Color(0.576f, 0.854f, 0.968f),
            new Color(0.576f, 0.854f, 0.968f),
            new Color(0.019f, 0.239f, 0.415f),
            new Color(0.019f, 0.239f, 0.415f),
        };
        public static Color[] blotColor_special = new Color[]{
            new Color(0.98f, 0.686f, 0.36f),
            new Color(0.98f, 0.686f, 0.36f),
            new Color(0.615f, 0.576f, 0.062f),
            new Color(0.615f, 0.576f, 0.062f),
        };
        public static Color[] blotColor_legendary = new Color[]{
            new Color(0.686f, 0.337f, 0.89f),
            new Color(0.686f, 0.337f, 0.89f),
            new Color(0.364f, 0.082f, 0.509f),
            new Color(0.364f, 0.082f, 0.509f),
        };
        public static Color[] blotColor_collection = new Color[]{
            new Color(0.113f, 0.647f, 0.09f),
            new Color(0.113f, 0.647f, 0.09f),
            new Color(0.447f, 0.239f, 0.101f),
            new Color(0.447f, 0.239f, 0.101f),
        };

        public static Color borderColor_normal = new Color(0.32f, 0.4f, 0.52f);
        public static Color borderColor_special = new Color(0.086f, 0.786f, 0.929f);
        public static Color borderColor_legendary = new Color(0.78f, 0.219f, 0.623f);
        public static Color borderColor_collection = new Color(0.894f, 0.67f, 0.298f);
		
        protected BonusCard(CardType cardType, int count)
        {
            this.cardType = cardType;
            this._tier = CardsTier.normal;
            this.count = count;
        }

        /// <summary>
        /// Returns a textured rect with the small card face sprite, which starts hidden; subclasses
        /// append their icon and label to it.
        /// </summary>
        public virtual Element CreateSmallGUI()
        {
            var root = new TexturedRect().SetSprite(Atlas.Get("cityMap")[
                "card.small.face"], SpriteSetMode.textureAndSize).Hide();
            return root;
        }

        /// <summary>
        /// Only raises the card-opened event; overrides grant the actual reward and also call this
        /// method.
        /// </summary>
        public virtual void GetBonus(CardSource source)
        {
            DB.Events.Manager.Resource_CardOpened(this, source);
        }

        public static BonusCard CreateFromDefinition(CardType type, int param)
        {
            BonusCard card = null;
            switch (type)
            {
                case CardType.resource:
                    card = new ResourceCard((ResourceID)param, 1);
                    break;
                case CardType.gold:
                    card = new GoldCard(param);
                    break;
                case CardType.silver:
                    card = new SilverCard(param);
                    break;
                case CardType.fuel:
                    card = new FuelCard(param);
                    break;
                case CardType.LEGACY:
                    throw new Exception("Create legaci card");
                case CardType.collection:
                    // The low byte holds the item id and the next byte the count: a param of
                    // 0x0305 gives item 5 with count 3.
                    card = new CollectionItemCard((CollectionItemID)((param) & 0xff), (param>>8)&0xff);
                    break;
                case CardType.booster:
                    card = new BoosterCard((BoosterId)param, 1);
                    break;
                case CardType.randomChest:
                    card = new ChestRandomCard(param);
                    break;
                case CardType.expa:
                    card = new ExpaCard(param);
                    break;
                case CardType.skillPoint:
                    card = new SkillPoint((AdditionSkillpointsSource)param);
                    break;
                // Unknown types leave card as null, so the caller gets null back.
                default:
                    {
                        break;
                    }
            }
            return card;
        }
    }
}
