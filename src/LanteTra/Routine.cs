/*
 * A node in a doubly linked list of per-frame callbacks; each runs until its callback asks to stop
 * or its duration runs out.
 */
using UnityEngine;
using System;

namespace LanteTra
{
    public class Routine
    {
        Routine parent;
        Routine child;

        Func<Routine, bool> routine; //Возвращает true если нужно начать удалять этот трюк

        float length; //Беск - если <0
        float _progress;
        bool _lastCall;

        /// <summary>
        /// A negative length becomes float.MaxValue, so the routine never ends by time.
        /// </summary>
        public Routine(Func<Routine, bool> routine, float length)
        {
            _progress = 0;
            this.length = length >= 0 ? length : float.MaxValue;
            this.routine = routine;
        }

        public float progress
        {
            get { return _progress; }
        }

        /// <summary>
        /// Progress as a fraction of length, e.g. 0.5 s into a 2 s routine gives 0.25; it stays
        /// near zero for endless routines.
        /// </summary>
        public float normalProgress
        {
            get { return _progress / length; }
        }

        public bool lastCall
        {
            get { return _lastCall; }
        }

        /// <summary>
        /// Inserts the new routine directly after this node, keeping the rest of the chain behind
        /// it.
        /// </summary>
        internal void Append(Routine routine)
        {
            Routine temp = child;

            child = routine;
            routine.parent = this;

            routine.child = temp;
            if (temp != null) temp.parent = routine;

        }

        internal Routine GetNext()
        {
            return child;
        }

        /// <summary>
        /// This needs a parent, so the first node of a chain must never remove itself. The removed
        /// node keeps its child link, so a caller walking with GetNext can still step past it.
        /// </summary>
        public void Remove()
        {
            parent.child = child;
            Debug.Log("Удаляем рутину");

            if (child != null)
                child.parent = parent;
        }

        public void Update()
        {
            _progress += Time.deltaTime;
            bool tempRemove = false;

            // On overrun, progress is clamped to length and the callback still runs once with
            // lastCall true before removal.
            if (_progress > length)
            {
                _progress = length;
                tempRemove = true;
                _lastCall = true;
            }

            if (routine(this) || tempRemove)
                Remove();
        }
    }
}
