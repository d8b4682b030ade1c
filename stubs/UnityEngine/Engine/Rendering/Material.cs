// Stand-in for the Unity engine: Material and Shader; a material keeps the values set on it, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		internal Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		internal Dictionary<string, float> floats = new Dictionary<string, float>();
		internal Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
		internal Dictionary<string, Color> colors = new Dictionary<string, Color>();
		internal Dictionary<string, Vector2> textureScales = new Dictionary<string, Vector2>();
		internal HashSet<string> keywords = new HashSet<string>();
		private int _renderQueue = -1;

		public Shader shader;

		public Material(Shader shader)
		{
			this.shader = shader;
			if ((object)shader != null) name = shader.name;
		}

		// the shader's queue (-1) until one is set
		public int renderQueue
		{
			get { return _renderQueue >= 0 ? _renderQueue : (object)shader != null ? shader.renderQueue : 2000; }
			set { _renderQueue = value; }
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public string[] shaderKeywords
		{
			get { return new List<string>(keywords).ToArray(); }
			set { keywords = new HashSet<string>(value ?? new string[0]); }
		}

		public void SetTexture(string name, Texture value)
		{
			textures[name] = value;
		}

		public Texture GetTexture(string name)
		{
			Texture t;
			return textures.TryGetValue(name, out t) ? t : null;
		}

		public void SetFloat(string name, float value)
		{
			floats[name] = value;
		}

		public void SetInt(string name, int value)
		{
			floats[name] = value;
		}

		public void SetVector(string name, Vector4 value)
		{
			vectors[name] = value;
		}

		public Vector4 GetVector(string name)
		{
			Vector4 v;
			if (vectors.TryGetValue(name, out v)) return v;
			Color c;
			return colors.TryGetValue(name, out c) ? new Vector4(c.r, c.g, c.b, c.a) : Vector4.zero;
		}

		public void SetColor(string name, Color value)
		{
			colors[name] = value;
		}

		private Color GetColor(string name)
		{
			Color c;
			if (colors.TryGetValue(name, out c)) return c;
			Vector4 v;
			return vectors.TryGetValue(name, out v) ? new Color(v.x, v.y, v.z, v.w) : new Color(0f, 0f, 0f, 0f);
		}

		public void SetTextureScale(string name, Vector2 value)
		{
			textureScales[name] = value;
		}

		public void EnableKeyword(string keyword)
		{
			keywords.Add(keyword);
		}

		public void DisableKeyword(string keyword)
		{
			keywords.Remove(keyword);
		}

		internal override Object CloneObject()
		{
			Material copy = (Material)base.CloneObject();
			copy.textures = new Dictionary<string, Texture>(textures);
			copy.floats = new Dictionary<string, float>(floats);
			copy.vectors = new Dictionary<string, Vector4>(vectors);
			copy.colors = new Dictionary<string, Color>(colors);
			copy.textureScales = new Dictionary<string, Vector2>(textureScales);
			copy.keywords = new HashSet<string>(keywords);
			return copy;
		}
	}

	public class Shader : Object
	{
		private static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
		internal static readonly Dictionary<string, object> globals = new Dictionary<string, object>();

		internal int renderQueue = 2000;

		private Shader(string name)
		{
			this.name = name;
		}

		// any shader name is known here: the same Shader object for the same name
		public static Shader Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			Shader s;
			if (!found.TryGetValue(name, out s))
			{
				// Unity's Shader.Find gives null for a name it has no shader for, but here each
				// new nonempty name makes and keeps a new Shader.
				s = new Shader(name);
				found[name] = s;
			}
			return s;
		}

		public bool isSupported
		{
			// Fixed at true here, while in Unity it tells whether the shader can run on the
			// graphics card in use.
			get { return true; }
		}

		public static void SetGlobalVector(string name, Vector4 value)
		{
			globals[name] = value;
		}

		public static void SetGlobalFloat(string name, float value)
		{
			globals[name] = value;
		}

		public static void SetGlobalMatrix(string name, Matrix4x4 value)
		{
			globals[name] = value;
		}
	}
}
