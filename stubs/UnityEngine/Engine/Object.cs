// Stand-in for the Unity engine: Object, the base of every engine object (name, Destroy, Instantiate, the null test).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		private string _name;
		internal bool destroyed;

		// objects destroyed during a frame go at its end, as in Unity; outside a frame at once
		private static readonly List<Object> pendingDestroy = new List<Object>();

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		// a component's name is its game object's
		internal virtual string GetName()
		{
			return _name ?? string.Empty;
		}

		internal virtual void SetName(string value)
		{
			_name = value;
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = (object)x == null || x.destroyed;
			bool yNull = (object)y == null || y.destroyed;
			if (xNull || yNull) return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object exists)
		{
			return (object)exists != null && !exists.destroyed;
		}

		// as ==: an object is itself, and a destroyed one equals null
		public override bool Equals(object other)
		{
			if (ReferenceEquals(this, other)) return true;
			Object o = other as Object;
			if (other != null && (object)o == null) return false;
			return this == o;
		}

		public override int GetHashCode()
		{
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public static void Destroy(Object obj)
		{
			if ((object)obj == null || obj.destroyed) return;
			if (Player.inFrame)
			{
				if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
			}
			else
			{
				obj.DestroyNow();
			}
		}

		public static void DestroyImmediate(Object obj)
		{
			if ((object)obj == null || obj.destroyed) return;
			obj.DestroyNow();
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component) go = ((Component)target).gameObject;
			if ((object)go == null) return;
			// For a child this keeps its topmost parent, unlike Unity, which keeps only root game
			// objects and warns when given a child.
			Transform t = go.transform;
			while ((object)t.parent != null) t = t.parent;
			t.gameObject.keepOnLoad = true;
		}

		public static Object Instantiate(Object original)
		{
			if ((object)original == null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			Object copy = original.CloneObject();
			copy.name = original.name + "(Clone)";
			return copy;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object copy = Instantiate(original);
			Transform t = copy is GameObject ? ((GameObject)copy).transform : copy is Component ? ((Component)copy).transform : null;
			if ((object)t != null)
			{
				t.position = position;
				t.rotation = rotation;
			}
			return copy;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		// a copy of this object; kinds holding arrays or a hierarchy copy those too
		internal virtual Object CloneObject()
		{
			Object copy = (Object)MemberwiseClone();
			copy.destroyed = false;
			return copy;
		}

		// marks the object destroyed; kinds with parts or messages do more
		internal virtual void DestroyNow()
		{
			destroyed = true;
		}

		internal static void DestroyPending()
		{
			while (pendingDestroy.Count > 0)
			{
				Object[] batch = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in batch)
				{
					if (!o.destroyed) o.DestroyNow();
				}
			}
		}
	}
}
