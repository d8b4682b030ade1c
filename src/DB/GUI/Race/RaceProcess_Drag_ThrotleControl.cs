/*
 * Creates a full-height touch zone, 0.5 screen heights wide, on the right edge of its parent. It
 * holds a throttle button drawn as a tinted sprite over an identical glow child. A press reports
 * throttle 1 through the callback and animates the button, a release reports 0 and restores it,
 * and each touch attaches its own end and move handlers to that finger's state.
 */
using UnityEngine;

using LanteTra.UI;

using Tools = LanteTra.Tools;

namespace DB.GUI.Race
{
	public class ThrottleControl : LanteTra.UI.Rect
    {
		public ThrottleControl(System.Action<float> throttleChanged, LanteTra.UI.Element parent)
		{
			Style("height:100%;width:0.5sh;right:0px;z-index:40;")
				.AppendTo(parent);

			Atlas racingAtlas = Atlas.Get("race");

			Element throttle = new TexturedRect()
				.SetSprite(racingAtlas["throttle"], SpriteSetMode.textureAndSize)
				.Style("right:0.13sh;bottom:0.37sh;z-index:5;tint:overlay;color:#0ff0;")
				.AppendTo(this);

			// This child is what throttle.firstChild refers to in the handlers below; it starts
			// fully transparent.
			throttle.Append(new TexturedRect()
				.SetSprite(racingAtlas["throttle"], SpriteSetMode.textureAndSize)
				.Style("top:0px;left:0px;z-index:-4;color:#fff0;")
				.SetOuter(true, null));

			OnFingerDown((s, e) =>
			{
				FingerTouchState finger = e.addParams as FingerTouchState;

				throttle.firstChild.StopAnimation(false).Animate(0.1f, new KeyFrame[]
				{
					new LanteTra.UI.Animations.Color(new Color(1,1,1,0.2f)),
					new LanteTra.UI.Animations.PixrlCorrection(-LanteTra.UI.GUI.active.screenHeight * 0.03f)
				});
				
				throttle.StopAnimation(false).Animate(0.1f, new KeyFrame[]
				{
				    new LanteTra.UI.Animations.Color(new Color(0,1,1,0.2f))
				});

				// While the touch is held, the button's drawn rect shrinks by 2 pixels on each
				// side; the release handler sets this back to 0.
				throttle.pixelSizeCorrect = new StyleRect(-2, -2, -2, -2, SUnit.pixel);
				
                // Throttle is all-or-nothing: 1 on any touch and 0 when that touch ends.
                throttleChanged.Invoke(1);

				finger.onEnded += delegate(FingerTouchState f)
				{
					// A touch can outlive the control, so the handlers do nothing once the control
					// has been removed.
					if(removed) return;

					throttle.StopAnimation(false).Animate(0.1f, new KeyFrame[]
					{
					    new LanteTra.UI.Animations.Color(new Color(1,1,1,0))
					});
				    
				    throttle.firstChild.StopAnimation(false).Animate(0.05f, new KeyFrame[]
					{
					    new LanteTra.UI.Animations.Color(new Color(1,1,1,0)),
						new LanteTra.UI.Animations.PixrlCorrection(0.0f)
					});

                    throttleChanged.Invoke(0);

					throttle.pixelSizeCorrect = new StyleRect(0, 0, 0, 0, SUnit.pixel);
				};

				finger.onUpdate += delegate(FingerTouchState f)
				{
					if(removed) return;

					// Shifts the glow child by a tenth of the vector from the finger to the button
					// centre. A centre of (100,200) and a finger at (110,180) give an offset of
					// (-1,2), so left is -1 and top is 2.
					Vector2 v2Offset = (throttle.v2Position + throttle.v2Size * 0.5f - finger.position) * 0.1f;
					throttle.firstChild.top = new Unit(v2Offset.y);
					throttle.firstChild.left = new Unit(v2Offset.x);
					
					float throttleFactor = 1f - ((finger.position.y - throttle.v2Position.y) / (throttle.v2Size.y));
					if(throttleFactor > 1)
					{
						throttleFactor = 1;
					}
					if(throttleFactor < 0)
					{
						throttleFactor = 0;
					}
				};
			});
		}
	}
}
