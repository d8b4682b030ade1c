/*
 * A single chest slot card that mirrors one ChestSlot. The constructor builds layered sprites,
 * then UpdateSlotState picks the empty or filled look and the bottom-strip text for the slot's
 * state. A filled slot loads its chest picture asynchronously from the "bmp_chests" bundle and
 * reveals it before the next update. Update runs each frame: an opened chest scrolls its flare
 * texture, and an opening chest rewrites its countdown and progress bar only when the remaining
 * seconds change. A tap on an unselected card plays a click and hands the card to the onSelect
 * callback, while Select and Deselect just swap sprites and ignore repeated calls.
 */
using System;
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using DB.Chest;
using DB;

namespace DB.GUI.Garage.Storage.Chests
{
	public class ChestContainer : TexturedRect
	{
		public ChestSlot chestData { get; private set; }

		private TexturedRect iconBack;
		private TexturedRect timerHolder;
		private TexturedRect icon;
		private TexturedRect chestHolder;
		private TexturedRect emptyHolder;
		private TexturedRect flareTexture;

		private Label timerLabel;
		private Label titleLabel;

		private Border border;

		private Action<ChestContainer> onSelect;
		private Atlas atlas;
		private Panel progressBack;
		private bool selected = false;

		private Vector2 flareOffset;

		/// <summary>
		/// Holds the last countdown value drawn. It starts at 0 and Update clamps the delay to at
		/// least 1, so the first opening frame always redraws.
		/// </summary>
		private int lastDelay;

		private ChestSlotState lastState = ChestSlotState.unknown;

		public ChestContainer(ChestSlot slot, Action<ChestContainer> onSelect) : base()
		{
			chestData = slot;

			atlas = Atlas.Get("chests");

			Style("width:0.2855sh;height:0.3907sh;top:0.08sh;");
			CreateCommon();
			CreateBottomPanel();
			CreateChestContainer();

			this.onSelect += onSelect;
			onTap += OnSlotTap;

			// This must run after all three Create methods, because it touches timerLabel,
			// progressBack, chestHolder, emptyHolder and titleLabel.
			UpdateSlotState();
		}

		private void CreateCommon()
		{
			iconBack = new TexturedRect().SetSprite(atlas["slot.back"], SpriteSetMode.textureAndSize).Style("width:100%;height:100%;pixel-correction:0,0,0.083,0#sh;").AppendTo(this) as TexturedRect;
			TexturedRect starIcon = new TexturedRect().SetSprite(atlas["slot.star"], SpriteSetMode.textureAndSize).Style("center:0px;top:0.045sh;z-index:5;width:0.27sh;height:0.27sh;").AppendTo(this) as TexturedRect;

			icon = new TexturedRect().Style("z-index:15;center:0px;top:0.065sh;").AppendTo(this) as TexturedRect;

			AtlasSprite borderSprite = atlas["slot.border"];
			// The border is ignored for input, so taps on its edge still reach this card's onTap
			// handler.
			border = new Border(4f).SetSprite(borderSprite, 4f).Style("width:100%;height:100%;pixel-correction:-2;z-index:50;").SetOuter(true).IgnoreEvents(true).AppendTo(this) as Border;
		}

		private void CreateChestContainer()
		{
			titleLabel = new Label(new Unit(0.06f, SUnit.screenHeight)).SDF_Effect_Stroke(Color.black, 0.4f, 0.8f).SDF_SetThreshold(0.06f, 0.5f).SetColorFilling(Color.white, new Color(0.55f, 0.75f, 0.98f), FontColorFilling.verticalGradient).Style("width:100%;height:0.09sh;z-index:25;left:0.0sh;top:0.007sh;").AppendTo(this) as Label;
			chestHolder = new TexturedRect().Style("width:0.24sh;height:0.24sh;center:0px;top:0.05sh;z-index:10;").Hide().AppendTo(this) as TexturedRect;
			emptyHolder = new TexturedRect().SetSprite(atlas["slot.empty"], SpriteSetMode.textureOnly).Style("width:0.24sh;height:0.24sh;center:0px;top:0.05sh;z-index:10;").Hide().AppendTo(this) as TexturedRect;
			// The flare is a child of chestHolder, so its 124% by 62% size and the per-type
			// offsets set in SwitchToFull are relative to the chest image.
			flareTexture = new TexturedRect().Render_Mask(RMode_Mask.motion).Style("width:124%;height:62%;center:0px;z-index:10;").SetOuter(true).Hide().AppendTo(chestHolder) as TexturedRect;
		}

