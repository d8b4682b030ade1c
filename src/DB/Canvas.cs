/*
 * A CPU-side Color32 buffer that the drawing methods fill, and which is uploaded to a
 * point-filtered ARGB32 texture only when Applay runs. Pixels are stored row-major at x + y *
 * width. PutPixel clamps coordinates to the edges, so points off the canvas land on the border.
 * The "A" variants blend by alpha and index the array directly, so their coordinates must lie
 * inside 0..width-1 and 0..height-1. The line routines draw straight lines with integer steps, or
 * with antialiasing by splitting alpha between two neighbouring pixels.
 */
using UnityEngine;

namespace DB
{
	public class Canvas
	{
		public Texture2D texture2D;
		
		public Canvas (int width, int height)
		{
			texture2D = new Texture2D (width, height, TextureFormat.ARGB32, false);
			texture2D.filterMode = FilterMode.Point;
			colors = new Color32[width * height];
			_width = width;
			_height = height;
			// These are the last valid column and row indices; only DrawHorizontalLine uses
			// _widthMargin, to cut xEnd.
			_widthMargin = _width - 1;
			_heightMargin = _height - 1;
		}
		
		private int _width;		
		private int _height;
		private Color32[] colors;		
		public void Clear (Color32 clearColor)
		{
			for (int i = 0; i < colors.Length; i++) {
				colors [i] = clearColor;
			}			
		}
		
		/// <summary>
		/// Every draw call before this only changes the array; this copies it into the texture and
		/// uploads it.
		/// </summary>
		public void Applay()
		{
			texture2D.SetPixels32 (colors);
			texture2D.Apply ();
		}
		public void PutPixelA (int x, int y, Color32 col)
		{
			// Lerp with t = alpha / 255: alpha 255 replaces the pixel, alpha 0 leaves it, and
			// alpha 128 gives roughly an even mix. The stored alpha is blended too.
			colors [x + y * _width] = Color32.Lerp (colors [x + y * _width], col, col.a / 255f);
		}
		
		/// <summary>
		/// With a 4x4 canvas, (-5, 7) becomes (0, 3), so a line running off the canvas keeps
		/// painting the border pixel.
		/// </summary>
		public void PutPixel (int x, int y, Color32 col)
		{
			if (y < 0) {
				y = 0;
			}
			if (y > _height - 1) {
				y = _height - 1;
			}					
			if (x < 0) {
				x = 0;
			}
			if (x > _width - 1) {
				x = _width - 1;
			}
			colors [x + y * _width] = col;
		}
		
		int _widthMargin;
		int _heightMargin;
		/// <summary>
		/// Both ends are inclusive. The x range is cut first so the loop doesn't run past the right
		/// edge, and y is left to PutPixel's clamp.
		/// </summary>
		public void DrawHorizontalLine (int xStart, int xEnd, int y, Color32 col)
		{
			
			if (xStart < 0) {				
				xStart = 0;
			}
			if (xEnd >= _widthMargin) {
				xEnd = _widthMargin;
			}					
			for (int i = xStart; i <= xEnd; ++i) {
				PutPixel (i, y, col);
			}
		}
		
		public void DrawHorizontalLineA (int xStart, int xEnd, int y, Color32 col)
		{
			for (int i = xStart; i <= xEnd; ++i) {
				PutPixelA (i, y, col);
			}
		}
		
		public void DrawVerticalLine (int x, int yStart, int yEnd, Color32 col)
		{									
			for (int i = yStart; i <= yEnd; ++i) {
				PutPixel (x, i, col);
			}
		}
		
		public void DrawVerticalLineA (int x, int yStart, int yEnd, Color32 col)
		{									
			for (int i = yStart; i <= yEnd; ++i) {
				PutPixelA (x, i, col);
			}
		}
		
		/// <summary>
		/// Sides run from x to x + width inclusive, so x = 2 and width = 3 cover columns 2..5, and
		/// the outline is width + 1 pixels wide.
		/// </summary>
		public void DrawRectangle (int x, int y, int width, int height, Color32 col)
		{
			DrawHorizontalLine (x, x + width, y, col);
			DrawHorizontalLine (x, x + width, y + height, col);
			DrawVerticalLine (x, y, y + height, col);
			DrawVerticalLine (x + width, y, y + height, col);
		}
		
