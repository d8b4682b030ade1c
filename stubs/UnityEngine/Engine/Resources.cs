// Stand-in for the Unity engine: Resources and TextAsset. Resources.Load reads the folder Assets/Resources
// (StandInSettings.resourcesFolder, setting GAME_RESOURCES). A path names a file without its extension
// ("local/en/gui/x" is local/en/gui/x.txt, .json, .bytes...). Text files become TextAssets, PNG images
// Texture2Ds with their pixels; a .prefab file holding a prefab's JSON as in a bundle (AssetBundle) that
// hierarchy; other images, sounds, materials, meshes, models and empty prefabs become blank objects of their
// kind named after the file. No file, or none of the kind asked, gives null, as in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		private readonly byte[] _bytes;

		internal TextAsset(string text)
		{
			_bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
		}

		internal TextAsset(byte[] bytes)
		{
			_bytes = bytes;
		}

		// the bytes read as UTF-8 (a leading byte-order mark dropped)
		public string text
		{
			get
			{
				string s = Encoding.UTF8.GetString(_bytes);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}

		public byte[] bytes
		{
			get { return (byte[])_bytes.Clone(); }
		}

	}

	public static class Resources
	{
		private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			string root = StandInSettings.resourcesFolder;
			if (root == null || path == null) return null;
			string relative = path.Replace('\\', '/').Trim('/');
			int slash = relative.LastIndexOf('/');
			string folder = Path.Combine(root, slash < 0 ? string.Empty : relative.Substring(0, slash));
			string name = slash < 0 ? relative : relative.Substring(slash + 1);
			if (!Directory.Exists(folder)) return null;
			foreach (StringComparison comparison in new StringComparison[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
			{
				foreach (string file in Files(folder, SearchOption.TopDirectoryOnly))
				{
					if (!string.Equals(Path.GetFileNameWithoutExtension(file), name, comparison)) continue;
					Object asset = FromFile(file, systemTypeInstance);
					if ((object)asset != null) return asset;
				}
			}
			return null;
		}

		// every asset of the kind in the folder and the folders under it
		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> list = new List<T>();
			string root = StandInSettings.resourcesFolder;
			if (root == null) return list.ToArray();
			string folder = Path.Combine(root, (path ?? string.Empty).Replace('\\', '/').Trim('/'));
			if (!Directory.Exists(folder)) return list.ToArray();
			foreach (string file in Files(folder, SearchOption.AllDirectories))
			{
				T asset = FromFile(file, typeof(T)) as T;
				if ((object)asset != null) list.Add(asset);
			}
			return list.ToArray();
		}

		// the asset is read again from its file the next time it is loaded
		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (KeyValuePair<string, Object> pair in new List<KeyValuePair<string, Object>>(loaded))
			{
				if ((object)pair.Value == (object)assetToUnload) loaded.Remove(pair.Key);
			}
		}

		public static void UnloadUnusedAssets()
		{
			loaded.Clear();
		}

		private static List<string> Files(string folder, SearchOption option)
		{
			List<string> files = new List<string>();
			foreach (string f in Directory.GetFiles(folder, "*", option))
			{
				if (!f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) files.Add(f);
			}
			files.Sort(StringComparer.Ordinal);
			return files;
		}

		// the same object for the same file and kind until it is unloaded
		private static Object FromFile(string file, Type type)
		{
			string key = file + "|" + type.FullName;
			Object asset;
			if (loaded.TryGetValue(key, out asset)) return asset;
			asset = AssetFiles.Read(file, type);
			if ((object)asset != null) loaded[key] = asset;
			return asset;
		}
	}

	// makes an asset of a file by its extension; the kinds a file can be, the first its own
	internal static class AssetFiles
	{
		private static readonly Dictionary<string, Type[]> kinds = new Dictionary<string, Type[]>(StringComparer.OrdinalIgnoreCase)
		{
			{ ".txt", new Type[] { typeof(TextAsset) } },
			{ ".json", new Type[] { typeof(TextAsset) } },
			{ ".bytes", new Type[] { typeof(TextAsset) } },
			{ ".xml", new Type[] { typeof(TextAsset) } },
			{ ".csv", new Type[] { typeof(TextAsset) } },
			{ ".html", new Type[] { typeof(TextAsset) } },
			{ ".htm", new Type[] { typeof(TextAsset) } },
			{ ".yaml", new Type[] { typeof(TextAsset) } },
			{ ".fnt", new Type[] { typeof(TextAsset) } },
			{ ".png", new Type[] { typeof(Texture2D) } },
			{ ".jpg", new Type[] { typeof(Texture2D) } },
			{ ".jpeg", new Type[] { typeof(Texture2D) } },
			{ ".tga", new Type[] { typeof(Texture2D) } },
			{ ".psd", new Type[] { typeof(Texture2D) } },
			{ ".bmp", new Type[] { typeof(Texture2D) } },
			{ ".gif", new Type[] { typeof(Texture2D) } },
			{ ".tif", new Type[] { typeof(Texture2D) } },
			{ ".exr", new Type[] { typeof(Texture2D) } },
			{ ".wav", new Type[] { typeof(AudioClip) } },
			{ ".mp3", new Type[] { typeof(AudioClip) } },
			{ ".ogg", new Type[] { typeof(AudioClip) } },
			{ ".aif", new Type[] { typeof(AudioClip) } },
			{ ".aiff", new Type[] { typeof(AudioClip) } },
			{ ".mat", new Type[] { typeof(Material) } },
			{ ".shader", new Type[] { typeof(Shader) } },
			{ ".prefab", new Type[] { typeof(GameObject) } },
			{ ".fbx", new Type[] { typeof(GameObject), typeof(Mesh) } },
			{ ".obj", new Type[] { typeof(GameObject), typeof(Mesh) } },
			{ ".dae", new Type[] { typeof(GameObject), typeof(Mesh) } },
			{ ".blend", new Type[] { typeof(GameObject), typeof(Mesh) } },
			{ ".asset", new Type[] { typeof(Mesh) } },
			{ ".mesh", new Type[] { typeof(Mesh) } }
		};

		// null when the file can't be an asset of the kind asked
		internal static Object Read(string file, Type wanted)
		{
			Type[] types;
			if (!kinds.TryGetValue(Path.GetExtension(file), out types)) return null;
			foreach (Type t in types)
			{
				if (wanted.IsAssignableFrom(t)) return Make(t, Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
			}
			return null;
		}

		// an asset of the kind from its data (text, PNG pixels, WAV length; other kinds blank)
		internal static Object Make(Type type, string name, byte[] data)
		{
			Object asset;
			if (type == typeof(TextAsset))
			{
				asset = new TextAsset(data);
			}
			else if (type == typeof(Texture2D))
			{
				Texture2D texture = new Texture2D(1, 1);
				texture.LoadImage(data);
				asset = texture;
			}
			else if (type == typeof(AudioClip))
			{
				AudioClip clip = new AudioClip();
				clip._length = WavLength(data);
				asset = clip;
			}
			else if (type == typeof(Material))
			{
				asset = new Material(Shader.Find("Standard"));
			}
			else if (type == typeof(Shader))
			{
				return Shader.Find(name);
			}
			else if (type == typeof(GameObject))
			{
				asset = data.Length > 0 ? AssetBundle.Prefab(data) : new GameObject(name, true);
			}
			else if (type == typeof(Mesh))
			{
				asset = new Mesh();
			}
			else
			{
				return null;
			}
			asset.name = name;
			return asset;
		}

		// seconds of sound in a WAV file; 0 for other data
		private static float WavLength(byte[] d)
		{
			if (d == null || d.Length < 12 || Encoding.ASCII.GetString(d, 0, 4) != "RIFF" || Encoding.ASCII.GetString(d, 8, 4) != "WAVE") return 0f;
			int byteRate = 0;
			int p = 12;
			while (p + 8 <= d.Length)
			{
				string id = Encoding.ASCII.GetString(d, p, 4);
				int size = BitConverter.ToInt32(d, p + 4);
				if (id == "fmt " && p + 20 <= d.Length) byteRate = BitConverter.ToInt32(d, p + 16);
				if (id == "data") return byteRate > 0 ? (float)size / byteRate : 0f;
				p += 8 + size + (size & 1);
			}
			return 0f;
		}
	}
}
