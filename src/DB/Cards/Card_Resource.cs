/*
 * Card that grants an amount of one resource. Its face loads the resource's icon by id from the
 * icon bundle and adds an "x" count label. Opening it raises the card-opened event, then adds the
 * amount to the resource with a source derived from the card source.
 */
using LanteTra.Common;
using LanteTra.UI;
using UnityEngine;
using DB.Boosters;
using DB.Progress;

namespace DB.Cards
{
    public class ResourceCard : BonusCard
    {
		public readonly ResourceID resourceId;
		public readonly int resourceAmount;

		/// <summary>
		/// The amount defaults to 1, and CreateFromDefinition always passes 1.
		/// </summary>
		public ResourceCard(ResourceID resourceId, int resourceAmount = 1) : base(CardType.resource, resourceAmount)
		{
			this.resourceAmount = resourceAmount;
			this.resourceId = resourceId;
		}

		public override Element CreateSmallGUI()
		{
			var root = base.CreateSmallGUI();
			var icon = new TexturedRect()
				.Style("center:0px;middle:-0.015sh;").AppendTo(root).Hide() as TexturedRect;

			LanteTra.BundleManager.GetBundle("icon_small", (LanteTra.BundleDescription bundle) =>
			{
				// The texture name uses the numeric id, so resource 4 looks up res_4.
				var resTexture = bundle.GetObject<Texture>("res_" + (int)resourceId);
				icon.SetTexture(resTexture);
				icon.width = new Unit((float) resTexture.width/760, SUnit.screenHeight);
				icon.height = new Unit((float)resTexture.height/760, SUnit.screenHeight);
				var countText = new Label(new Unit(0.035f, SUnit.screenHeight))
					.SetText("x" + resourceAmount, false)
					.SDF_Effect_Stroke(new Color(64 / 255f, 81 / 255f, 96 / 255f),
						0.5f, 0.25f)
					.Style("width:100%;bottom:0px;height:0.055sh;color:#7eeae1;").AppendTo(root);
			});
			return root;
		}

		public override void GetBonus(CardSource source)
		{
			base.GetBonus(source);
			var resource = Resource.GetResource(resourceId);
			var resourceSource = ResourceSource.unknown;
			// Chest becomes chest and race becomes raceWin; any other source stays unknown.
			switch (source)
			{
				case CardSource.chest:
					resourceSource = ResourceSource.chest;
					break;
				case CardSource.race:
					resourceSource = ResourceSource.raceWin;
					break;
			}
			resource.AddCount(resourceAmount, resourceSource);
		}
	}
}
