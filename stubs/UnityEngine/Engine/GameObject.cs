// Stand-in for the Unity engine: GameObject, a named holder of components with a place in the scene hierarchy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		// every game object of the scene (not prefabs loaded as assets), in creation order
		internal static readonly List<GameObject> scene = new List<GameObject>();

		internal readonly List<Component> components = new List<Component>();
		internal bool isAsset;
		internal bool keepOnLoad;
		private bool _activeSelf = true;
		private Transform _transform;

		/// <summary>
		/// A plain field that takes any int here, while Unity's layer property only accepts layers
		/// 0 to 31 and reports an error otherwise.
		/// </summary>
		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components) AddComponent(t);
		}

		// a prefab asset: not in the scene, no messages until it is instantiated
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			isAsset = asset;
			_transform = new Transform();
			_transform.gameObject = this;
			components.Add(_transform);
			if (!asset) scene.Add(this);
		}

		public Transform transform
		{
			get { return _transform; }
		}

		public bool activeSelf
		{
			get { return _activeSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (isAsset || destroyed) return false;
				for (Transform t = _transform; (object)t != null; t = t.parent)
				{
					if (!t.gameObject._activeSelf) return false;
				}
				return true;
			}
		}

		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			List<Behaviour> before = ActiveBehaviours();
			_activeSelf = value;
			SwitchBehaviours(before, ActiveBehaviours());
		}

		// the behaviours that stopped being live are disabled, the ones that became live enabled
		internal static void SwitchBehaviours(List<Behaviour> before, List<Behaviour> after)
		{
			foreach (Behaviour b in before)
			{
				if (!after.Contains(b)) b.Disabled();
			}
			foreach (Behaviour b in after)
			{
				if (!before.Contains(b)) b.Enabled();
			}
		}

		// the enabled behaviours of this object and its children that are now live
		internal List<Behaviour> ActiveBehaviours()
		{
			List<Behaviour> list = new List<Behaviour>();
			foreach (Behaviour b in GetComponentsInChildren<Behaviour>(false))
			{
				if (b.enabled) list.Add(b);
			}
			return list;
		}

		/// <summary>
		/// Compares the two strings as they are, while Unity reports an error when the tag is not
		/// defined in the project's tag list.
		/// </summary>
		public bool CompareTag(string tag)
		{
			return this.tag == tag;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			// Throws here, while Unity logs that the object already has a Transform and returns
			// null.
			if (componentType == typeof(Transform)) throw new ArgumentException("A game object has only one Transform.");
			foreach (RequireComponent need in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(need.requiredType) == null) AddComponent(need.requiredType);
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.gameObject = this;
			components.Add(c);
			Behaviour b = c as Behaviour;
			if ((object)b != null && activeInHierarchy) b.Enabled();
			return c;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		internal Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in components)
			{
				if (!c.destroyed && c is T) list.Add((T)(object)c);
			}
			return list.ToArray();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		/// <summary>
		/// Internal here, while Unity's overload taking includeInactive is public.
		/// </summary>
		internal T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}

		private static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			list.AddRange(go.GetComponents<T>());
			foreach (Transform child in go.transform.children.ToArray())
			{
				Collect(child.gameObject, includeInactive, list);
			}
		}

		// the active game object with this name, or with this path of names from a root ("a/b/c")
		public static GameObject Find(string name)
		{
			if (name.IndexOf('/') >= 0)
			{
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string rootName = slash < 0 ? path : path.Substring(0, slash);
				foreach (GameObject go in scene.ToArray())
				{
					if ((object)go.transform.parent != null || go.name != rootName || !go.activeInHierarchy) continue;
					Transform t = slash < 0 ? go.transform : go.transform.Find(path.Substring(slash + 1));
					if ((object)t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			foreach (GameObject go in scene.ToArray())
			{
				if (go.name == name && go.activeInHierarchy) return go;
			}
			return null;
		}

		internal override Object CloneObject()
		{
			GameObject copy = CopyTree(this, null);
			copy.WakeTree();
			return copy;
		}

		// a scene copy of the object, its components and its children
		private static GameObject CopyTree(GameObject original, Transform parent)
		{
			GameObject copy = new GameObject(original.name, false);
			copy.layer = original.layer;
			copy.tag = original.tag;
			copy._activeSelf = original._activeSelf;
			Transform t = copy.transform;
			t.CopyLocal(original.transform);
			if ((object)parent != null) t.SetParent(parent, false);
			foreach (Component c in original.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component cc = c.CopyFor(copy);
				copy.components.Add(cc);
			}
			foreach (Transform child in original.transform.children)
			{
				CopyTree(child.gameObject, t);
			}
			return copy;
		}

		// the behaviours of a fresh copy wake as if added now
		private void WakeTree()
		{
			foreach (Behaviour b in ActiveBehaviours()) b.Enabled();
		}

		internal override void DestroyNow()
		{
			if (destroyed) return;
			foreach (Transform child in transform.children.ToArray())
			{
				child.gameObject.DestroyNow();
			}
			foreach (Component c in components.ToArray())
			{
				if (!(c is Transform)) c.DestroyNow();
			}
			Transform parent = transform.parent;
			if ((object)parent != null) parent.children.Remove(transform);
			scene.Remove(this);
			transform.destroyed = true;
			destroyed = true;
		}
	}
}
