/*
 * Draws one paint swatch for the carousel: a full-size tinted rectangle, a partition overlay
 * sprite above it and a hidden "opened" badge on top. The owner positions it, gives it its slot
 * offset, and either fades it toward a new paint or sets one at once, while SetDesappearProgress
 * fades tint and overlay together.
 */
using UnityEngine;

using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Animations;

using DB.Cars;

using Rect = LanteTra.UI.Rect;
using Color = UnityEngine.Color;

namespace DB.GUI.Garage.Painting
{
	public class PaintPrewiew : Rect
	{

		TexturedRect sample;
		TexturedRect overlay;
		TexturedRect opened;

		/// <summary>
		/// Slot position relative to the current paint: zero or negative before it, positive after
		/// it. The carousel passes it to Swap when the swatch is tapped.
		/// </summary>
		public int targetOffset;

		public PaintPrewiew()
		{
			width = new Unit(0.0986f, SUnit.screenHeight);
			height = new Unit(0.1013f, SUnit.screenHeight);

			sample = new TexturedRect().Style("width:100%;height:100%;z-index:1;").AppendTo(this) as TexturedRect;

			overlay = new TexturedRect().Style("z-index:5;").AppendTo(this) as TexturedRect;

			opened = new TexturedRect().SetSprite(Atlas.Get("painting")["sample.opened"]).Style("z-index:8;top:0px;right:0px;").AppendTo(this).Hide() as TexturedRect;
		}

		Paint _paint;

		public Paint paint{ get {return _paint;} }

		public PaintPrewiew SetTargetOffset(int offset)
		{
			targetOffset = offset;
			return this;
		}

		/// <summary>
		/// Unlike SetPaint, this also swaps the overlay sprite for the new partition and fades the
		/// tint over 0.15 s.
		/// </summary>
		public PaintPrewiew InterPolateTo(MaterialCashEntry paintInfo)
		{
			
			// With no paint yet there is no color to fade from, so the color is set at once.
			if(_paint == null)
			{
				overlay.SetSprite(Atlas.Get("painting")["sample.overlay."+(int)paintInfo.paint.paintPartition]);
				return SetPaint(paintInfo);
			}

			_paint = paintInfo.paint;
			overlay.SetSprite(Atlas.Get("painting")["sample.overlay."+(int)paintInfo.paint.paintPartition]);
			sample.Animate(0.15f, new LanteTra.UI.Animations.Color(paintInfo.paint.baseColor));

			if(paintInfo.opened)
				opened.Show();
			else
				opened.Hide();
			return this;
		}

		/// <summary>
		/// Leaves the overlay sprite as it is and changes the color with no animation.
		/// </summary>
		public PaintPrewiew SetPaint(MaterialCashEntry paintInfo)
		{
			_paint = paintInfo.paint;

			sample.color = paintInfo.paint.baseColor;

			if(paintInfo.opened)
				opened.Show();
			else
				opened.Hide();
			return this;
		}

		public PaintPrewiew SetDesappearProgress(float progress)
		{
				
			// Progress 0.25 gives alpha 0.75. The overlay is tinted white, so only its alpha
			// changes.
			float alpha = 1f-progress;
			Color col = sample.color;
			col.a = alpha;
			sample.color = col;

			overlay.color = new Color(1f, 1f, 1f, alpha);
			return this;
		}
	}
}
