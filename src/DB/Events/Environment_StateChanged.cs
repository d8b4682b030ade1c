/*
 * Two environment event payloads. Environment_StateChanged reports an environment together with
 * its Environment_State. Environment_Transition carries the from and to environments and lets a
 * handler redirect the move: ReplaceTagretEnvironment or InsertEnvironment cancels the event and
 * records another environment in replaced. removeTarget tells a replacement (original target
 * dropped) from an insertion (target kept).
 */
using UnityEngine;
using LanteTra;

namespace DB.Events
{
    public class Environment_StateChanged : Event
    {
        public readonly Environment environment;
        public readonly Environment_State state;

        public Environment_StateChanged(Environment environment, Environment_State state)
        {
            this.environment = environment;
            this.state = state;
        }
    }
    /// <summary>
    /// Класс описывающий событие перехода состояния вокружения
    /// </summary>
    public class Environment_Transition : Event
    {
        public readonly Environment from;
        public readonly Environment to;

        private Environment _replaced;
        private bool _removeTarget;

        public Environment_Transition(Environment from, Environment to)
        {
            this.from = from;
            this.to = to;
        }

        /// <summary>
        /// Возвращает окружение которое должно быть помещено в очередь перехода
        /// </summary>
        public Environment replaced { get { return _replaced; } }
        /// <summary>
        /// True after ReplaceTagretEnvironment, false after InsertEnvironment, and false if neither
        /// has run.
        /// </summary>
        public bool removeTarget { get { return _removeTarget; } }

        /// <summary>
        /// Заменяет целевое окружение другим окружением.
        /// </summary>
        public void ReplaceTagretEnvironment(Environment replace)
        {
            // Only the first redirect wins: once the event is canceled, by either method or a
            // direct Cancel, later calls leave replaced and removeTarget unchanged.
            if (canceled)
                return;
            Cancel();

            _replaced = replace;
            _removeTarget = true;
        }
        /// <summary>
        /// Вставляет окружение между текущим окружение и целевым
        /// </summary>
        public void InsertEnvironment(Environment inserted)
        {
            if (canceled)
                return;

            // A null insertion is reported as an error and ignored, and the event stays
            // uncanceled.
            if(inserted == null)
            {
                LanteTra.Develop.DevTools.Report("Try insert empty environment", string.Empty, LanteTra.Develop.ReportLevel.error);
                return;
            }
            
            // Cancel runs before the fields are set, so the canceled check above blocks any later
            // redirect.
            Cancel();
            _replaced = inserted;
            _removeTarget = false;
        }
    }
}
