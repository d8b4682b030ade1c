/*
 * Builds the chest tab of the premium shop: three selectable chest cards, a five-row preview of
 * the selected chest's minimum contents, a tier badge and an open button. Each card wraps a
 * ChestDescription, which creates a chest for its type from a fresh seed and the global chest tier
 * and caches its price. Tapping an unselected card calls back into ChestPartition.SelectChest,
 * which moves the highlight and refreshes the ContantHolder rows. Open charges gold, opens the
 * chest and then rerolls it. The "chests" atlas is locked in the constructor and unlocked in
 * Remove, and ContantHolder reads it by name, so the holders have to be built after the lock.
 */
using System;
using DB.Chest;
using UnityEngine;
using LanteTra.UI;
using LanteTra;

namespace DB.GUI.PremiumShop
{
	public class ChestPartition : Partition
	{
		/// <summary>
		/// Static, so each new partition overwrites it; the holders fetch the same atlas through
		/// Atlas.Get("chests") instead.
		/// </summary>
		public static Atlas chestAtlas;

		/// <summary>
		/// Five rows filled by SelectChest; the slot order differs from the ContantHolder icon
		/// index passed in.
		/// </summary>
		private ContantHolder[] contentHolder;

		/// <summary>
		/// The card whose chest SelectChest shows and Open buys; null only before the first
		/// selection.
		/// </summary>
		private ChestElement selected;
		public ChestPartition(Shop owner) : base(owner, ShopPartition.chests)
		{
			ChestPartition.chestAtlas = Atlas.LockTemporary("texture/gui/atlas/chests/","chests");

			Atlas atlas = Atlas.Get("shared");

			float x_off = 0.305f;

			// Cards sit at centres -0.305, 0 and +0.305 screen heights for small, medium and huge.
			ChestElement elem = new ChestElement(new ChestDescription(ChestType.shop_small),
				this.SelectChest).AppendTo(this) as ChestElement;
			elem.center = new Unit(-x_off, SUnit.screenHeight);
			var chest01 = elem;
			// Highlights the first card at once. The later SelectChest(chest01) then finds it
			// already selected, so Select returns early and only the content rows get filled.
			elem.Select();

			elem = new ChestElement(new ChestDescription(ChestType.shop_medium),
				this.SelectChest).AppendTo(this) as ChestElement;
			elem.center = new Unit(0, SUnit.screenHeight);

			elem = new ChestElement(new ChestDescription(ChestType.shop_huge),
				this.SelectChest).AppendTo(this) as ChestElement;
			elem.center = new Unit(x_off, SUnit.screenHeight);


			
			// Контент
			float top = 0.05f;
			x_off = 0.3f;
			float y_off = 0.5657f;
			float y_step = 0.0921f;
			// Slot to icon index: [0]=0 silver, [1]=2 resource, [2]=3 normal booster, [3]=4
			// special booster, [4]=5 legendary booster.
			contentHolder = new ContantHolder[5];
			ContantHolder cholder = null;

			cholder = new ContantHolder(0, this);
			// Slots 0 and 1 form the lower row at top 0.5657+0.0921=0.6578sh, and slots 2-4 form
			// the upper row at 0.5657sh. Centres are top + x_off*k, giving -0.25, 0.05 and 0.35
			// sh.
			cholder.top = new ScreenHeight(y_off + y_step);
			cholder.center = new ScreenHeight(top + x_off * -1);
			this.contentHolder[0] = cholder;

			cholder = new ContantHolder(2, this);
			cholder.top = new ScreenHeight(y_off + y_step);
			cholder.center = new ScreenHeight(top + x_off * 0 );
			this.contentHolder[1] = cholder;

			cholder = new ContantHolder(3, this);
			cholder.top = new ScreenHeight(y_off);
			cholder.center = new ScreenHeight(top + x_off * -1);
			this.contentHolder[2] = cholder;

			cholder = new ContantHolder(4, this);
			cholder.top = new ScreenHeight(y_off);
			cholder.center = new ScreenHeight(top + x_off *  0);
			this.contentHolder[3] = cholder;

			cholder = new ContantHolder(5, this);
			cholder.top = new ScreenHeight(y_off);
			cholder.center = new ScreenHeight(top + x_off *  1);
			this.contentHolder[4] = cholder;



			(new Label(
					new ScreenHeight(0.046f),
					TextAlign.right,
					TextVAlign.top
				))
					.SetText(Localization.GetString("shop.chests.regionTier"))
					.Style("width:0.55sh;top:0.01sh;")
				.AppendTo(this);

			(new Label(
					new ScreenHeight(0.046f),
					TextAlign.center,
					TextVAlign.top
				))
					.SetText(Localization.GetString("shop.chests.content"))
					.Style("width:100%;top:0.49sh;color:#999;")
				.AppendTo(this);

			TexturedRect tex = new TexturedRect().Style("top:0.008sh;left:0.57sh;").AppendTo(this) as TexturedRect;
			// Tiers 1, 2 and 3 pick a class badge from the shared atlas; any other tier leaves the
			// rect with no sprite.
			switch(DB.Chest.Chest.globalChestTier)
			{
				case 1:
					tex.SetSprite(atlas["car.class.big.a"]);
					break;

				case 2:
					tex.SetSprite(atlas["car.class.big.b"]);
					break;

				case 3:
					tex.SetSprite(atlas["car.class.big.c"]);
					break;
			}

			(new OpenButton(this.Open))
				.Style("center:0px;top:0.76sh;")
				.AppendTo(this);
			

			// Fills the content rows for the small chest, which starts highlighted.
			this.SelectChest(chest01);
		}

