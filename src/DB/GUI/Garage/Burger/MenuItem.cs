/*
 * A menu row with a left-aligned text label. It fades a faint white highlight in on finger over
 * and out on finger out, and runs its action on finger up.
 */
namespace DB.GUI.Garage.Burger
{
	using System;
	using LanteTra.UI;
	using LanteTra.UI.Animations;

	public class MenuItem : TexturedRect
	{
		public MenuItem(string name, Action tapAction)
		{
			Style("width:100%;height:0.080sh;color:#fff0;");

			new Label(new Unit(0.05f,SUnit.screenHeight),TextAlign.left,TextVAlign.top,null)
			.SetText(name).SDF_SetThreshold(0.1f,0.5f).Style("width:0.3684sh;height:0.05sh;left:0.05sh;top:0.007sh;color:#6dcff6;").AppendTo(this);

			OnFingerOver((s,e)=>{Highlight();});
			OnFingerOut((s,e)=>{hihlightOff();});
			OnFingerUp((s,e)=>{tapAction();});
		}

		void Highlight()
		{
			// Fades to white at 6% alpha over 0.15 s; hihlightOff fades the same color back to
			// zero alpha.
			Animate(0.15f, new KeyFrame[] { new LanteTra.UI.Animations.Color(new UnityEngine.Color(1f,1f,1f,0.06f)) });
		}

		void hihlightOff()
		{
			Animate(0.15f, new KeyFrame[] { new LanteTra.UI.Animations.Color(new UnityEngine.Color(1f,1f,1f,0f)) });
		}

		/// <summary>
		/// Adds a thin 2px divider line centered in the row, only when a caller asks for it.
		/// </summary>
		public void CreateSplitter()
		{
			new TexturedRect().Style("width:0.3344sh;height:2px;center:0px;color:#283236;").AppendTo(this);
		}
	}
}
