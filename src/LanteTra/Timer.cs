/*
 * Polled timers: each new Timer claims a slot in a fixed static table of 70, and the static Update
 * fires every due, unpaused timer. Timing uses real time since startup, so time scaling does not
 * affect it. One-shot timers free their slot after firing, and repeating ones stay until Remove.
 * Each timer records an owning Environment, so groups can be paused, resumed or removed together,
 * and current exposes the firing timer to its own action.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using LanteTra.Develop;

namespace LanteTra
{
    public class Timer
    {
        static Timer[] activeTimers;

        /// <summary>
        /// Real time of the last fire or of creation; the timer is due once more than delay seconds
        /// have passed since then.
        /// </summary>
        float lastAction;
        public float delay;
        public bool repeat;

        Action action;

        Environment ownerEnvironment;
        int slot;
        string comment;
        bool freeze;

        float freezeTime;
        bool removed;

        public static Timer current; //Указывает на исполняющийся таймер (см Timer.update())

        static Timer()
        {
            activeTimers = new Timer[70]; //Макс число одновременных таймеров
        }

        public Timer(float delay, Action action, string name = null, bool rep = false, Environment ownerEnv = null)
        {
            this.action = action;
            this.delay = delay;
            this.comment = name ?? "no name";
            this.repeat = rep;

            freeze = false;
            this.lastAction = Time.realtimeSinceStartup;

            // Without an explicit owner, the timer belongs to whatever Environment.current is at
            // construction.
            if (ownerEnv == null)
                ownerEnv = Environment.current;

            ownerEnvironment = ownerEnv;
            slot = -1;
            removed = false;

            for (int i = 0; i < activeTimers.Length; i++)
            {
                if (activeTimers[i] == null)
                {
                    activeTimers[i] = this;
                    slot = i;
                    break;
                }
            }

            // When all 70 slots are taken, the timer keeps slot -1 and Update never reaches it.
            if (slot == -1)
                Debug.LogWarning("Timers overflow");
        }

        public static void Update()
        {
            for (int i = 0; i < activeTimers.Length; i++)
            {
                Timer t = activeTimers[i];

                // Due test example: with delay 2 and lastAction 10, the timer fires on the first
                // Update after 12 s. lastAction is reset before the action runs, so a repeating
                // period counts from the fire time and includes any frame lateness.
                if (t != null && !t.freeze && t.lastAction < Time.realtimeSinceStartup - t.delay)
                {
                    t.lastAction = Time.realtimeSinceStartup;

                    try
                    {
                        if (t.action != null)
                        {
                            current = t;

                            t.action();
                        }

                        // A one-shot timer is removed after its action; if the action already
                        // removed it, Remove only logs a warning.
                        if (!t.repeat)
                            t.Remove();
                    }
                    catch(Exception exc)
                    {
                        // A throwing action is reported and logged as a metric, and its timer is
                        // removed even if it repeats, so one failure stops it.
                        DevTools.Report("Timer update exception. Timer" + t.comment + ".Message:" +
                            exc.Message, "Stack: " + exc.StackTrace, ReportLevel.error);
                        
                        Metrics.LogEvent("issue", 
                            new MetricEventParam("timer.exception", 
                            new MetricEventParam(t.comment, exc.Message)));

                        activeTimers[i].Remove();
                    }
                }
            }

            // current is null outside Update; TickImmediately does not set it.
            current = null;
        }

        /// <summary>
        /// Принуждает Update немедленно вызвать тик таймера
        /// </summary>
        public void ForcedTick()
        {
            // Backdating lastAction by just over delay makes the due test pass on the next Update,
            // unless the timer is paused.
            lastAction = Time.realtimeSinceStartup - delay - 0.0001f;
        }

        /// <summary>
        /// Исполняет тик таймера немедленно
        /// </summary>
        public void TickImmediately()
        {
            lastAction = Time.realtimeSinceStartup;
            // Runs the action outside Update, without setting current and without the exception
            // handling Update applies.
            action();

            if (!repeat)
                Remove();
        }

        /// <summary>
        /// Останавливает таймер (но не удаляет его)
        /// </summary>
        public void Pause()
        {
            freeze = true;
            freezeTime = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// Возобновляет остановленный таймер
        /// </summary>
        public void Resume()
        {
            freeze = false;
            // Shifting lastAction by the paused span keeps the remaining wait: after a 3 s pause,
            // the next fire moves 3 s later.
            lastAction += Time.realtimeSinceStartup - freezeTime;
        }

        /// <summary>
        /// Удаляет все таймеры
        /// </summary>
        public static void RemoveAll()
        {
            Debug.Log("Remove all timers");

            for (int i = 0; i < activeTimers.Length; i++)
                if (activeTimers[i] != null) activeTimers[i].Remove();
        }

        /// <summary>
        /// Удаляет все таймеры владельцем которых является данное окружение
        /// </summary>
        public static void RemoveByEnvironment(Environment env)
        {
            Debug.Log("Remove timers by Environment");

            for (int i = 0; i < activeTimers.Length; i++)
                if (activeTimers[i] != null && env.Equals(activeTimers[i].ownerEnvironment))
                {
                    Debug.Log("Removing " + activeTimers[i].comment);
                    activeTimers[i].Remove();
                }
        }

        public static void PauseByEnvironment(Environment env)
        {
            for (int i = 0; i < activeTimers.Length; i++)
                if (activeTimers[i] != null && env.Equals(activeTimers[i].ownerEnvironment))
                    activeTimers[i].Pause();
        }

        public static void ResumeByEnvironment(Environment env)
        {
            for (int i = 0; i < activeTimers.Length; i++)
                if (activeTimers[i] != null && env.Equals(activeTimers[i].ownerEnvironment))
                    activeTimers[i].Resume();
        }

        public void Remove()
        {
            // The removed flag makes a repeated call only log a warning; the freed slot goes to
            // the next new Timer.
            if (removed)
            {
                Debug.LogWarning("timer already removed. Name " + this.comment);
                return;
            }

            removed = true;
            activeTimers[slot] = null;
        }
    }
}
