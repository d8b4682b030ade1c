/*
 * Drives time-based animation of an element. Init binds an Animation to its target and passes the
 * target to every keyframe. Each Update call then adds elapsed time, turns it into a fraction of
 * the duration and optionally reshapes that fraction with an AnimationCurve. Each KeyFrame
 * subclass receives the fraction and applies it. Once the fraction reaches 1, complited is set and
 * the callback runs at the end of that same Update.
 */
using UnityEngine;
using System;

namespace LanteTra.UI
{
    public class Animation
    {
        KeyFrame[] keys;
        float duration;
        float progress = 0;
        Element target;

        System.Action compliteCallback;

        internal bool complited;
        public Animation next;
        AnimationCurve curve;

        public Animation(float duration, AnimationCurve curve, System.Action compliteCallback, params KeyFrame[] keys)
        {
            this.keys = keys;
            this.duration = duration;
            this.progress = 0;
            this.curve = curve;
            this.compliteCallback = compliteCallback;
        }

        public Animation(float duraton, params KeyFrame[] keys)
            : this(duraton, null, null, keys)
        {

        }

        internal void Init(Element target)
        {
            this.target = target;
            for (var i = 0; i < keys.Length; i++)
            {
                keys[i].Init(target);
            }
        }

        public void Update(float deltaTime)
        {
            progress += deltaTime;
            // For example, with duration 2, updates of 0.5 and then 1.0 give p = 0.75. Any time
            // past the duration is clamped to p = 1 before the curve is applied, so the keyframes
            // always get the curve's end value last.
            var p = progress / duration;
            if (p >= 1f)
            {
                p = 1;
                complited = true;
            }

            if (curve != null) p = curve.Evaluate(p);

            for (var i = 0; i < keys.Length; i++)
            {
                keys[i].Update(p);
            }
            
            if (complited && compliteCallback != null)
                compliteCallback();
        }
    }

    public abstract class KeyFrame
    {
        internal Element target;
        public abstract void Update(float progress);

        protected KeyFrame()
        {
        }

        internal virtual void Init(Element target)
        {
            this.target = target;
        }
    }
}
