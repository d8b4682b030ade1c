/*
 * Full-screen map loading overlay that adds itself to the root when constructed and shows a
 * picture, a status label and six hexagons. Update advances one shared progress value and derives
 * each hexagon's outward bounce from it, so they move out and back one after another. Remove
 * unloads the picture texture that the constructor loaded.
 */
using System.Collections.Generic;
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using Rect = LanteTra.UI.Rect;
using DB.GUI.Controllers;

namespace DB.GUI
{
	public class MapPreloader : TexturedRect
	{
		public static bool ready;

		TexturedRect[] hexogones;
		Vector2[] hexoOffset;
		Vector2[] direction;

		Label status;

		Texture pictureTexture;

		float progress;

		public MapPreloader()
		{
			Style("width:100%;height:100%;color:#000000;").AppendToRoot();

			// Width is the screen width in pixels, and height is that width times 0.25666666; both
			// are computed once, here.
			Element preloaderLoader = new TexturedRect()
				.SetTexture(pictureTexture = Resources.Load("texture/LoaderMap") as Texture)
				.Style("top:0.1sh;center:0px;width:" + Screen.width + "px;height:" + (Screen.width * 0.25666666f) + "px;")
					.AppendTo(this);

			Element holoder = new Rect()
				.Style("width:0.223sh;height:0.1644sh;center:0.02sh;bottom:0.02sh;color:#333;")
				.AppendTo(this);

			hexogones = new TexturedRect[6];
			// Resting position of each hexagon in screen heights: the first three sit on the upper
			// row and the last three on the lower row, and the same index in direction gives the
			// outward push.
			hexoOffset = new Vector2[]{
				new Vector2(-0.0539f,-0.0289f),
				new Vector2(-0.0210f,-0.0289f),
				new Vector2( 0.0120f,-0.0289f),
				new Vector2( 0.02863f, 0.0000f),
				new Vector2(-0.0052f, 0.0000f),
				new Vector2(-0.0381f, 0.0000f),
			};

			direction = new Vector2[]{
				new Vector2(-1,-1).normalized,
				new Vector2( 0,-1).normalized,
				new Vector2( 1,-1).normalized,
				new Vector2( 1, 1).normalized,
				new Vector2( 0, 1).normalized,
				new Vector2(-1, 1).normalized,
			};

			Color[] colors = new Color[]{
				new Color(1,1,1),
				new Color(0.7f, 0.75f, 1f),
				new Color(0.85f, 0.8f, 1f),
				new Color(0.8f, 0.8f, 1f),
				new Color(0.9f, 0.9f, 1f),
				new Color(0.8f, 0.9f, 1f),
			};

			for (int i = 0; i < 6; i++)
			{
				TexturedRect h = new TexturedRect()
					.SetSprite(Atlas.Get("shared")["preloader.hexgon"], SpriteSetMode.textureAndSize)
						.Style("center:0px;middle:0.0sh;")
					.AppendTo(holoder) as TexturedRect;
				h.color = colors[i];

				hexogones[i] = h;
			}

			status = new Label(new Unit(0.06f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
				.SetText("ЗАГРУЗКА КАРТЫ")
				.SetLineHeight(1)
				.SDF_SetThreshold(0.09f, 0.5f)
				.Style("width:0.8sh;height:0.1sh;center:0px;bottom:0.2sh;")
				.AppendTo(this) as Label;
		}

		public override void Update()
		{
			base.Update();
			RotationController.Update();

			// progress grows by 3 per second and wraps after 3.14 + 5 × 0.5 = 5.64, about 1.88
			// seconds; hexagon 5 starts at 2.5 and ends its half sine near 5.64, so the loop
			// restarts once the last one returns.
			progress += Time.deltaTime * 3f;

			float a = 0.5f;

			if (progress > (3.14 + (5 * a)))
			{
				progress = 0;
			}

			for (int i = 0; i < 6; i++)
			{
				TexturedRect hexo = hexogones[i];
				
				Vector2 offset = hexoOffset[i];
				// Each hexagon lags the previous one by a = 0.5, and the phase is clamped to [0,
				// π] so the sine is 0 before and after its turn; progress 1.0 gives the first
				// three phases 1.0, 0.5 and 0.
				float phase = progress - (i * a);
				if (phase < 0)
					phase = 0.0f;
				if (phase > Mathf.PI)
					phase = Mathf.PI;
				
				
				// The largest offset is 0.15 / 4.56 ≈ 0.0329 screen heights along the unit
				// direction, reached at phase π/2.
				Vector2 off = direction[i] * (0.15f / 4.56f) * Mathf.Sin(phase);
				hexo.center = new Unit(offset.x + off.x, SUnit.screenHeight);
				hexo.middle = new Unit(offset.y + off.y, SUnit.screenHeight);
			}
		}
		
		public override void Remove()
		{
			base.Remove();
			// Releases the texture kept in pictureTexture once the element is removed.
			Resources.UnloadAsset(pictureTexture);
		}
	}
}
