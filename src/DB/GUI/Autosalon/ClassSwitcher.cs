/*
 * Shows a full-screen overlay of six class tiles over a frozen capture of the 3D scene. When the
 * environment has a camera, its image is captured into a render texture and its rendering stops
 * until Remove resumes it. The overlay has to be removed through Remove for the scene to draw
 * again. Tapping one of the first three tiles asks the environment to show the car list for class
 * A, B or C.
 */
namespace DB.GUI.Autosalon {
	using LanteTra.UI;
	using UnityEngine;
	using LanteTra;
	using DB.Cars;
	using DB.Environments;
	using DB.Activty;
	using System.Collections.Generic;

	public class ClassSwitcher : TileTextureRect
	{
		readonly Autosalon environment;
		readonly TexturedRect freezeBack;
		readonly TexturedRect[] switchers;

		public ClassSwitcher(Autosalon environment)
		{
			this.environment = environment;

			Atlas shared = Atlas.Get("shared");
			AtlasSprite screenShader = shared["screen.shader"];
			StyleRect uvCount = screenShader.uv;
			SetTexture(screenShader.texture, uvCount, new Vector2(100f, 70f))
				.Style("width:100%;height:100%;z-index:50;").AppendToRoot();

			MainGameCamera camera = this.environment.GetCamera();
			if(camera != null)
			{
				// freezeBack stays null when there is no camera, and the overlay then shows no
				// captured scene.
				RenderTexture rt = camera.CaptureScreenAndStopRendering();
				freezeBack = new TexturedRect().SetTexture(rt)
					.Style("width:100%;height:100%;pixel-correction:1;z-index:-50;")
					.Render_Correction(RMode_Correction.alphaSmoothStep)
					.SetAlphaSmoothStep().AppendTo(this) as TexturedRect;
			}

			switchers = new TexturedRect[6];

			CarClass[] classes = {
				CarClass.A,
				CarClass.B,
				CarClass.C,
				CarClass.undefined,
				CarClass.undefined,
				CarClass.undefined
			};

			for(int x = 0; x < switchers.Length; x++)
			{
				ClassHolder t = new ClassHolder(x);
				// The tiles form a 3x2 grid, with x / 3 picking the row and x % 3 the column. For
				// example, x = 4 gets top 0.3815 + 0.171 = 0.5525sh and center 0, the middle of
				// the lower row.
				t.top = new Unit((x / 3) * 0.3815f + 0.171f, SUnit.screenHeight);
				t.center = new Unit((-1 + x % 3) * 0.3815f, SUnit.screenHeight);

				t.AppendTo(this);

				// A per-iteration copy of the index, so each tap handler keeps its own tile
				// number. Tiles 3 to 5 map to undefined and ignore taps.
				int i = x;
				t.OnTap((s, e)=>
				{
					if(i > 2)
						return;

					this.environment.ShowCarList(classes[i]);
				});
			}

		}

		void TapOnSwitcer(Element sender, LanteTra.UI.Event evnt)
		{
			environment.showRoomGUI.ShowCarList(CarClass.A);
		}

		public override void Remove()
		{
			base.Remove();

			if(environment.GetCamera() != null)
				environment.GetCamera().ContinueRendering();
		}
	}

	public class ClassHolder : TexturedRect
	{
		Border border;

		public ClassHolder(int index)
		{
			Atlas atlas = Atlas.Get("autosalon");
			SetSprite(atlas["class.picture." + index]);

			border = new Border(new Unit(2))  // 2 px
				.Style("width:100%;height:100%;color:#8ed6f3;z-index:10;").IgnoreEvents(true)
				.AppendTo(this) as Border;

			TexturedRect back = new TexturedRect().Style("width:100%;height:0.0894sh;color:#000d;bottom:0px;")
				.AppendTo(this) as TexturedRect;

			Element icon = new TexturedRect().SetSprite(atlas["class.icon." + index])
				.Style("left:0.2276sh;top:0.02sh;")
				.AppendTo(back);

			Label title = new Label(new Unit(0.06f, SUnit.screenHeight), TextAlign.right, TextVAlign.top)
				.SetText(Localization.GetString("autoaslon.class.title"))
				.Style("width:0.2171sh;height:0.0592sh;right:0.13sh;top:0.008sh;")
				.AppendTo(back) as Label;
		}
	}
}
