/*
 * A hexagon tile that starts fully transparent and can hold an icon child and a single attention
 * mark. ShowAttention and HideAttention each do nothing when called a second time in a row.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DB.GUI.Garage {
	using LanteTra.UI;
	using LanteTra;

	public class Hexogen : TexturedRect {
		public TexturedRect readyMark;
		public TexturedRect icon;

		public Hexogen()
        {
			MakeDynamic();

			Atlas atlas = Atlas.Get( "hexoMenu" );
			// The #fff0 colour makes the hexagon invisible at creation.
			SetSprite( atlas[ "strongHexogon" ], SpriteSetMode.textureAndSize ).Style( "z-index:10;color:#fff0;" );
		}

		public void SetIcon( TexturedRect icon )
        {
			this.icon = icon;
			Append( icon );
		}


		public void ShowAttention()
		{
			// Only one mark exists at a time, so repeated calls do not stack marks.
			if( readyMark != null )
				return;

			Atlas atlas = Atlas.Get( "hexoMenu" );

			readyMark = new TexturedRect()
				.SetSprite( atlas[ "attentionSing" ], SpriteSetMode.textureAndSize )
				.Style( "top:0.004sh;left:0.029sh;z-index:3;" )
				.AppendTo(this)
				.IgnoreEvents(true) as TexturedRect;
		}


		public void HideAttention()
		{
			if( readyMark == null )
				return;

			readyMark.Remove();
			// Clearing the field lets a later ShowAttention create a new mark.
			readyMark = null;
		}
	}
}
