/*
 * Card that grants one chest of a given tier. It is always special tier and shows a chest icon
 * with a localized caption instead of a count. When opened, it puts a chest into a slot and may
 * reroll region rewards.
 */
using LanteTra.UI;
using UnityEngine;
using DB.Chest;
using DB.Progress.Collections;
using LanteTra;

namespace DB.Cards
{
	public class ChestRandomCard : BonusCard
	{
		public readonly int chestTier;
		public DB.Chest.Chest bonusChest;
		public ChestRandomCard(int chestTier) : base(CardType.randomChest, 1)
		{
			this.chestTier = chestTier;
			this._tier = CardsTier.special;
		}

		public override LanteTra.UI.Element CreateSmallGUI()
		{
			var root = base.CreateSmallGUI();
			var icon = new TexturedRect()
				.Style("center:0px;middle:-0.015sh;").AppendTo(root).Hide() as TexturedRect;

			LanteTra.BundleManager.GetBundle("icon_small", (LanteTra.BundleDescription bundle) =>
			{
				var resTexture = bundle.GetObject<Texture>("chest_random");
				icon.SetTexture(resTexture);
				icon.width = new Unit((float) resTexture.width/760, SUnit.screenHeight);
				icon.height = new Unit((float)resTexture.height/760, SUnit.screenHeight);
				var countText = new Label(new Unit(0.035f, SUnit.screenHeight))
					.SetText(LanteTra.Localization.GetString("smallcard.chest"), false)
					.SDF_Effect_Stroke(new Color(64 / 255f, 81 / 255f, 96 / 255f),
						0.5f, 0.25f)
					.Style("width:100%;bottom:0px;height:0.055sh;color:#7eeae1;").AppendTo(root);
			});
			return root;
		}

		public override void GetBonus(CardSource source)
		{
			base.GetBonus(source);
			// The chest returned for the slot is kept in the public bonusChest field, so it can be
			// read after the card is opened.
			bonusChest = DB.Chest.Chest.AddChestToSlot(chestTier);
			// When random loot is not allowed, each opened region from index 0 to regionsOpened -
			// 1 rerolls its random activity reward; indices with no region are skipped.
			if (!Chest.Chest.AllowRandomLoot())
			{
				var regionCount = Activty.Region.regionsOpened;
				for (int i = 0; i < regionCount; i++)
				{
					var region = Activty.Region.Get(i);
					if (region != null) region.RerollRandomActivityReward();
				}
			}
		}
	}
}