		private void CreateBottomPanel()
		{
			timerHolder = new TexturedRect().SetSprite(atlas["slot.price.holder"], SpriteSetMode.textureAndSize).Style("width:100%;bottom:0px;z-index:20;").AppendTo(this) as TexturedRect;
			timerLabel = new Label(new Unit(0.056f, SUnit.screenHeight)).SDF_Effect_Stroke(Color.black, 0.4f, 0.8f).SDF_SetThreshold(0.06f, 0.5f).SetEmbedProcess(EmbedProcedding).Style("width:100%;height:0.09sh;left:-0.01sh;top:0.007sh;").AppendTo(timerHolder) as Label;
			// UpdateSlotState replaces this text at the end of the constructor.
			timerLabel.SetText(string.Format(Helpers.numberFormat, "<* e:clock;></> 12:35:05", 200));

			progressBack = new Panel(4f).SetSprite(atlas["progress.back"], 4f).Style("height:0.0197sh;width:0.2710sh;top:0.007sh;center:0px;").Hide().AppendTo(timerHolder) as Panel;
			// Update resizes this holder as a percentage through progressBack.firstChild, so it
			// has to stay progressBack's first child.
			Element progressHolder = new LanteTra.UI.Rect().Style("height:100%;").AppendTo(progressBack);
			new Panel(4f).SetSprite(atlas["progress.frwd"], 4f).Style("height:0.0197sh;width:0.2710sh;").AppendTo(progressHolder);
		}

		private void OnSlotTap(Element pSender, LanteTra.UI.Event pEvent)
		{
			// A tap on the card that is already selected does nothing: no sound and no callback.
			if (selected == false)
			{
				Helpers.PlayClickSound(SoundActionID.tap_common);
				onSelect(this);
			}
		}

		public void Select()
		{
			if (selected == true) return;

			selected = true;
			iconBack.SetSprite(atlas["slot.back.selected"], SpriteSetMode.textureOnly);
			border.SetSprite(atlas["slot.border.selected"], 4);
			timerHolder.SetSprite(atlas["slot.price.holder.selected"], SpriteSetMode.textureOnly);
		}

		public void Deselect()
		{
			if (selected == false) return;

			selected = false;
			iconBack.SetSprite(atlas["slot.back"], SpriteSetMode.textureOnly);
			border.SetSprite(atlas["slot.border"], 4);
			timerHolder.SetSprite(atlas["slot.price.holder"], SpriteSetMode.textureOnly);
		}

		public void UpdateSlotState()
		{
			UpdateSlotState(chestData.state);
		}

		/// <summary>
		/// The label offsets are reset and the progress bar hidden on every call, so layout left
		/// over from a previous state never carries into the new one.
		/// </summary>
		private void UpdateSlotState(ChestSlotState state)
		{
			if (state == ChestSlotState.empty) SwitchToEmpty();
			else SwitchToFull();

			timerLabel.Empty();
			timerLabel.left = new Unit(-0.01f, SUnit.screenHeight);
			timerLabel.top = new Unit(0.007f, SUnit.screenHeight);
			progressBack.Hide();

			switch (state)
			{
				case ChestSlotState.opened:
					timerLabel.SetText(Localization.GetString("storage.chests.title.opend"));
					timerLabel.left = new Unit(0f, SUnit.screenHeight);
					break;
				case ChestSlotState.openning:
					timerLabel.SetText(string.Empty);
					progressBack.Show();
					timerLabel.top = new Unit(0.02f, SUnit.screenHeight);
					break;
				case ChestSlotState.full:
					// Integer division turns the opening time in seconds into whole hours for the
					// key: 10800 gives "…time.3" and 5400 gives "…time.1".
					timerLabel.SetText(Localization.GetString("storage.chests.title.time." + (chestData.chest.GetOpeningTime()/3600)));
					break;
				case ChestSlotState.empty:
					timerLabel.SetText(string.Empty);
					break;
			}
		}

		private void SwitchToEmpty()
		{
			chestHolder.Hide();
			emptyHolder.Show();
			flareTexture.Hide();

			titleLabel.SetText(Localization.GetString("storage.chests.empty"));
		}