		/// <summary>
		/// Clears the previous card before highlighting the new one, so at most one card shows the
		/// selected sprites. It then copies the chest's minimum contents into the rows.
		/// </summary>
		private void SelectChest(ChestElement elem)
		{
			if(this.selected != null) this.selected.Deselect();
			this.selected = elem;
			this.selected.Select();

			Content content = selected.chestData.chest.content;
			// A zero minimum makes the row grey out and show dashes.
			this.contentHolder[0].SetCount(content.silverMin);
			// Each term is divided separately with integer division, so each one truncates: 35 and
			// 27 give 3 + 2 = 5, where (35+27)/10 would give 6.
			this.contentHolder[1].SetCount(content.resource_add_min/10+content.resource_base_min/10);
			this.contentHolder[2].SetCount(content.booster_normal_min/10);
			this.contentHolder[3].SetCount(content.booster_special_min/10);
			this.contentHolder[4].SetCount(content.booster_legenadry_min/10);
		}

		public void Open()
		{
			// Nothing to buy until a card has been selected.
			if(this.selected == null) return;
			ChestDescription cd = this.selected.chestData;
			// With too little gold this opens NeedMoreGold with the shortfall and spends nothing;
			// for example, a price of 120 with 50 gold passes 70.
			if(DB.Progress.PlayerState.gold < cd.price)
			{
				new DB.GUI.Popup.NeedMoreGold(cd.price-DB.Progress.PlayerState.gold, true);
				return;
			}

			// Logs a nested premShop > chest > open event keyed by the current tier, with the
			// chest model as its value, before the purchase takes place.
			Metrics.LogEvent("premShop", new MetricEventParam[]{
				new MetricEventParam("chest", new MetricEventParam[]{
					new MetricEventParam("open", new MetricEventParam[]{
						new MetricEventParam("tier."+DB.Chest.Chest.globalChestTier.ToString(), (object)cd.chest.chestModel)})})});
			Helpers.PlayClickSound(DB.SoundActionID.money_spend);
			// The chest is opened first, then gold is deducted, then RenewChest swaps in a chest
			// with a new seed. The price was read once in the ChestDescription constructor and is
			// not recomputed.
			cd.chest.Open(OpenChestSource.premShop);
			DB.Progress.PlayerState.AddGold(-cd.price);
			cd.RenewChest();
		}

		public override void Remove ()
		{
			// Base removal runs first, then the chests atlas lock taken in the constructor is
			// released.
			base.Remove();

			LanteTra.UI.Atlas.UnlockTemporary("chests");
		}

		public class OpenButton : ButtonShared
		{
			public OpenButton(System.Action tapAction) : base(Localization.GetString("shop.chests.button"),tapAction,TextureSprite.roundBig_Orange)
			{
				// Enlarges the inherited label and the button itself beyond the shared button's
				// defaults.
				label.SetFontSize(new Unit(0.058f,SUnit.screenHeight)).Style("top:0.0185sh;");
				this.Style("width:0.50sh;height:0.11sh;");
			}
		}
	}



