/*
 * Event payload carrying the ProgressFlag that changed.
 */
using UnityEngine;
using DB.Progress;

namespace DB.Events
{
    public class Common_ProgressChanged : Event
    {
        public readonly ProgressFlag flag;

        public Common_ProgressChanged(ProgressFlag flag)
        {
            this.flag = flag;
        }
    }
}
