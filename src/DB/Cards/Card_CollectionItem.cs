/*
 * Card that adds collection items to storage. Its tier is collection, and its small face switches
 * to the gold face sprite and shows the item's icon and count. Opening it increments the item
 * count, using a source derived from the card source.
 */
using LanteTra.UI;
using UnityEngine;
using DB.Chest;
using DB.Progress.Collections;
using DB.Progress;

namespace DB.Cards
{
	public class CollectionItemCard : BonusCard
    {
		public readonly CollectionItemID item;
		public CollectionItemCard(CollectionItemID item, int count) : base(CardType.collection, count)
        {
            this.item = item;
			this._tier = CardsTier.collection;
        }

		public override LanteTra.UI.Element CreateSmallGUI()
		{
			var root = base.CreateSmallGUI();
			(root as TexturedRect).SetSprite(Atlas.Get("cityMap")["card.small.face.gold"], SpriteSetMode.textureAndSize);
			var icon = new TexturedRect()
				.Style("center:0px;middle:-0.015sh;").AppendTo(root).Hide() as TexturedRect;

			LanteTra.BundleManager.GetBundle("icon_small", (LanteTra.BundleDescription bundle) =>
			{
				var resTexture = bundle.GetObject<Texture>("collection_" + (int)item);
				icon.SetTexture(resTexture);
				icon.width = new Unit((float) resTexture.width/760, SUnit.screenHeight);
				icon.height = new Unit((float)resTexture.height/760, SUnit.screenHeight);
				var countText = new Label(new Unit(0.035f, SUnit.screenHeight))
					.SetText("x" + count, false)
					.SDF_Effect_Stroke(new Color(64 / 255f, 81 / 255f, 96 / 255f),
						0.5f, 0.25f)
					.Style("width:100%;bottom:0px;height:0.055sh;color:#7eeae1;").AppendTo(root);
			});
			return root;
		}

		public override void GetBonus(CardSource source)
		{
			// Chest maps to chest and race to raceWin; every other card source is recorded as
			// unknown.
			var resourceSource = ResourceSource.unknown;
			switch (source)
            {
                case CardSource.chest:
                    resourceSource = ResourceSource.chest;
                    break;
                case CardSource.race:
                    resourceSource = ResourceSource.raceWin;
                    break;
                default:
                    break;
            }
			// Storage is updated before the base call, so the card-opened event fires after the
			// items are already counted.
			Storage.GetItems(item).Increment(count, resourceSource);
			base.GetBonus(source);
		}
	}
}