	/// <summary>
	/// Pairs a chest type with a generated chest; the chest is built from the current global tier
	/// at construction and again on each RenewChest.
	/// </summary>
	public class ChestDescription
	{
		public readonly DB.Chest.ChestType type;
		private DB.Chest.Chest _chest;
		public readonly int price;

		public ChestDescription(DB.Chest.ChestType type)
		{
			this.type = type;
			// The price is taken from this first chest only and stays fixed for the description's
			// life.
			this._chest = DB.Chest.Chest.Create(type, DB.Chest.Chest.GetChestSeed(), DB.Chest.Chest.globalChestTier);
			this.price = this._chest.GetPrice();
		}

		public DB.Chest.Chest chest
		{
			get {return this._chest;}
		}

		public void RenewChest()
		{
			this._chest = DB.Chest.Chest.Create(this.type, DB.Chest.Chest.GetChestSeed(), DB.Chest.Chest.globalChestTier);
		}
	}



/// <summary>
/// One chest card: background, star, title, price tag and border, plus an opened-chest picture and
/// an animated flare loaded from a bundle. A tap only reports itself through onSelect; the
/// highlight changes only when the owner calls Select or Deselect.
/// </summary>
public class ChestElement : TexturedRect
{
	private ChestDescription _chestData;

	public ChestDescription chestData{get {return this._chestData;}}

	private TexturedRect iconBack, priceHolder, icon, chestHolder, flareTexture;
	private Label priceLabel, titleLabel;
	private Border border;

	private Action<ChestElement> onSelect;
	private bool selected;
	private Vector2 flareOffset;

