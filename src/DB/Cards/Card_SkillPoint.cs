/*
 * Card that grants one additional skill point, tagged with the source it was built from. Its count
 * is fixed at 1, and its face loads the skill point icon from the icon bundle and always shows x1.
 */
using LanteTra.Tools;
using LanteTra.Common;
using DB.Progress;
using DB.Progress.Rewards;
using LanteTra.UI;
using UnityEngine;

namespace DB.Cards
{
	public class SkillPoint : BonusCard
	{
		public readonly AdditionSkillpointsSource source;
		public SkillPoint(AdditionSkillpointsSource source) : base(CardType.skillPoint, 1)
		{
			this.source = source;
		}

		public override Element CreateSmallGUI()
		{
			var root = base.CreateSmallGUI();
			var icon = new TexturedRect()
				.Style("center:0px;middle:-0.015sh;").AppendTo(root).Hide() as TexturedRect;

			LanteTra.BundleManager.GetBundle("icon_small", (LanteTra.BundleDescription bundle) =>
			{
				var resTexture = bundle.GetObject<Texture>("skill_point");
				icon.SetTexture(resTexture);
				icon.width = new Unit((float) resTexture.width / 760, SUnit.screenHeight);
				icon.height = new Unit((float) resTexture.height / 760, SUnit.screenHeight);
				var countText = new Label(new Unit(0.035f, SUnit.screenHeight))
					.SetText("x" + 1, false)
					.SDF_Effect_Stroke(new Color(64 / 255f, 81 / 255f, 96 / 255f),
						0.5f, 0.25f)
					.Style("width:100%;bottom:0px;height:0.055sh;color:#7eeae1;").AppendTo(root);
			});

			return root;
		}
		

		public override void GetBonus(CardSource source)
		{
			base.GetBonus(source);
			// this.source is the skill point source field; the parameter of the same name is the
			// card source and goes only to the base call.
			Perk.AddAdditionSkillPoint(1, this.source);
		}

	}
}
