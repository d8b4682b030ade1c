/*
 * Wraps callbacks as IUpdatableObject entries in the Application update list. UpdatableObject runs
 * its callback in the before-update pass, UpdatableObject_After runs it in the after-update pass,
 * and ProgressRoutine reports normalized progress from 0 to 1. Each is added with Enable or Start
 * and taken out with Disable, Stop or its own timeout; when it expires on its own, it raises
 * onComplited.
 */
using System;
using LanteTra.Tools.Unity;
using UnityEngine;

namespace LanteTra
{
    public class UpdatableObject : IUpdatableObject
    {

        Action<float> callback;
        bool removable;
        float duration;

        public Action onComplited;

        /// <summary>
        /// Creates a sheduled action,that called in every Update cycle (in BEFORE_UPDATE event)
        /// </summary>
        /// <param name="action">action,that will be called in every frame</param>
        /// <param name="duration">Execute time in seconds or -1(infinity)</param>
        public UpdatableObject(Action<float> action, float duration = -1)
        {
            callback = action;
            // Any duration of 0 or less, not only -1, means the callback runs until Disable is
            // called.
            removable = duration > 0;
            this.duration = duration;
        }

        public UpdatableObject Enable()
        {
            Application.RegisterUpdatableObject(this);
            return this;
        }

        public UpdatableObject Disable()
        {
            Application.RemoveUpdatableObject(this);
            return this;
        }

        #region implementation IUpdatableObject

        public void BeforeUpdate(float deltaTime)
        {
            // The callback runs before the countdown, so it also runs on the expiring frame.
            // Example: duration 0.5 with 0.2 s frames counts down to 0.3, 0.1 and -0.1, calling
            // back three times.
            callback(deltaTime);

            if (removable)
            {
                duration -= deltaTime;

                if (duration <= 0)
                {
                    // The object is unregistered before onComplited runs.
                    Application.RemoveUpdatableObject(this);
                    if (onComplited != null)
                        onComplited();
                     
                }
            }
        }

        public void AfterUpdate(float deltaTime)
        {
        }

        #endregion
    }

    public class UpdatableObject_After : IUpdatableObject
    {

        Action<float> callback;
        bool removable;
        float duration;

        public Action onComplited;

        /// <summary>
        /// Creates a sheduled action,that called in every Update cycle (in AFTER_UPDATE event)
        /// </summary>
        /// <param name="action">action,that will be called in every frame</param>
        /// <param name="duration">Execute time in seconds or -1(infinity)</param>
        public UpdatableObject_After(Action<float> action, float duration = -1)
        {
            callback = action;
            // Same rule as UpdatableObject: only a positive duration expires.
            removable = duration > 0;
            this.duration = duration;
        }

        public UpdatableObject_After Enable()
        {
            Application.RegisterUpdatableObject(this);
            return this;
        }

        public UpdatableObject_After Disable()
        {
            Application.RemoveUpdatableObject(this);
            return this;
        }

        #region implementation IUpdatableObject

        public void BeforeUpdate(float deltaTime)
        {
        }

        public void AfterUpdate(float deltaTime)
        {
            // Mirrors UpdatableObject.BeforeUpdate, but runs in the after-update pass.
            callback(deltaTime);

            if (removable)
            {
                duration -= deltaTime;

                if (duration <= 0)
                {
                    Application.RemoveUpdatableObject(this);
                    if (onComplited != null)
                        onComplited();
                }
            }
        }
        #endregion
    }

    public class ProgressRoutine : IUpdatableObject
    {

        Action<float> callback;
        /// <summary>
        /// progress holds elapsed seconds, not the 0 to 1 value passed to the callback.
        /// </summary>
        float progress, duration;

        public Action onComplited;

        /// <param name="action">Action to call in which the parameter will be progress of routine</param>
        /// <param name="duration">Completing Routine in seconds</param>
        public ProgressRoutine(Action<float> action, float duration)
        {
            callback = action;
            progress = 0; 
            this.duration = duration;
        }

        /// <summary>
        /// progress is not reset here, so calling Start after Stop resumes from the elapsed time.
        /// </summary>
        public ProgressRoutine Start()
        {
            Application.RegisterUpdatableObject(this);
            return this;
        }

        public ProgressRoutine Stop()
        {
            Application.RemoveUpdatableObject(this);
            return this;
        }

        #region implementation IUpdatableObject

        public void BeforeUpdate(float deltaTime)
        {
            progress += deltaTime;
            // Example: with duration 2 and 0.5 s elapsed, the callback gets 0.25. A zero duration
            // divides to infinity and completes on the first frame; a negative one never reaches
            // 1.
            var p = progress / duration;
            if (p >= 1)
            {
                // The last call always receives exactly 1, even when elapsed time overshoots the
                // duration.
                callback(1);
                Application.RemoveUpdatableObject(this);
                if (onComplited != null)
                    onComplited();
            }
            else
            {
                callback(p);
            }
        }

        public void AfterUpdate(float deltaTime)
        {
        }

        #endregion
    }
}
