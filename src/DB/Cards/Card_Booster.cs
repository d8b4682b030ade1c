/*
 * Card that grants a number of boosters of one id. Its tier is copied from the booster's own
 * definition, and its small face loads the booster's icon from the icon bundle. Opening it adds
 * the boosters after the card-opened event.
 */
using UnityEngine;
using DB.Progress;
using DB.Boosters;
using LanteTra.UI;

namespace DB.Cards
{
	public class BoosterCard : BonusCard
	{
		public readonly BoosterId boosterID;
		public readonly int boosterAmount;

		public BoosterCard(BoosterId boosterId, int resourceAmount) : base(CardType.booster, resourceAmount)
		{
			boosterAmount = resourceAmount;
			boosterID = boosterId;
			this._tier = Booster.GetBooster(boosterId).tier;
		}

		public override Element CreateSmallGUI()
		{
			var root = base.CreateSmallGUI();
			var icon = new TexturedRect()
				.Style("center:0px;middle:-0.015sh;").AppendTo(root).Hide() as TexturedRect;

			LanteTra.BundleManager.GetBundle("icon_small", (LanteTra.BundleDescription bundle) =>
			{
				var resTexture = bundle.GetObject<Texture>("booster_" + (int)boosterID);
				icon.SetTexture(resTexture);
				// The size is the texture's pixels divided by 760, in screen heights, so a
				// 152-pixel-wide texture is 0.2 screen heights wide; the count label is added only
				// when this callback runs.
				icon.width = new Unit((float) resTexture.width/760, SUnit.screenHeight);
				icon.height = new Unit((float)resTexture.height/760, SUnit.screenHeight);
				var countText = new Label(new Unit(0.035f, SUnit.screenHeight))
					.SetText("x" + boosterAmount, false)
					.SDF_Effect_Stroke(new Color(64 / 255f, 81 / 255f, 96 / 255f),
						0.5f, 0.25f)
					.Style("width:100%;bottom:0px;height:0.055sh;color:#7eeae1;").AppendTo(root);
			});
			return root;
		}

		public override void GetBonus(CardSource source)
		{
			base.GetBonus(source);

			Boosters.Booster.AddBooster(boosterID, boosterAmount);
		}
	}
}
