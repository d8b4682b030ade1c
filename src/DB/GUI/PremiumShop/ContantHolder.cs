/*
 * Shows one row of the chest content preview: an icon and caption chosen by index, plus a count
 * label. SetCount switches the row between a number and a greyed placeholder. The dark flag makes
 * the colour changes happen only when that state actually flips. The constructor reads the
 * "chests" atlas by name, so that atlas must already be locked.
 */
using System;
using DB.Chest;
using LanteTra;
using UnityEngine;
using LanteTra.UI;

namespace DB.GUI.PremiumShop
{
public class ContantHolder : LanteTra.UI.Rect
{
	protected Label label, descLabel;
	private TexturedRect icon;
	/// <summary>
	/// True while the row shows the zero placeholder.
	/// </summary>
	private bool dark;

	public ContantHolder(int index, Element parent)
	{
		// Appends itself to parent here, so callers only need to position it.
		this.Style("width:0.3289sh;height:0.0855sh;").AppendTo(parent);

		this.icon = new TexturedRect().AppendTo(this).Style("middle:0px;") as TexturedRect;

		Atlas chestAtlas = Atlas.Get("chests");
		this.descLabel = new Label(new Unit(0.027f,SUnit.screenHeight), TextAlign.left, TextVAlign.top)
			.SDF_SetThreshold(0.15f, 0.5f)
			.Style("width:0.2sh;left:0.1sh;top:0.05sh;")
			.AppendTo(this) as Label;
		// Indices 0-5 map to silver, gold, resource and three booster kinds; any other value
		// leaves the icon and caption empty.
		switch(index)
		{
		case 0:
			this.icon.SetSprite(chestAtlas["icon.silver"]);
			this.descLabel.SetText(Localization.GetString("storage.chests.content.silver"));
			break;

		case 1:
			this.icon.SetSprite(chestAtlas["icon.gold"]);
			this.descLabel.SetText(Localization.GetString("storage.chests.content.gold"));
			break;

		case 2:
			this.icon.SetSprite(chestAtlas["icon.resource"]);
			this.descLabel.SetText(Localization.GetString("storage.chests.content.resource"));
			break;

		case 3:
			this.icon.SetSprite(chestAtlas["icon.booster.normal"]);
			this.descLabel.SetText(Localization.GetString("storage.chests.content.normal"));
			break;

		case 4:
			this.icon.SetSprite(chestAtlas["icon.booster.special"]);
			this.descLabel.SetText(Localization.GetString("storage.chests.content.special"));
			break;

		case 5:
			this.icon.SetSprite(chestAtlas["icon.booster.legenadry"]);
			this.descLabel.SetText(Localization.GetString("storage.chests.content.legendary"));
			break;
		}
		

		// Placeholder text until SetCount is first called.
		this.label = new Label(new Unit(0.06f, SUnit.screenHeight), TextAlign.left, TextVAlign.top)
			.SetColorFilling(UnityEngine.Color.white)
			.SetText("5K-15K")
			.Style("left:0.0986sh;width:0.22sh;height:0.0657sh;top:-0.01sh;")
			.AppendTo(this) as Label;

		
	}

	public void SetCount(int min)
	{
		// Zero shows dashes, a fully desaturated icon and grey text. Any other value shows "x"
		// followed by the number formatted with Helpers.numberFormat.
		if(min == 0)
		{
			this.label.SetText("- - -");
			// Only restyles on the change into the dark state; the flag is set afterwards in both
			// cases.
			if(!this.dark)
			{
				this.icon.Render_Correction(RMode_Correction.saturation).saturation = 0f;
				this.label.color = new UnityEngine.Color(0.5f, 0.5f, 0.5f);
				this.descLabel.color = new UnityEngine.Color(0.5f, 0.5f, 0.5f);
			}
			this.dark = true;
		}
		else
		{
			this.label.SetText(String.Format(Helpers.numberFormat,"x{0:N}",min));
			if(this.dark)
			{
				// Turns off the saturation correction set in the zero branch.
				this.icon.Render_Correction(RMode_Correction.disabled);
				this.label.color = UnityEngine.Color.white;
				this.descLabel.color = UnityEngine.Color.white;
			}
			this.dark = false;
		}
	}
}
}
