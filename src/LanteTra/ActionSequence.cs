using System;
using UnityEngine;
using System.Collections.Generic;

namespace LanteTra
{
	/// <summary>
	/// Выполняет очередь экшенов через заданное кол-во времени. 
	/// Не имеет детерминистического исполнения если задаётся время меньше чем FrameDeltaTime
	/// Требует вызывающего MonoBehaviour
	/// Может использоваться на выполнение бомбардировки
	/// </summary>
	public class ActionSequence:IUpdatableObject
	{
		/// <summary>
		/// Orders by delay only, for the sort in CalculateDeleys. List.Sort is unstable, so equal
		/// delays may swap.
		/// </summary>
		struct Element:IComparable<Element>
		{
			public float delay;
			public Action action;
			public Element(float d, Action a){
				delay=d;
				action=a;
			}
			
			#region IComparable[Element] implementation
			public int CompareTo (Element b)
			{
				return this.delay.CompareTo(b.delay);
			}
			#endregion
		}
		private List<Element> list;
		private float progress;
		private int index;
		
		public ActionSequence(int reservetCapacity=10, bool autoRemove = true)
		{
			list=new List<Element>(reservetCapacity);
			// Ticks from construction. With autoRemove, an empty sequence removes itself on the
			// next update, so add actions first.
			Application.RegisterUpdatableObject(this);
			this.autoRemove = autoRemove;
		}
		/// <summary>
		/// Добавляет экшн на определённую задержку
		/// </summary>
		/// <param name="delay">Задержка после выполнения прошлого экшна</param>
		/// <param name="action">экшн</param>
		public ActionSequence Add (float delay,Action action)
		{
			list.Add(new Element(delay,action));
			return this;
        }
        public ActionSequence Clear()
        {
            list.Clear();
            index = 0;
            return this;
        }
		
		/// <summary>
		/// Turns absolute times into gaps: 0.5, 1, 2 become 0.5, 0.5, 1. Walks backwards so each
		/// subtraction reads an untouched time.
		/// </summary>
		public ActionSequence CalculateDeleys()
		{
			list.Sort();
			int length = list.Count;
			for(int i=length-1;i>0;i--)
			{
				var elem=list[i];
				elem.delay-=list[i-1].delay;
				list[i]=elem;
			}
			return this;
		}
		/// <summary>
		/// Зеркально отображает действия (полезно для бомбардировки)
		/// </summary>
		public ActionSequence Reverse()
		{
			list.Reverse();
			return this;
		}
		/// <summary>
		/// Сразу выполняет все действия оставшиеся
		/// </summary>
		public void Complite()
		{
			if (removed)
				return;
			for(int i=index;i<list.Count;i++)
			{
				list[i].action();
			}
			Remove();
		}
        private bool autoRemove = false;
        private bool removed = false;
		#region IUpdatableObject implementation
		public void BeforeUpdate (float deltaTime)
		{
			if (list.Count <= index)
			{
				if (autoRemove)
					Remove();
				return;
			}
			Element current = list[index];
			// At most one action fires per update; leftover time carries over.
			progress += deltaTime;
			if(current.delay <= progress)
				{
					// Advanced before the call, so an action calling Complite does not run itself
					// again.
					index++;
					progress-=current.delay;
				current.action();
				}
		}
		
		public void AfterUpdate (float dT)
		{
		}
		#endregion
		
		public void Remove()
		{
			if (removed)
				return;
			removed = true;
			list.Clear();
			list = null;
            LanteTra.Application.RemoveUpdatableObject(this);
        }
	}
}
