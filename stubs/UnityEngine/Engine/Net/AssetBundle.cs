// Stand-in for the Unity engine: AssetBundle, a downloaded file of named assets.
//
// The bundle file format of this stand-in (written by the asset server and by tests): UTF-8 JSON,
//   {
//     "format": "standin-assetbundle-1",
//     "main": "mainAsset",                      (optional: the name of the main asset; default the first asset)
//     "assets": [
//       { "name": "config", "type": "TextAsset", "text": "any text" },
//       { "name": "data", "type": "TextAsset", "base64": "AAEC" },                (bytes instead of text)
//       { "name": "lmap_0_far", "type": "Texture2D", "width": 4, "height": 4 },   (a blank texture of that size)
//       { "name": "icon", "type": "Texture2D", "base64": "iVBORw0..." },          (a PNG image)
//       { "name": "skybox", "type": "Material", "shader": "Skybox/6 Sided" },
//       { "name": "engine", "type": "AudioClip", "length": 2.5 },                 (seconds)
//       { "name": "wheel", "type": "Mesh" },
//       { "name": "fx", "type": "Shader" },
//       { "name": "mainAsset", "type": "GameObject",                            (a prefab: a hierarchy of objects)
//         "components": [ "MeshRenderer", "BackedLightmapData" ],              (engine or game component class names)
//         "material": "Standard",                                              (optional: its Renderer's material, by shader name)
//         "mesh": "blank",                                                     (optional: an empty mesh on its MeshFilter)
//         "children": [ { "name": "chest", "position": [0, 1, 0], "rotation": [0, 90, 0], "scale": [1, 1, 1],
//                         "components": [ "Animation" ], "children": [] } ] }
//     ]
//   }
// "type" is an engine class name; names are matched without regard to case. Any other file is not a bundle.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		internal const string formatName = "standin-assetbundle-1";

		private readonly List<JsonElement> entries = new List<JsonElement>();
		private readonly Dictionary<string, Object> made = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		private string mainName;
		private bool unloaded;

		private AssetBundle()
		{
		}

		// null when the data is not a bundle of this format
		internal static AssetBundle FromBytes(byte[] data, string name)
		{
			if (data == null || data.Length == 0) return null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(data))
				{
					JsonElement root = doc.RootElement;
					JsonElement format, assets;
					if (root.ValueKind != JsonValueKind.Object || !root.TryGetProperty("format", out format) || format.GetString() != formatName) return null;
					if (!root.TryGetProperty("assets", out assets) || assets.ValueKind != JsonValueKind.Array) return null;
					AssetBundle bundle = new AssetBundle();
					bundle.name = name;
					foreach (JsonElement a in assets.EnumerateArray()) bundle.entries.Add(a.Clone());
					JsonElement main;
					bundle.mainName = root.TryGetProperty("main", out main) ? main.GetString() : bundle.entries.Count > 0 ? Text(bundle.entries[0], "name") : null;
					return bundle;
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		public Object mainAsset
		{
			get { return mainName == null ? null : LoadAsset(mainName); }
		}

		public bool Contains(string name)
		{
			return !unloaded && Entry(name).HasValue;
		}

		public string[] GetAllAssetNames()
		{
			List<string> names = new List<string>();
			// Names come back as written in the bundle file, unlike Unity, which gives each
			// asset's project path in lower case.
			foreach (JsonElement e in entries) names.Add(Text(e, "name"));
			return names.ToArray();
		}

		public Object LoadAsset(string name)
		{
			return LoadAsset(name, typeof(Object));
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			return (T)LoadAsset(name, typeof(T));
		}

		// null when there is no asset of that name and kind
		private Object LoadAsset(string name, Type type)
		{
			if (unloaded) throw new InvalidOperationException("The AssetBundle '" + this.name + "' has been unloaded.");
			JsonElement? entry = Entry(name);
			if (!entry.HasValue) return null;
			Object asset = Make(entry.Value);
			return (object)asset != null && type.IsInstanceOfType(asset) ? asset : null;
		}

		public Object[] LoadAllAssets()
		{
			return LoadAllAssets<Object>();
		}

		public T[] LoadAllAssets<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (string n in GetAllAssetNames())
			{
				T asset = LoadAsset(n, typeof(T)) as T;
				if ((object)asset != null) list.Add(asset);
			}
			return list.ToArray();
		}

		// frees the bundle; with true the assets made from it are destroyed too
		public void Unload(bool unloadAllLoadedObjects)
		{
			unloaded = true;
			if (unloadAllLoadedObjects)
			{
				foreach (Object o in made.Values) DestroyImmediate(o);
			}
			made.Clear();
		}

		internal override void DestroyNow()
		{
			Unload(false);
			base.DestroyNow();
		}

		private JsonElement? Entry(string name)
		{
			foreach (JsonElement e in entries)
			{
				if (string.Equals(Text(e, "name"), name, StringComparison.OrdinalIgnoreCase)) return e;
			}
			return null;
		}

		// the same object for the same name while the bundle is loaded
		private Object Make(JsonElement e)
		{
			string assetName = Text(e, "name");
			Object asset;
			if (made.TryGetValue(assetName, out asset)) return asset;
			string type = Text(e, "type");
			string base64 = Text(e, "base64");
			byte[] data = base64 != null ? Convert.FromBase64String(base64) : null;
			switch (type)
			{
				case "TextAsset":
					asset = new TextAsset(data ?? Encoding.UTF8.GetBytes(Text(e, "text") ?? string.Empty));
					break;
				case "Texture2D":
				case "Texture":
					Texture2D texture = new Texture2D((int)Number(e, "width", 1), (int)Number(e, "height", 1));
					if (data != null) texture.LoadImage(data);
					asset = texture;
					break;
				case "Material":
					asset = new Material(Shader.Find(Text(e, "shader") ?? "Standard"));
					break;
				case "AudioClip":
					AudioClip clip = new AudioClip();
					clip._length = (float)Number(e, "length", 0);
					asset = clip;
					break;
				case "Mesh":
					asset = new Mesh();
					break;
				case "Shader":
					return Shader.Find(assetName);
				case "GameObject":
					asset = Prefab(e, null);
					break;
				default:
					return null;
			}
			asset.name = assetName;
			made[assetName] = asset;
			return asset;
		}

		// a prefab's JSON alone (a .prefab file under Resources)
		internal static GameObject Prefab(byte[] data)
		{
			using (JsonDocument doc = JsonDocument.Parse(data)) return Prefab(doc.RootElement, null);
		}

		private static GameObject Prefab(JsonElement e, Transform parent)
		{
			GameObject go = new GameObject(Text(e, "name") ?? "GameObject", true);
			Transform t = go.transform;
			if ((object)parent != null) t.SetParent(parent, false);
			JsonElement v;
			if (e.TryGetProperty("position", out v)) t.localPosition = Vector(v);
			if (e.TryGetProperty("rotation", out v)) t.localRotation = Quaternion.Euler(Vector(v));
			if (e.TryGetProperty("scale", out v)) t.localScale = Vector(v);
			if (e.TryGetProperty("components", out v))
			{
				foreach (JsonElement c in v.EnumerateArray())
				{
					Type ct = ComponentType(c.GetString());
					if (ct == null) throw new FormatException("AssetBundle: no component class '" + c.GetString() + "'.");
					if (ct != typeof(Transform)) go.AddComponent(ct);
				}
			}
			if (e.TryGetProperty("material", out v)) go.GetComponent<Renderer>().sharedMaterial = new Material(Shader.Find(v.GetString()));
			if (e.TryGetProperty("mesh", out v)) go.GetComponent<MeshFilter>().sharedMesh = new Mesh();
			if (e.TryGetProperty("children", out v))
			{
				foreach (JsonElement c in v.EnumerateArray()) Prefab(c, t);
			}
			return go;
		}

		// an engine class, else a game class, by full or simple name
		private static Type ComponentType(string name)
		{
			Type t = typeof(Component).Assembly.GetType("UnityEngine." + name) ?? typeof(Component).Assembly.GetType(name);
			if (t != null) return t;
			foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				t = a.GetType(name);
				if (t != null && typeof(Component).IsAssignableFrom(t)) return t;
				Type[] types;
				try
				{
					types = a.GetTypes();
				}
				catch (System.Reflection.ReflectionTypeLoadException ex)
				{
					types = Array.FindAll(ex.Types, x => x != null);
				}
				foreach (Type x in types)
				{
					if (x.Name == name && typeof(Component).IsAssignableFrom(x)) return x;
				}
			}
			return null;
		}

		private static Vector3 Vector(JsonElement v)
		{
			return new Vector3(v[0].GetSingle(), v[1].GetSingle(), v[2].GetSingle());
		}

		private static string Text(JsonElement e, string property)
		{
			JsonElement v;
			return e.TryGetProperty(property, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
		}

		private static double Number(JsonElement e, string property, double fallback)
		{
			JsonElement v;
			return e.TryGetProperty(property, out v) && v.ValueKind == JsonValueKind.Number ? v.GetDouble() : fallback;
		}
	}
}
