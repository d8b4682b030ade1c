/*
 * Base for the side panel of a selected immovable. The constructor draws a bordered frame, a
 * header label, a picture slot and a content area, then fills the content with the buy view or the
 * level view depending on currentLevel. Subclasses only set the header text and picture, through
 * SetHeader and SetPicture, once this constructor has finished. The panel listens to the
 * immovable's onUppgrade and rebuilds the level view each time, so Remove must run to detach it.
 */
using System.Collections.Generic;
using UnityEngine;

using LanteTra;
using LanteTra.UI;
using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font;

using DB.Immovables;
using DB.GUI;
using DB.GUI.Controllers;

namespace DB.GUI.Immovables
{
	public abstract class RightMenu : Rect
	{
		/// <summary>
		/// Translucent dark inner layer that carries the header, picture and content; it is
		/// protected, so subclasses can reach it.
		/// </summary>
		protected TexturedRect holder;

		Label headerLabel;

		TexturedRect headPicture;

		Immovable immovable;

		FlatButton actionButton;

		/// <summary>
		/// Rebuilt by SetBuy and SetLevel, and each of them empties it first so that repeated
		/// rebuilds don't pile elements on top of each other.
		/// </summary>
		Element contentRect;

		public RightMenu(Immovable immovable)
		{
			Style("width:0.38sh;height:0.915sh;top:0.08sh;right:0px;color:#fff2;");

			this.immovable = immovable;
			// The shared atlas supplies every frame and splitter sprite; only the level badge
			// comes from the immovables atlas.
			Atlas atlas = Atlas.Get("shared");

			// Frame: a header cap, then three vertical strips at 0.0486, 0.0894 and 0.68 sh, with
			// heights 0.0289, 0.578 and 0.23 sh. Each strip gets a top cap just above it
			// (bottom:100%) and a bottom cap just below it (top:100%), both marked outer so they
			// sit outside the strip's box.
			new TexturedRect()
				.SetSprite(atlas["rightBar.border.header"], SpriteSetMode.textureAndSize)
				.Style("top:0px;left:0px;")
				.AppendTo(this);

			// loop is reassigned for each strip, so the two caps that follow attach to the strip
			// just created.
			Element loop = new TexturedRect()
				.SetSprite(atlas["rightBar.border.loop"], SpriteSetMode.textureAndSize)
				.Style("top:0.0486sh;left:0px;height:0.0289sh;")
				.AppendTo(this);

			new TexturedRect()
				.SetSprite(atlas["rightBar.border.top"], SpriteSetMode.textureAndSize)
				.Style("bottom:100%;")
				.SetOuter(true)
				.AppendTo(loop);

			new TexturedRect()
				.SetSprite(atlas["rightBar.border.bottom"], SpriteSetMode.textureAndSize)
				.Style("top:100%;")
				.SetOuter(true)
				.AppendTo(loop);


			loop = new TexturedRect()
				.SetSprite(atlas["rightBar.border.loop"], SpriteSetMode.textureAndSize)
				.Style("top:0.0894sh;left:0px;height:0.578sh;")
				.AppendTo(this);

			new TexturedRect()
				.SetSprite(atlas["rightBar.border.top"], SpriteSetMode.textureAndSize)
				.Style("bottom:100%;")
				.SetOuter(true)
				.AppendTo(loop);

			new TexturedRect()
				.SetSprite(atlas["rightBar.border.bottom"], SpriteSetMode.textureAndSize)
				.Style("top:100%;")
				.SetOuter(true)
				.AppendTo(loop);


			loop = new TexturedRect()
				.SetSprite(atlas["rightBar.border.loop"], SpriteSetMode.textureAndSize)
				.Style("top:0.68sh;left:0px;height:0.23sh;")
				.AppendTo(this);

			new TexturedRect()
				.SetSprite(atlas["rightBar.border.top"], SpriteSetMode.textureAndSize)
				.Style("bottom:100%;")
				.SetOuter(true)
				.AppendTo(loop);

			new TexturedRect()
				.SetSprite(atlas["rightBar.border.bottom"], SpriteSetMode.textureAndSize)
				.Style("top:100%;")
				.SetOuter(true)
				.AppendTo(loop);
			

			// Covers the whole panel at z-index 1 and is the parent of the header, the picture and
			// the content area.
			holder = new TexturedRect()
				.Style("width:100%;height:100%;pixel-correction:0.0084,0,0.001,0.0105#sh;z-index:1;color:#0009;")
				.AppendTo(this) as TexturedRect;


			Font headFont = Font.Get(null);

			// Its text stays empty until a subclass calls SetHeader.
			headerLabel = new Label(headFont, new Unit(0.045f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
				.SetLineHeight(1)
				.SDF_SetThreshold(0.1f, 0.5f)
				.Style("width:100%;height:0.05sh;top:0.005sh;")
				.AppendTo(holder) as Label;

			// Has no sprite until a subclass calls SetPicture.
			headPicture = new TexturedRect()
				.Style("right:0px;top:0.082sh;width:0.3684sh;height:0.2894sh;")
				.AppendTo(holder) as TexturedRect;

			contentRect = new Rect()
				.Style("width:100%;height:0.53sh;top:0.38sh;color:#fff3;")
				.AppendTo(holder);

			// Level 0 means not bought, so the buy view is shown; any higher level gets the level
			// view.
			if (immovable.currentLevel > 0)
				SetLevel();
			else
				SetBuy();

			// The handler always builds the level view, which also replaces the buy view once a
			// purchase raises the event.
			immovable.onUppgrade += OnUpgrade;
		}

		private void OnUpgrade(Immovable immovable)
		{
			SetLevel();
		}

		/// <summary>
		/// Works only after the base constructor, which creates headerLabel and headPicture; the
		/// subclasses call it in their own constructor bodies.
		/// </summary>
		protected void SetHeader(string headerText)
		{
			headerLabel.SetText(headerText);
		}

		protected void SetPicture(AtlasSprite sprite)
		{
			headPicture.SetSprite(sprite, SpriteSetMode.textureAndSize);
		}

		/// <summary>
		/// Buy view: it always shows the level-0 description, then a purchase section whose form
		/// depends on whether the immovable can be bought.
		/// </summary>
		protected void SetBuy()
		{
			contentRect.Empty();

			Atlas atlas = Atlas.Get("shared");
			Font font = Font.Get(null);
			
			// Описание.
			Label label = new Label(font, new Unit(0.033f, SUnit.screenHeight) , TextAlign.left, TextVAlign.middle)
				.SetEmbedProcess(Helpers.DescIconDrow)
				.SetText(immovable.GetLevelDescription(0))
				.SetLineHeight(0.9f)
				.SDF_SetThreshold(0.1f, 0.5f)
				.SetColorFilling(new Color(0.85f, 0.85f, 0.85f))
				.Style("width:0.3486sh;height:0.356sh;top:0.0sh;left:0.01sh;")
				.AppendTo(contentRect) as Label;
			
			// Buyable: the splitter carries a cost heading, with the price line and a buy button
			// under it.
			if(immovable.CheckBuyAbility())
			{
				// Полоса-разделитель
				new TexturedRect()
					.SetSprite(atlas["rightBar.splitter"], SpriteSetMode.textureAndSize)
						.Style("top:0.33sh;center:0px;")
						.SetOuter(true)
					.AppendTo(contentRect)
					.Append(new Label(font, new Unit(0.033f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
						.SetLineHeight(0.9f)
						.SDF_SetThreshold(0.09f, 0.5f)
						.SetText(Localization.GetString("immovable.menu.buyCost"))
						.Style("width:100%;height:100%;top:0.00sh;left:0px;"));
				
				label = new Label(font, new Unit(0.033f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
					.SetEmbedProcess(Helpers.DescIconDrow)
					.SetText("<* e=silver;> 250 000 / <* e=gold;> 3 250")
					.SetLineHeight(0.9f)
					.SDF_SetThreshold(0.1f, 0.5f)
					.SetColorFilling(new Color(0.72f, 0.72f, 0.72f))
					.Style("width:0.3486sh;height:0.05sh;top:0.375sh;center:-0.01sh;")
					.AppendTo(contentRect) as Label;
					
				// The button only calls TryUpgrade; the panel changes only when the immovable
				// raises onUppgrade, which leads to SetLevel.
				actionButton = new FlatButton("Купить", () => immovable.TryUpgrade())
					.Style("bottom:0.03sh;center:0px;width:0.32sh;")
					.AppendTo(contentRect) as FlatButton;
			}
			else
			{
				// Not buyable: the splitter carries an unavailable heading, and a note takes the
				// place of the price line and the button.
				new TexturedRect()
					.SetSprite(atlas["rightBar.splitter"], SpriteSetMode.textureAndSize)
						.Style("top:0.33sh;center:0px;")
						.SetOuter(true)
					.AppendTo(contentRect)
					.Append(new Label(font, new Unit(0.033f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
						.SetLineHeight(0.9f)
						.SDF_SetThreshold(0.09f, 0.5f)
						.SetText(Localization.GetString("immovable.menu.unavailable"))
						.Style("width:100%;height:100%;top:0.00sh;left:0px;"));
				
				new Label(font, new Unit(0.033f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
					.SetText("Будет доступно после победы над Эрлом")
					.SetLineHeight(0.9f)
					.SDF_SetThreshold(0.1f, 0.5f)
					.SetColorFilling(new Color(0.72f, 0.72f, 0.72f))
					.Style("width:0.3486sh;height:0.05sh;top:0.4sh;center:-0.01sh;")
					.AppendTo(contentRect);
			}
		}

		/// <summary>
		/// Level view: the current badge and description, then, while currentLevel is below 6, the
		/// next-level description, the upgrade cost and an upgrade button. So level 3 shows the
		/// descriptions for 3 and 4, and level 6 shows only 6.
		/// </summary>
		protected void SetLevel()
		{
			contentRect.Empty();
			Font font = Font.Get(null);

			new Label(font, new Unit(0.037f, SUnit.screenHeight) , TextAlign.right, TextVAlign.top)
				.SetText(Localization.GetString("immovable.menu.level"))
				.SetLineHeight(1)
				.SDF_SetThreshold(0.1f, 0.5f)
				.Style("width:0.138sh;height:0.05sh;top:0.0px;")
				.AppendTo(contentRect);

			// The badge key is "menu.Level." plus the level, so level 2 reads "menu.Level.2".
			new TexturedRect()
				.SetSprite(ImmovableGUI.atlas["menu.Level." + immovable.currentLevel], SpriteSetMode.textureAndSize)
				.Style("top:0.019sh;left:0.16sh;")
				.AppendTo(contentRect);

			Label label = new Label(font, new Unit(0.033f, SUnit.screenHeight) , TextAlign.left, TextVAlign.top)
				.SetEmbedProcess(Helpers.DescIconDrow)
				.SetText(immovable.GetLevelDescription(immovable.currentLevel))
				.SetLineHeight(0.9f)
				.SDF_SetThreshold(0.1f, 0.5f)
				.SetColorFilling(new Color(0.85f, 0.85f, 0.85f))
				.Style("width:0.3486sh;height:0.05sh;top:0.05sh;left:0.01sh;")
				.AppendTo(contentRect) as Label;

			Atlas atlas = Atlas.Get("shared");
			
			if(immovable.currentLevel < 6)
			{
				// Полоса-разделитель
				new TexturedRect()
					.SetSprite(atlas["rightBar.splitter"], SpriteSetMode.textureAndSize)
						.Style("top:0.17sh;center:0px;")
						.SetOuter(true)
					.AppendTo(contentRect)
					.Append(new Label(font, new Unit(0.033f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
						.SetLineHeight(0.9f)
						.SDF_SetThreshold(0.09f, 0.5f)
						.SetText(Localization.GetString("immovable.menu.nextLevel"))
						.Style("width:100%;height:100%;top:0.00sh;left:0px;color:#bbb;"));

				// Reads the description one level up, so at level 5 it shows level 6.
				label = new Label(font, new Unit(0.033f, SUnit.screenHeight) , TextAlign.left, TextVAlign.top)
					.SetText(immovable.GetLevelDescription(immovable.currentLevel + 1))
					.SetLineHeight(0.9f)
					.SDF_SetThreshold(0.1f, 0.5f)
					.SetColorFilling(new Color(0.72f, 0.72f, 0.72f))
					.Style("width:0.3486sh;height:0.05sh;top:0.205sh;left:0.01sh;")
					.AppendTo(contentRect) as Label;

				label.SetEmbedProcess(Helpers.DescIconDrow);
					
				// Полоса-разделитель
				new TexturedRect()
					.SetSprite(atlas["rightBar.splitter"], SpriteSetMode.textureAndSize)
						.Style("top:0.33sh;center:0px;")
						.SetOuter(true)
					.AppendTo(contentRect)
					.Append(new Label(font, new Unit(0.033f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
						.SetLineHeight(0.9f)
						.SDF_SetThreshold(0.09f, 0.5f)
						.SetText(Localization.GetString("immovable.menu.upgradeCost"))
						.Style("width:100%;height:100%;top:0.00sh;left:0px;"));
				
				label = new Label(font, new Unit(0.033f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
					.SetEmbedProcess(Helpers.DescIconDrow)
					.SetText("<* e=silver;> 120 000 / <* e=gold;> 1 500")
					.SetLineHeight(0.9f)
					.SDF_SetThreshold(0.1f, 0.5f)
					.SetColorFilling(new Color(0.72f, 0.72f, 0.72f))
					.Style("width:100%;height:0.05sh;top:0.375sh;center:-0.01sh;")
					.AppendTo(contentRect) as Label;
				
				actionButton = new FlatButton("Повысить уровень", () => immovable.TryUpgrade())
					.Style("bottom:0.03sh;center:0px;width:0.32sh;")
					.AppendTo(contentRect) as FlatButton;
			}
		}

		/// <summary>
		/// Detaches from onUppgrade after the base removal, so a removed panel stops rebuilding its
		/// content on later upgrades.
		/// </summary>
		public override void Remove()
		{
			base.Remove();

			immovable.onUppgrade -= OnUpgrade;
		}
	}
}