	public ChestElement(ChestDescription chestData, Action<ChestElement> onSelect)
	{
		this.onSelect = onSelect;
		this._chestData = chestData;

		Atlas shopAtlas = Atlas.Get("shop");

		this.Style("width:0.2855sh;height:0.3907sh;top:0.08sh;");

		this.iconBack = new TexturedRect()
			.SetSprite(shopAtlas["lot.back"])
			.Style("width:100%;height:100%;pixel-correction:0,0,0.083,0#sh;")
			.AppendTo(this) as TexturedRect;

		TexturedRect star = new TexturedRect()
			.SetSprite(shopAtlas["lot.star"])
			.Style("center:0px;top:0.045sh;z-index:5;width:0.27sh;height:0.27sh;")
			.AppendTo(this) as TexturedRect;


		this.icon = new TexturedRect().Style(
			"z-index:15;center:0px;top:0.065sh;"
			).AppendTo(this) as TexturedRect;

		this.titleLabel = new Label(new Unit(0.06f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
			.SDF_Effect_Stroke(UnityEngine.Color.black,0.4f,0.8f)
			.SDF_SetThreshold(0.06f, 0.5f)
			.SetColorFilling(UnityEngine.Color.white, new UnityEngine.Color(0.55f, 0.75f, 0.98f), FontColorFilling.verticalGradient)
			.Style("width:100%;height:0.09sh;z-index:25;left:0.0sh;top:0.007sh;").AppendTo(this) as Label;

		// Ценник
		this.priceHolder = new TexturedRect()
			.SetSprite(shopAtlas["lot.price.holder"])
			.Style("width:100%;bottom:0px;z-index:20;").AppendTo(this) as TexturedRect;

		this.priceLabel = new Label(new Unit(0.072f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
			.SDF_Effect_Stroke(UnityEngine.Color.black,0.4f,0.8f)
			.SDF_SetThreshold(0.06f, 0.5f)
			.SetColorFilling(new UnityEngine.Color(0.961f,0.925f,0.463f), new UnityEngine.Color(0.7f,0.6f,0.27f), FontColorFilling.verticalGradient)
			.SetEmbedProcess(this.PriceDrawIcon)
			.Style("width:100%;height:0.09sh;left:-0.01sh;top:-0.001sh;").AppendTo(this.priceHolder) as Label;
		// The leading embed tag is drawn by PriceDrawIcon, registered through SetEmbedProcess
		// above; the price itself is formatted with Helpers.numberFormat.
		this.priceLabel.SetText(String.Format(Helpers.numberFormat, "<* e=gold.huge;> {0:N}", chestData.price));

		AtlasSprite bord = shopAtlas["lot.border"];
		this.border = new Border(new Unit(4)).SetSprite(bord, new Unit(4))
			.Style("width:100%;height:100%;pixel-correction:-2;z-index:50;").SetOuter(true).IgnoreEvents(true).AppendTo(this) as Border;

		// Hidden until the bundle callback gives it a texture.
		chestHolder = new TexturedRect().Style("width:0.24sh;height:0.24sh;center:0px;top:0.05sh;z-index:10;").Hide().AppendTo(this) as TexturedRect;


		// The key is built from the chest type's numeric value.
		this.titleLabel.SetText(Localization.GetString("shop.chests.name."+(int)chestData.chest.type));

		// The picture and flare are created inside the bundle callback. Until it runs, chestHolder
		// stays hidden and flareTexture is null, which Update checks.
		BundleManager.GetBundle("bmp_chests",(bundle)=>
		{
			DB.Chest.Chest _chest = chestData.chest;
			// Texture names are the chest model followed by "_opened" or "_flow".
			Texture chTexture = bundle.GetObject<Texture>(_chest.chestModel+"_opened");
			this.chestHolder.SetTexture(chTexture).Show();
			Texture flowTexture = bundle.GetObject<Texture>(_chest.chestModel+"_flow");

			this.flareTexture = new TexturedRect().SetTexture(bundle.GetObject<Texture>("particles_source"))
				.Render_Mask(RMode_Mask.motion).SetMotionTexture(flowTexture)
				.Style("width:124%;height:62%;center:0px;z-index:10;").SetOuter(true)
				.AppendTo(this.chestHolder) as TexturedRect;
			// Sets the flare offset and tint for each shop chest type; any other type keeps the
			// style's position and the default colour.
			switch(_chest.type)
			{
			case ChestType.shop_medium:
				this.flareTexture.top = new ScreenHeight(-0.02796f);
				this.flareTexture.center = new ScreenHeight(0.00466f);
				this.flareTexture.color = new UnityEngine.Color(1f,0.9f,0.72f);
				break;

			case ChestType.shop_small:
				this.flareTexture.top = new ScreenHeight(-0.006524f);
				this.flareTexture.center = new ScreenHeight(0.00932f);
				this.flareTexture.color = new UnityEngine.Color(0.72f,0.9f,1f);
				break;

			case ChestType.shop_huge:
				this.flareTexture.top = new ScreenHeight(-0.029824f);
				this.flareTexture.center = new ScreenHeight(0.006524f);
				this.flareTexture.color = new UnityEngine.Color(1f,0.72f,1f);
				break;
			}
		});

		this.onTap += this.OnSlotTap;
	}



	private void OnSlotTap(Element pSender, LanteTra.UI.Event pEvent)
	{
		// Ignores taps on the card that is already selected.
		if(!this.selected)
		{
			Helpers.PlayClickSound(DB.SoundActionID.tap_common);
			this.onSelect(this);
		}
	}

	public void Select()
	{
		// Returns early when already selected, so repeated calls don't reapply the sprites.
		if(this.selected) return;
		this.selected = true;
		Atlas atlas = Atlas.Get("shop");
		this.iconBack.SetSprite(atlas["lot.back.selected"], SpriteSetMode.textureOnly);
		this.border.SetSprite(atlas["lot.border.selected"], new Unit(4));
		this.priceHolder.SetSprite(atlas["lot.price.holder.selected"], SpriteSetMode.textureOnly);
	}

	public void Deselect()
	{
		if(!this.selected) return;
		this.selected = false;
		Atlas atlas = Atlas.Get("shop");
		this.iconBack.SetSprite(atlas["lot.back"], SpriteSetMode.textureOnly);
		this.border.SetSprite(atlas["lot.border"], new Unit(4));
		this.priceHolder.SetSprite(atlas["lot.price.holder"], SpriteSetMode.textureOnly);
	}

	// на нажатие
	private void TapAction(Element pSender, LanteTra.UI.Event pEvent)
	{
		
	}

	// Картинка на лейбле
	public void PriceDrawIcon(TextEmbed embed)
	{
		Helpers.DescIconDrow_Base(embed, 2.43f);		
	}

	public override void Update ()
	{
		base.Update();

		// Двигаем блик
		this.flareOffset += new Vector2(0, Time.deltaTime*0.1f);
		// Scrolls the flare mask along y by 0.1 per second and wraps past 1.0, about one cycle
		// every ten seconds.
		if(flareOffset.y > 1.0f) this.flareOffset.y = 0;

		// The flare exists only after the bundle callback has run.
		if(this.flareTexture != null)
		{
			this.flareTexture.SetMotionOffset(this.flareOffset);
		}
	}
}
}
