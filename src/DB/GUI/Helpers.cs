/*
 * Static UI helpers: a number format for grouped integers, click sounds played with slight random
 * volume and pitch, and embed processors that draw inline icons inside label text. The
 * DescIconDrow variants differ only in the scale they pass to DescIconDrow_Base. That method finds
 * or creates a named icon child on the label being rebuilt, picks its sprite from the shared atlas
 * by the embed's name, and positions it once the text layout finishes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LanteTra;
using LanteTra.UI;
using System.Globalization;

namespace DB.GUI
{
	public class Helpers
	{
		static AudioClip sound_click;
		static AudioClip sound__escapeButton;
		static AudioClip sound__money_spend;

		public static NumberFormatInfo numberFormat;

		static Dictionary<string, int> iconDrawDictPredef;

		static Helpers()
		{
			// Space-separated groups of three with no decimals, so 1234567 formatted with N
			// becomes 1 234 567.
			numberFormat = new NumberFormatInfo();
			numberFormat.NumberGroupSeparator = " ";
			numberFormat.NumberGroupSizes = new int[]{3};
			numberFormat.NumberDecimalDigits = 0;
		}

		/// <summary>
		/// Must run before PlayClickSound; until then the clip fields are null.
		/// </summary>
		public static void InitSounds()
		{
			sound_click = Resources.Load<AudioClip>("sound/click_1");
			sound__escapeButton = Resources.Load<AudioClip>("sound/menu_back");
			sound__money_spend = Resources.Load<AudioClip>("sound/money_spand");
		}

		/// <summary>
		/// Each call draws fresh random values, so repeated clicks vary slightly.
		/// </summary>
		public static void PlayClickSound(SoundActionID action)
		{
			switch(action)
			{
			case SoundActionID.tap_common:
				var clip1 = sound_click;
				var vol1 = UnityEngine.Random.Range(1.1f, 1.15f);
				var pitch1 = UnityEngine.Random.Range(0.97f, 1.03f);
				SoundManager.PlayIntarface(clip1, vol1, false, 0f, pitch1);
				break;
			case SoundActionID.escapeButton:
				var clip2 = sound__escapeButton;
				var pitch2 = UnityEngine.Random.Range(0.95f, 1.05f);
				var vol2 = UnityEngine.Random.Range(0.97f, 1.03f);
				SoundManager.PlayIntarface(clip2, pitch2, false, 0f, vol2);
				break;
			case SoundActionID.money_spend:
				var clip3 = sound__money_spend;
				var vol3 = UnityEngine.Random.Range(0.95f, 1.05f);
				var pitch3 = UnityEngine.Random.Range(0.97f, 1.03f);
				SoundManager.PlayIntarface(clip3, vol3, false, 0f, pitch3);
				break;
			}
	}

		public static void DescIconDrow(TextEmbed embed)
		{
			DescIconDrow_Base(embed, 1f);
		}

		public static void DescIconDrow_ImmovableIcon(TextEmbed embed)
		{
			DescIconDrow_Base(embed, 1.2f);
		}

		public static void DescIconDrow_StartRace(TextEmbed embed)
		{
			DescIconDrow_Base(embed, 1.3f);
		}

		public static void DescIconDrow_45(TextEmbed embed)
		{
			DescIconDrow_Base(embed, 1.57f);
		}

		public static void DescIconDrow_50(TextEmbed embed)
		{
			DescIconDrow_Base(embed, 1.69f);
		}

		public static void DescIconDrow_60(TextEmbed embed)
		{
			DescIconDrow_Base(embed, 2.13f);
		}

		public static void DescIconDrow_65(TextEmbed embed)
		{
			DescIconDrow_Base(embed, 2.2f);
		}

		/// <summary>
		/// The scale affects only the vertical offset of the icon.
		/// </summary>
		public static void DescIconDrow_Base(TextEmbed embed, float scale)
		{
			AtlasSprite sprite = new AtlasSprite();
			// Reusing a child with the embed's name means a rebuild finds the existing icon, so a
			// new one is appended only when none is found.
			var currentLabel = Label.currentRebuilding;
			//либо текущий элемент, либо только-что созданный спрайт используется для предсталения embeda
			//альтернативаня схема - дочерняя эелементу по типам, например [silver] - <Image>, [globe] - <Text>...
			TexturedRect textIcon = currentLabel[embed.name] as TexturedRect ??
									 new TexturedRect().AppendTo(currentLabel).SetName(embed.name) as TexturedRect;
			var atlas = Atlas.Get("shared");
			// Names not listed keep the default-constructed sprite.
			switch (embed.name)
			{
			case "silver":
				sprite = atlas["icon.silver.16"];
				break;
			case "silver.big":
				sprite = atlas["icon.silver.32"];
				break;
			case "silver.big.lock":
				sprite = atlas["icon.silver.lock.32"];
				break;
			case "silver.huge":
				sprite = atlas["icon.silver.45"];
				break;
			case "gold":
				sprite = atlas["icon.gold.16"];
				break;
			case "gold.big":
				sprite = atlas["icon.gold.32"];
				break;
			case "gold.huge":
				sprite = atlas["icon.gold.45"];
				break;
			case "fuel":
				sprite = atlas["icon.fuel"];
				break;
			case "cog":
				sprite = atlas["icon.cog"];
				break;
			case "lock":
				sprite = atlas["icon.lock"];
				break;
			}
			textIcon.SetSprite(sprite);
			// Runs once the embed has a position: top = position.y + (0.033 * scale - sprite
			// height) * screen height. With scale 1.3, a sprite height of 0.02 and a 1000 px
			// screen, the icon is offset from position.y by 22.9 px.
			embed.finalProcessing = e =>
			{
				textIcon.top = new Unit(e.position.y
				                        + (0.033f * scale - sprite.height.value) * LanteTra.UI.GUI.active.screenHeight, SUnit.pixel);
				textIcon.left = new Unit(e.position.x, SUnit.pixel);
			};
			// Reserves the icon's width in the text line.
			embed.width = sprite.width;
		}
	}
}
