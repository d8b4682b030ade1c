/*
 * Draws one tab button of the premium shop: a bordered card with a picture and a localized caption
 * chosen by partition. Selection is shown by the border colour, a full-brightness picture, and the
 * card sliding from 0.008sh to the left edge. The constructor applies the starting state directly,
 * while Select and Deselect animate it over 0.2 seconds. Tapping an unselected tab asks the owning
 * Shop to switch partition; the card's own state changes only through Select or Deselect.
 */
using DB.Chest;
using LanteTra;
using LanteTra.UI.Animations;
using UnityEngine;
using LanteTra.UI;

namespace DB.GUI.PremiumShop
{
public class PartitionSelector : Border
{
	public readonly ShopPartition partition;

	private TexturedRect picture;
	private Element titleHolder;
	private bool selected;
	private Shop ownerShop;

	public PartitionSelector(ShopPartition partition, Shop owner, bool selected) : base(new ScreenHeight(0.0039f))
	{
		LanteTra.UI.Atlas shopAtlas = LanteTra.UI.Atlas.Get("shop");
		this.ownerShop = owner;

		this.Style(
			"width:0.3671sh;height:0.2184sh;"+
			"z-index:20;"+
			"color:#283236;"+
			"left:0.008sh;"
		);

		// Картинка
		this.picture = new TexturedRect().Style(
				"width:100%;height:100%;" +
				"pixel-correction:0.0026#sh;" +
				"z-index:-10;"
			).AppendTo(this) as TexturedRect;

		// Подложка для заголовка
		titleHolder = new TexturedRect().Style(
			"color:#000000c0;" +
			"width:100%;" +
			"height:0.0565sh;" +
			"z-index:-7;" +
			"bottom:0.0026sh;"
		).AppendTo(this);
		// Заголовок
		Label descLabel = new Label(
			new ScreenHeight(0.04f),
			TextAlign.center,
			TextVAlign.top
		).Style(
			"width:100%;"+
			"height:100%;"
		).AppendTo(this.titleHolder) as Label;

		// Выставляем контент
		switch(partition)
		{
		// Each partition gets its own picture from the shop atlas and a caption key; any other
		// value leaves both empty.
		case ShopPartition.chests:
			this.picture.SetSprite(shopAtlas["partition.chest"], SpriteSetMode.textureOnly);
			descLabel.SetText(Localization.GetString("shop.partition.chest"));
			break;
		case ShopPartition.gold:
			this.picture.SetSprite(shopAtlas["partition.gold"], SpriteSetMode.textureOnly);
			descLabel.SetText(Localization.GetString("shop.partition.gold"));
			break;
		case ShopPartition.resources:
			this.picture.SetSprite(shopAtlas["partition.resources"], SpriteSetMode.textureOnly);
			descLabel.SetText(Localization.GetString("shop.partition.resources"));
			break;
		case ShopPartition.silver:
			this.picture.SetSprite(shopAtlas["partition.silver"], SpriteSetMode.textureOnly);
			descLabel.SetText(Localization.GetString("shop.partition.silver"));
			break;
		}
		// Sets the starting state without animation. When selected, left goes to 0 and the picture
		// keeps its default colour; otherwise the picture is dimmed to half grey and left keeps
		// the 0.008sh from the style.
		this.selected = selected;
		if(this.selected)
		{
			this.color = selectedColor;
			this.left = new ScreenHeight(0);
		}
		else
		{
			this.picture.color = new UnityEngine.Color(0.5f, 0.5f, 0.5f);
			this.color = deselectedColor;
		}

		this.partition = partition;

		this.onTap += OnTap;
	}


	private void OnTap(Element pSender, LanteTra.UI.Event pEvent)
	{
		// Tapping the active tab does nothing; otherwise the owner decides what changes.
		if(!this.selected)
		{
			this.ownerShop.SetPartition(this.partition);
			Helpers.PlayClickSound(DB.SoundActionID.tap_common);
		}
	}

	public void Select()
	{
		if(this.selected) return;
		this.selected = true;
		// Cancels any running animation on the picture and the card before starting the new ones,
		// which slide the card to left 0 and brighten it.
		this.picture.StopAnimation(false).Animate(0.2f, new LanteTra.UI.Animations.Color(new UnityEngine.Color(1f, 1f, 1f)));
		this.StopAnimation(false).Animate(0.2f,
			new LanteTra.UI.Animations.Color(selectedColor),
			new Left(0f));
	}

	/// <summary>
	/// Static initialisers run before any instance is constructed, so the constructor already sees
	/// these colours.
	/// </summary>
	private static UnityEngine.Color selectedColor = new UnityEngine.Color(0.6f, 0.69f, 0.73f);

	public void Deselect()
	{
		if(!this.selected) return;
		this.selected = false;
		// Mirrors Select: dims the picture back to half grey and slides the card back to 0.008sh.
		this.picture.StopAnimation(false).Animate(0.2f, new LanteTra.UI.Animations.Color(new UnityEngine.Color(0.5f, 0.5f, 0.5f)));
		this.StopAnimation(false).Animate(0.2f,
			new LanteTra.UI.Animations.Color(deselectedColor),
			new Left(0.008f));
	}
	private static UnityEngine.Color deselectedColor = new UnityEngine.Color(0.16f, 0.2f, 0.21f);

}
}