		/// <summary>
		/// Fills rows y through y + height inclusive, one clipped horizontal line per row.
		/// </summary>
		public void DrawFilledRectangle (int x, int y, int width, int height, Color32 col)
		{
			int yMax = y + height;
			if (x < 0) {
				x = 0;
			}						
			for (int i = y; i <= yMax; ++i) {
				DrawHorizontalLine (x, x + width, i, col);
			}
		}
		
		
		/// <summary>
		/// Antialiased line. Purely vertical or horizontal lines go to the plain routines.
		/// Otherwise it steps along the longer axis and splits alpha between the two pixels around
		/// the exact position. PutPixel writes those colours with reduced alpha rather than
		/// blending them. For example, (0,0)→(4,1) gives grad 0.25, and at x = 1 pixel (1,0) gets
		/// 0.75·a while (1,1) gets 0.25·a.
		/// </summary>
		public void DrawLineTexSmooth (int x0, int y0, int x1, int y1, Color32 clr)
		{
			int dTx = x1 > x0 ? (x1 - x0) : (x0 - x1);
			int dTy = y1 > y0 ? (y1 - y0) : (y0 - y1);
			byte clrA = clr.a;
			if (dTx == 0) {
				DrawVerticalLine (x0, Mathf.Min (y0, y1), Mathf.Max (y0, y1), clr);
				return;
			}
			if (dTy == 0) {
				DrawHorizontalLine (Mathf.Min (x0, x1), Mathf.Max (x0, x1), y1, clr);
				return;
			}
			////Алгоритм
			if (dTy < dTx) {//Цикл по иксу				
				if (x1 < x0) {
					//Меняем местами начало и конец если необходимо Х					
					x1 = x1 + x0;
					x0 = x1 - x0;
					x1 = x1 - x0;
					y1 = y1 + y0;
					y0 = y1 - y0;
					y1 = y1 - y0;
				}
				////Основные переменные				
				float grad = (float)(y1 - y0) / (float)dTx;								
				// The position starts one step in, because the first endpoint is plotted
				// separately at full colour.
				float yA = y0 + grad;
				PutPixel (x0, y0, clr);//Первую точку всегда рисуем 1 раз
				for (int tX = x0 + 1; tX < x1; tX++) {//цикл по Х						
					PutPixel (tX, IPart (yA), new Color32 (clr.r, clr.g, clr.b, (byte)(clrA - (FPart (yA) * clrA))));					
					PutPixel (tX, (IPart (yA) + 1), new Color32 (clr.r, clr.g, clr.b, (byte)(FPart (yA) * clrA))); //рисуем 2 точки								
					yA = yA + grad;
				}
				PutPixel (x1, y1, clr);//Последняя точка				
			} else {//Цикл по оси игрек				
				if (y1 < y0) {
					//Меняем местами начало и конец если необходимо					
					x1 = x1 + x0;
					x0 = x1 - x0;
					x1 = x1 - x0;
					y1 = y1 + y0;
					y0 = y1 - y0;
					y1 = y1 - y0;
				}
				////Основные переменные				
				float grad = (float)(x1 - x0) / (float)dTy;				
				float xA = x0 + grad;
				PutPixel (x0, y0, clr);
				for (int tY = y0 + 1; tY < y1; tY++) {
					PutPixel (IPart (xA), tY, new Color32 (clr.r, clr.g, clr.b, (byte)(clrA - (FPart (xA) * clrA))));
					PutPixel ((IPart (xA) + 1), tY, new Color32 (clr.r, clr.g, clr.b, (byte)(FPart (xA) * clrA)));
					xA = xA + grad;
				}
				PutPixel (x1, y1, clr);
			}
		}
		
		/// <summary>
		/// Integer line with an error term and no antialiasing. The end point is plotted first
		/// because the loop stops on reaching it without drawing it.
		/// </summary>
		public void DrawLineTex (int x1, int y1, int x2, int y2, Color32 color)
		{			
			int deltaX = Mathf.Abs (x2 - x1);
			int deltaY = Mathf.Abs (y2 - y1);
			int signX = x1 < x2 ? 1 : -1;
			int signY = y1 < y2 ? 1 : -1;
			int error = deltaX - deltaY;
			PutPixel (x2, y2, color);
			while (x1 != x2 || y1 != y2) {				
				PutPixel (x1, y1, color);
				int error2 = error * 2;								
				if (error2 > -deltaY) {					
					error -= deltaY;
					x1 += signX;
				}
				if (error2 < deltaX) {					
					error += deltaX;
					y1 += signY;
				}
			}			
		}
		
		/// <summary>
		/// The cast truncates toward zero, so IPart(-0.25) is 0 and FPart(-0.25) is -0.25.
		/// </summary>
		static int IPart(float x)
		{
    		return (int)x;			
		}

		static float FPart(float x)
		{
    		return x - IPart(x);
		}
	}
}
