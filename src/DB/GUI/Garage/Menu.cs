/*
 * Base menu that owns a full-screen tiled background. The background is appended to the root and
 * hidden at construction, shown on activation, hidden on deactivation, and removed together with
 * the menu.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DB.GUI.Garage {
	using LanteTra.UI;
	using LanteTra;

	public abstract class Menu : Toolkit {
		public readonly Environment environment;
		public TileTextureRect background;
		

		public Menu( Environment environment ) {

			Atlas atlas = Atlas.Get( "shared" );
			AtlasSprite sprite = atlas[ "screen.shader" ];

			background = new TileTextureRect().SetTexture(sprite.texture, sprite.uv, new Vector2(100f, 70f), Vector2.zero).Style( "width:100%;height:100%;z-index:10;color:#fffe;").IgnoreEvents(true).AppendToRoot().SetName( "Menu" ).Hide() as TileTextureRect;

			this.environment = environment;

			// The container is set above the background's z-index of 10, so menu content draws on
			// top of it.
			container.zIndex = 20;
		}

		public override bool StopRendering() {
			return true;
		}
		

		public override void Activation(System.Action onComplited) {
			// The background is shown before the completion callback runs.
			background.Show();
			onComplited();
			base.Activation(onComplited);
		}
		
		public override void Deactivation(System.Action onComplited) {
			background.Hide();
			onComplited();
			base.Deactivation(onComplited);
		}

		public override void Update()
        {
			base.Update();
		}

		public override void Remove()
        {
			base.Remove();

			// The background was appended to the root rather than to the menu, so it has to be
			// removed separately.
			background.Remove();
		}
	}
}
