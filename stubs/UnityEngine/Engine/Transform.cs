// Stand-in for the Unity engine: Transform, an object's place (position, rotation, scale) under its parent.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	// enumerates its children
	public class Transform : Component, IEnumerable
	{
		private Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();
		private Vector3 _localPosition = Vector3.zero;
		private Quaternion _localRotation = Quaternion.identity;
		private Vector3 _localScale = Vector3.one;

		// made only by its game object
		internal Transform()
		{
		}

		public Transform parent
		{
			get { return _parent; }
			set { SetParent(value, true); }
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public Vector3 localPosition
		{
			get { return _localPosition; }
			set { _localPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return _localRotation; }
			set { _localRotation = value; }
		}

		public Vector3 localScale
		{
			get { return _localScale; }
			set { _localScale = value; }
		}

		public Vector3 position
		{
			get { return (object)_parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
			set { _localPosition = (object)_parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)_parent == null ? _localRotation : _parent.rotation * _localRotation; }
			set { _localRotation = (object)_parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(_localPosition, _localRotation, _localScale);
				return (object)_parent == null ? local : _parent.localToWorldMatrix * local;
			}
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get { return localToWorldMatrix.inverse; }
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		// worldPositionStays keeps the world place, else the local values are kept
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if ((object)parent == (object)_parent) return;
			for (Transform p = parent; (object)p != null; p = p._parent)
			{
				if ((object)p == this) throw new InvalidOperationException("A transform can't become a child of its own child.");
			}
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			List<Behaviour> before = gameObject.ActiveBehaviours();
			if ((object)_parent != null) _parent.children.Remove(this);
			_parent = parent;
			if ((object)parent != null) parent.children.Add(this);
			if (worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
			}
			// moving under an inactive parent (or out of one) switches the scripts off (or on)
			GameObject.SwitchBehaviours(before, gameObject.ActiveBehaviours());
		}

		/// <summary>
		/// An index outside 0..childCount-1 throws ArgumentOutOfRangeException from the list in
		/// this stub, where Unity throws a UnityException saying the child is out of bounds.
		/// </summary>
		public Transform GetChild(int index)
		{
			return children[index];
		}

		// the child with this name, or the descendant with this path of names ("a/b")
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform found = null;
				foreach (Transform child in t.children)
				{
					if (child.name == part)
					{
						found = child;
						break;
					}
				}
				if ((object)found == null) return null;
				t = found;
			}
			return t;
		}

		/// <summary>
		/// The loop here walks a copy of the child list taken at the call, so children added,
		/// removed or moved during it don't change what is visited; Unity's enumerator reads the
		/// live children by index instead.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 p = _localPosition + _localRotation * Scale(_localScale, position);
			return (object)_parent == null ? p : _parent.TransformPoint(p);
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = (object)_parent == null ? position : _parent.InverseTransformPoint(position);
			p = Quaternion.Inverse(_localRotation) * (p - _localPosition);
			return new Vector3(Divide(p.x, _localScale.x), Divide(p.y, _localScale.y), Divide(p.z, _localScale.z));
		}

		private static Vector3 Scale(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		private static float Divide(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}

		internal void CopyLocal(Transform other)
		{
			_localPosition = other._localPosition;
			_localRotation = other._localRotation;
			_localScale = other._localScale;
		}

		internal override Component CopyFor(GameObject owner)
		{
			throw new InvalidOperationException("A transform is copied with its game object.");
		}

		// a transform goes with its game object
		internal override void DestroyNow()
		{
			gameObject.DestroyNow();
		}
	}
}
