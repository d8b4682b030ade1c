// Stand-in for the Unity engine: Texture, Texture2D (pixels kept in an array) and RenderTexture (size only); nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		internal int _width;
		internal int _height;

		public virtual int width
		{
			get { return _width; }
		}

		public virtual int height
		{
			get { return _height; }
		}

		public FilterMode filterMode = FilterMode.Bilinear;
	}

	public class Texture2D : Texture
	{
		private static Texture2D _whiteTexture;

		// the pixels, row by row from the bottom
		internal Color32[] pixels;
		internal readonly TextureFormat format;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			_width = width;
			_height = height;
			this.format = format;
			pixels = new Color32[width * height];
		}

		// a 4x4 white texture shared by all
		public static Texture2D whiteTexture
		{
			get
			{
				if ((object)_whiteTexture == null)
				{
					_whiteTexture = new Texture2D(4, 4);
					_whiteTexture.name = "UnityWhite";
					for (int i = 0; i < _whiteTexture.pixels.Length; i++) _whiteTexture.pixels[i] = new Color32(255, 255, 255, 255);
				}
				return _whiteTexture;
			}
		}

		public Color32[] GetPixels32()
		{
			return (Color32[])pixels.Clone();
		}

		public void SetPixels32(Color32[] colors)
		{
			if (colors.Length != pixels.Length) throw new ArgumentException("SetPixels32 called with invalid number of pixels in the array");
			Array.Copy(colors, pixels, colors.Length);
		}

		// uploads to the graphics card: there is none
		public void Apply()
		{
		}

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
		{
		}

		// PNG data becomes the texture's size and pixels; other data leaves it as it is and gives false
		public bool LoadImage(byte[] data)
		{
			int w, h;
			Color32[] read = Png.Decode(data, out w, out h);
			if (read == null) return false;
			_width = w;
			_height = h;
			pixels = read;
			return true;
		}

		public byte[] EncodeToPNG()
		{
			return Png.Encode(pixels, _width, _height);
		}

		// reads the screen or the active render texture: nothing is drawn, so the pixels read are clear
		public void ReadPixels(Rect source, int destX, int destY)
		{
			int w = (int)source.width;
			int h = (int)source.height;
			for (int y = 0; y < h && destY + y < _height; y++)
			{
				for (int x = 0; x < w && destX + x < _width; x++)
				{
					pixels[(destY + y) * _width + destX + x] = new Color32(0, 0, 0, 0);
				}
			}
		}

		internal override Object CloneObject()
		{
			Texture2D copy = (Texture2D)base.CloneObject();
			copy.pixels = (Color32[])pixels.Clone();
			return copy;
		}
	}

	public class RenderTexture : Texture
	{
		private static readonly List<RenderTexture> pool = new List<RenderTexture>();

		public static RenderTexture active;

		internal int depth;
		internal RenderTextureFormat format;
		public int antiAliasing = 1;
		public UnityEngine.Rendering.TextureDimension dimension = UnityEngine.Rendering.TextureDimension.Tex2D;

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default)
		{
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			_width = width;
			_height = height;
			this.depth = depth;
			this.format = format;
		}

		public static RenderTexture GetTemporary(int width, int height)
		{
			return GetTemporary(width, height, 0, RenderTextureFormat.Default);
		}

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
		{
			return GetTemporary(width, height, depthBuffer, RenderTextureFormat.Default);
		}

		// a free texture of this kind from the pool, or a new one
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
		{
			foreach (RenderTexture t in pool)
			{
				if (t._width == width && t._height == height && t.depth == depthBuffer && t.format == format)
				{
					pool.Remove(t);
					return t;
				}
			}
			return new RenderTexture(width, height, depthBuffer, format);
		}

		public static void ReleaseTemporary(RenderTexture temp)
		{
			if ((object)temp != null && !pool.Contains(temp)) pool.Add(temp);
		}
	}

	public enum FilterMode
	{
		Point,
		Bilinear,
		Trilinear
	}

	public enum TextureFormat
	{
		ARGB32,
		RGBA32
	}

	public enum RenderTextureFormat
	{
		ARGB32,
		Default
	}
}

namespace UnityEngine.Rendering
{
	public enum TextureDimension
	{
		Tex2D,
		Cube
	}
}
