/*
 * Defines a base for element behaviours whose AddToElement overloads throw unless a subclass
 * overrides the one it uses. Also defines an Event object that carries a UI event's type, cursor
 * point, related elements and extra parameters, with flags for stopping propagation and cancelling
 * default handling.
 */
using UnityEngine;
using System;

namespace LanteTra.UI
{
	public class ElementBehaviour
	{
		public virtual void AddToElement(Element sender)
		{
			
			throw new Exception ("behaviour "+ToString()+" have not eimplementation of AddToElement(Element sender)");
		}
		public virtual void AddToElement(Element sender, object param)
		{
			
			throw new Exception ("behaviour "+ToString()+" have not eimplementation of AddToElement(Element sender, object param)");
		}
		public virtual void AddToElement(Element sender, Action action)
		{
			throw new Exception ("behaviour "+ToString()+" have not eimplementation of AddToElement(Element sender, Action action)");
		}
		public virtual void AddToElement(Element sender, Action action, object param)
		{
			throw new Exception ("behaviour "+ToString()+" have not eimplementation of AddToElement(Element sender, Action action)");
		}
		public virtual void RemoveFromElement(Element sender)
		{
		}
	}

	public class Event
	{
		EventType _eventType;
		public Vector2 relCursorPoint;

		public Element relatedTarget;
		public Element sourceElement;

		bool _stopDefault;
		bool _stopPropagation;
		public object addParams;

		public EventType eventType {
			get{ return _eventType;}
			// Setting a new type clears both flags, so one Event object can be reused across
			// dispatches without earlier stops carrying over.
			set{
				_eventType = value;
				_stopPropagation = _stopDefault = false;
			}
		}

		public void StopPropagation(){ _stopPropagation = true;}
		public void CanselDefault(){ _stopDefault = true;}

		public bool propagationStoped{get{ return _stopPropagation; }}
		public bool defaultCanceled{get{ return _stopDefault; }}

		/// <summary>
		/// Gives null when addParams is absent or is not a FingerTouchState.
		/// </summary>
		public FingerTouchState touchState{get{ return addParams as FingerTouchState;} }
	}
}
