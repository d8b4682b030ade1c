using System.Reflection;
using LanteTra.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class UiTests
	{
		// the GUI camera as the program starts it: made once, then told the screen size every frame
		static void StartGuiCamera()
		{
			var flags = BindingFlags.NonPublic | BindingFlags.Static;
			// Init runs only while no GUI camera exists, so calling this before each test does not
			// make a second one.
			if (CameraGUI.current == null) typeof(CameraGUI).GetMethod("Init", flags).Invoke(null, null);
			typeof(CameraGUI).GetMethod("Update", flags).Invoke(null, new object[] { new Vector2(Screen.width, Screen.height) });
		}

		static void Frame(LanteTra.UI.GUI gui)
		{
			Player.Frame(Player.defaultDeltaTime);
			gui.Update();
		}

		[Fact]
		public void StyledScreenLaysOutAndTouchTapsTheElementUnderIt()
		{
			StartGuiCamera();
			LanteTra.UI.GUI.tapZoneSize = Screen.height * 0.02f;
			Font.AddPixelCorrectFont(null, new Texture2D(256, 256), "info size=32\ncommon lineHeight=32 base=26", FontRenderMode.destantionField);
			var gui = new LanteTra.UI.GUI(new LanteTra.Environment());
			float sh = Screen.height;

			var panel = new LanteTra.UI.Rect().Style("width:1sh;height:0.25sh;center:0px;bottom:0.1sh;").AppendTo(gui.rootNode);
			var title = new Label(0.05f.sh(), TextAlign.center, TextVAlign.top)
				.Style("width:100%;height:0.05sh;top:0px;left:0px;").AppendTo(panel) as Label;
			var icon = new TexturedRect()
				.Style("width:0.1sh;height:0.1sh;left:0.05sh;bottom:0.02sh;").AppendTo(panel) as TexturedRect;
			Element tapped = null;
			var titleTaps = 0;
			icon.OnTap((s, e) => tapped = s);
			title.OnTap((s, e) => titleTaps++);
			Frame(gui);

			// the root has a 1px test border round the screen, so a position may be a pixel off
			Assert.Equal(new Vector2(sh, 0.25f * sh), panel.v2Size);
			Assert.InRange(panel.v2Position.x, (Screen.width - sh) / 2 - 1, (Screen.width - sh) / 2);
			// the panel's bottom edge sits 0.1sh above the screen's bottom, at 0.9sh.
			Assert.InRange(panel.v2Position.y + panel.v2Size.y, sh - 0.1f * sh - 1, sh - 0.1f * sh + 1);
			Assert.Equal(panel.v2Position, title.v2Position);
			Assert.Equal(new Vector2(sh, 0.05f * sh), title.v2Size);
			Assert.Equal(panel.v2Position.x + 0.05f * sh, icon.v2Position.x, 0.5f);
			// the icon's bottom sits 0.02sh above the panel's bottom, so it is 0.25sh - 0.02sh =
			// 0.23sh below the panel's top.
			Assert.InRange(icon.v2Position.y + icon.v2Size.y, panel.v2Position.y + 0.23f * sh - 1, panel.v2Position.y + 0.23f * sh + 1);

			// a finger on the icon (touches count from the bottom of the screen)
			var point = icon.v2Position + icon.v2Size * 0.5f;
			Input.TouchDown(0, new Vector2(point.x, sh - point.y));
			// the press and the release each get their own frame so the GUI sees both.
			Frame(gui);
			Input.TouchUp(0);
			Frame(gui);
			Assert.Same(icon, tapped);
			Assert.Equal(0, titleTaps);

			// a finger on the title taps the title only
			tapped = null;
			// 10px in from the title's top-left corner, flipped to count from the bottom.
			Input.TouchDown(0, new Vector2(title.v2Position.x + 10, sh - title.v2Position.y - 10));
			Frame(gui);
			Input.TouchUp(0);
			Frame(gui);
			Assert.Null(tapped);
			Assert.Equal(1, titleTaps);
		}

		// a phone set to Russian (decimal comma): a style's decimals, written in the code or made from its numbers, lay out as on others
		[Fact]
		public void StylesLayOutTheSameOnADecimalCommaPhone()
		{
			GameRun.OnDecimalCommaPhone(() =>
			{
				StartGuiCamera();
				var gui = new LanteTra.UI.GUI(new LanteTra.Environment());
				float sh = Screen.height;
				// joining a float to a string formats it with the phone's culture, so this style
				// gets a comma decimal.
				var panel = new LanteTra.UI.Rect().Style("width:" + (3 * 0.05f) + "sh;height:0.25sh;left:0.1sh;top:0px;").AppendTo(gui.rootNode);
				Frame(gui);
				Assert.Equal(0.15f * sh, panel.v2Size.x, 0.5f);
				Assert.Equal(0.25f * sh, panel.v2Size.y, 0.5f);
				Assert.InRange(panel.v2Position.x, 0.1f * sh - 1, 0.1f * sh + 1);
			});
		}
	}
}