		private void SwitchToFull()
		{
			Chest.Chest chest = chestData.chest;

			titleLabel.SetText(Localization.GetString("storage.chests.name." + (int)chest.type));

			emptyHolder.Hide();

			BundleManager.GetBundle("bmp_chests", bundle =>
			{
				// This reads chestData.state when the bundle callback fires, not the state that
				// UpdateSlotState was given.
				if (chestData.state == ChestSlotState.opened)
				{
					chestHolder.SetTexture(bundle.GetObject<Texture>(chest.chestModel + "_opened"));
					flareTexture.SetTexture(bundle.GetObject<Texture>("particles_source")).SetMotionTexture(bundle.GetObject<Texture>(chest.chestModel + "_flow"));
					// The images are revealed only after their textures are assigned, deferred
					// until just before the next update.
					LanteTra.Application.ExecuteBeforeUpdate(() =>
					{
						chestHolder.Show();
						flareTexture.Show();
					});

					// Each chest type gets its own flare position and tint; any other type keeps
					// the flare's current values.
					switch (chest.type)
					{
						case ChestType.medium:
							flareTexture.top = new Unit(-0.027959999f, SUnit.screenHeight);
							flareTexture.center = new Unit(0.0046599996f, SUnit.screenHeight);
							flareTexture.color = new Color(1f, 0.9f, 0.72f);
							break;
						case ChestType.small:
							flareTexture.top = new Unit(-0.006524f, SUnit.screenHeight);
							flareTexture.center = new Unit(0.009319999f, SUnit.screenHeight);
							flareTexture.color = new Color(0.72f, 0.9f, 1f);
							break;
						case ChestType.huge:
							flareTexture.top = new Unit(-0.029824002f, SUnit.screenHeight);
							flareTexture.center = new Unit(0.006524f, SUnit.screenHeight);
							flareTexture.color = new Color(1f, 0.72f, 1f);
							break;
					}
				}
				else
				{
					chestHolder.SetTexture(bundle.GetObject<Texture>(chest.chestModel + "_closed"));
					LanteTra.Application.ExecuteBeforeUpdate(()=>
					{
						chestHolder.Show();
					});
				}
			});
		}

		public override void Update()
		{
			base.Update();

			switch (chestData.state)
			{
				case ChestSlotState.opened:
					// The offset grows by 0.1 per second and wraps to 0 once it passes 1, giving a
					// loop of roughly ten seconds.
					flareOffset += new Vector2(0, Time.deltaTime*0.1f);
					if (flareOffset.y > 1) flareOffset.y = 0;
					if (flareTexture != null) flareTexture.SetMotionOffset(flareOffset);
					break;
				case ChestSlotState.openning:
					int delay = chestData.openingDelay;
					if (delay < 1) delay = 1;

					if (lastDelay != delay)
					{
						lastDelay = delay;
						// Worked example: a delay of 3725 gives hours 1, remainder 125, minutes 2
						// and seconds 5, shown as "01:02:05".
						int hours = delay/3600;
						int remainder = delay%3600;
						int minutes = remainder/60;
						int seconds = remainder%60;
						timerLabel.SetText(string.Format("<* e:clock;></> {0:D2}:{1:D2}:{2:D2}", hours, minutes, seconds));
						// The bar fills as time runs out: 2700 seconds left of 10800 gives a width
						// of 100 - 25 = 75%.
						progressBack.firstChild.width = new Unit(100f - ((float)lastDelay / chestData.chest.GetOpeningTime()) * 100f, SUnit.percent);
					}
					break;
			}

			
		}

		/// <summary>
		/// Called while a label rebuilds its text, once for each embed tag; it places a sprite icon
		/// where the tag sits.
		/// </summary>
		public void EmbedProcedding(TextEmbed embed)
		{
			Label label = Label.currentRebuilding;
			// An existing child with the embed's name is reused, so repeated rebuilds do not
			// append duplicate icons.
			TexturedRect textIcon = (label[embed.name] as TexturedRect) ?? new TexturedRect().AppendTo(label).SetName(embed.name) as TexturedRect;
			AtlasSprite sprite = default(AtlasSprite);
			float offset = 1f;

			// Only "clock" picks a sprite and offset; any other name keeps the default sprite and
			// an offset of 1.
			switch (embed.name)
			{
				case "clock":
					sprite = atlas["title.clock"];
					offset = 1.63f;
					break;
			}

			textIcon.SetSprite(sprite, SpriteSetMode.textureAndSize);
			embed.finalProcessing = e =>
			{
				// The position is computed after layout. Top is the embed's y plus (0.033 × offset
				// − sprite height) screen heights in pixels; for the clock, 0.033 × 1.63 =
				// 0.05379.
				textIcon.top = new Unit(e.position.y + ((0.033f * offset) - sprite.height.value) * LanteTra.UI.GUI.active.screenHeight, SUnit.pixel);
				textIcon.left = new Unit(e.position.x, SUnit.pixel);
			};
			// This reserves horizontal room in the text flow equal to the sprite's width.
			embed.width = sprite.width;
		}
	}
}
