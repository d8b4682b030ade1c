/*
 * Builds one tappable tile for a dealer car: a background, a 2-pixel border, the model's icon from
 * the autosalon bundle, a class rating badge and an owned marker. Selection is driven from
 * outside: a tap only reports the slot through onSelected, and the owner then calls Select or
 * Deselect to swap the border colour and background sprite.
 */
namespace DB.GUI.Autosalon {
	using LanteTra.UI;
	using UnityEngine;
	using LanteTra;
	using DB.Cars;
	using DB.GUI;

	public class CarSlot : TexturedRect
	{
		readonly Border border;
		/// <summary>
		/// Public so the owner can pass on the tapped car's data, as CarSwitcher does.
		/// </summary>
		public readonly DealerInstanceData instanceData;
		readonly Color borderActive = new Color(0.914f, 0.932f, 0.341f);
		readonly Color borderInactive = new Color(0.557f, 0.832f, 0.953f);
		readonly Atlas atlas;
		bool selected;

		public CarSlot(DealerInstanceData instanceData, System.Action<CarSlot> onSelected)
		{
			this.instanceData = instanceData;
			atlas= Atlas.Get("autosalon");
			
			SetSprite(atlas["slot.back.unselected"]).Style("width:0.3223sh;");

			border = new Border(new Unit(2))  // 2 px
				.Style("width:100%;height:100%;color:#8ed6f3;z-index:10;").IgnoreEvents(true)
				.AppendTo(this) as Border;
			border.color = borderInactive;
			
			
			BundleManager.GetBundle("bmp_autosalon", (bundle) =>
			{
				// A model with no icon texture in the bundle gets no icon, only the background.
				Texture graphic = bundle.GetObjectOrNull<Texture>("slot.icon." + instanceData.model);
				if (graphic == null)
					return;

				Element icon = new TexturedRect().SetTexture(graphic)
					.Style("center:0px;middle:0px;")
					.AppendTo(this);

				// Texture pixels are divided by 760 to give screen heights, so a 380-pixel-wide
				// texture is 0.5sh wide.
				icon.width = new Unit(graphic.width / 760f, SUnit.screenHeight);
				icon.height = new Unit(graphic.height / 760f, SUnit.screenHeight);
			});
			
			TexturedRect ratingBack = new TexturedRect().Style("right:2px;top:2px;z-index:10;")
				.AppendTo(this) as TexturedRect;
				
			new Label(new Unit(0.033f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
				.SetText(instanceData.rating.ToString()).Style("width:0.05sh;height:0.0263sh;right:0.001sh;top:-0.005sh;")
				.AppendTo(ratingBack);
			
			// Only classes A, B and C get a badge sprite; any other class leaves the badge without
			// one, though the rating text is still shown.
			switch (instanceData.carClass)
			{
				case CarClass.A:
					ratingBack.SetSprite(atlas["carType.a"]);
					break;
				case CarClass.B:
					ratingBack.SetSprite(atlas["carType.b"]);
					break;
				case CarClass.C:
					ratingBack.SetSprite(atlas["carType.c"]);
					break;
			}
			
			if(Car.IsOwned(instanceData.model))
			{
				new TexturedRect().SetSprite(atlas["slot.ready"]).Style("left:2px;top:2px;").AppendTo(this);
			}
			
			OnTap((s, e) =>
			{
				if(onSelected != null)
					onSelected(this);
			});
		}

		public void Select()
		{
			// Repeated Select or Deselect calls return early, so the sprite is not set again.
			if(selected)
				return;

			selected = true;
			border.color = borderActive;
			SetSprite(atlas["slot.back.selected"], SpriteSetMode.textureOnly);
		}

		public void Deselect()
		{
			if(!selected)
				return;

			selected = false;
			border.color = borderInactive;
			SetSprite(atlas["slot.back.unselected"], SpriteSetMode.textureOnly);
		}
	}
}
