// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour, the parts a game object is made of.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform
		{
			get { return (object)gameObject == null ? null : gameObject.transform; }
		}

		internal override string GetName()
		{
			return (object)gameObject == null ? base.GetName() : gameObject.name;
		}

		internal override void SetName(string value)
		{
			if ((object)gameObject == null) base.SetName(value);
			else gameObject.name = value;
		}

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		// a copy of this component for a copied game object; kinds holding arrays copy them too
		internal virtual Component CopyFor(GameObject owner)
		{
			Component c = (Component)MemberwiseClone();
			c.destroyed = false;
			c.gameObject = owner;
			return c;
		}

		// Instantiate of a component copies its whole game object, as in Unity
		internal override Object CloneObject()
		{
			GameObject go = (GameObject)gameObject.CloneObject();
			int index = gameObject.components.IndexOf(this);
			return go.components[index];
		}

		internal override void DestroyNow()
		{
			if (destroyed) return;
			if ((object)gameObject != null) gameObject.components.Remove(this);
			destroyed = true;
		}
	}

	public class Behaviour : Component
	{
		private bool _enabled = true;
		// Awake was sent; the behaviour is live (OnEnable sent, OnDisable not yet)
		internal bool awoken;
		internal bool live;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if ((object)gameObject == null || !gameObject.activeInHierarchy) return;
				if (value) Enabled();
				else Disabled();
			}
		}

		public bool isActiveAndEnabled
		{
			get { return _enabled && !destroyed && (object)gameObject != null && gameObject.activeInHierarchy; }
		}

		// the behaviour became live: enabled on an active object
		internal virtual void Enabled()
		{
			live = true;
		}

		internal virtual void Disabled()
		{
			live = false;
		}

		internal override Component CopyFor(GameObject owner)
		{
			Behaviour b = (Behaviour)base.CopyFor(owner);
			b.awoken = false;
			b.live = false;
			return b;
		}

		internal override void DestroyNow()
		{
			if (destroyed) return;
			if (live) Disabled();
			base.DestroyNow();
		}
	}

	// a script: the frame loop (Player) sends it the messages its class defines
	public class MonoBehaviour : Behaviour
	{
		// every script added, in order; the frame loop walks it
		internal static readonly List<MonoBehaviour> all = new List<MonoBehaviour>();
		internal bool started;

		internal override void Enabled()
		{
			base.Enabled();
			if (!all.Contains(this)) all.Add(this);
			if (!awoken)
			{
				awoken = true;
				Messages.Send(this, "Awake");
			}
			Messages.Send(this, "OnEnable");
		}

		internal override void Disabled()
		{
			base.Disabled();
			Messages.Send(this, "OnDisable");
		}

		internal override Component CopyFor(GameObject owner)
		{
			MonoBehaviour m = (MonoBehaviour)base.CopyFor(owner);
			m.started = false;
			return m;
		}

		internal override void DestroyNow()
		{
			if (destroyed) return;
			if (live) Disabled();
			if (awoken) Messages.Send(this, "OnDestroy");
			all.Remove(this);
			base.DestroyNow();
		}
	}
}
