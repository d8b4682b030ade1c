/*
 * Holds per-finger touch data: current, start and drag-start positions, movement delta, tap count,
 * state and the element under the finger. Update raises onUpdate with this state. Ended raises
 * onEnded and then removes every subscriber from both events, so handlers last for one touch only.
 */
using UnityEngine;
using System;
using LanteTra.Develop;

namespace LanteTra.UI
{
    public class FingerTouchState
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 startPosition;
        public Vector2 dragStartPosition;
        public Vector2 deltaPosition;
        public int tapCount;
        public FingerState state;
        public Element topElement;

        public bool dragStarted;

        public FingerTouchState(int fingerId)
        {
            this.fingerId = fingerId;
            state = FingerState.inactive;
        }

        public Vector2 dragOffset
        {
            get
            {
                // Measured from dragStartPosition, not startPosition. A position of (120,80) with
                // a drag start of (100,50) gives (20,30).
                return position - dragStartPosition;
            }
        }

        public event System.Action<FingerTouchState> onUpdate;
        public event System.Action<FingerTouchState> onEnded;

        internal void Update()
        {
            if (onUpdate != null) onUpdate(this);
        }

        internal void Ended()
        {
            if (onEnded != null) onEnded(this);
            onEnded = null;
            onUpdate = null;
        }
    }
}
