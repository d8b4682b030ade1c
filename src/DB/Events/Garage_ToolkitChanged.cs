/*
 * Event payload carrying the garage Toolkit that changed.
 */
using UnityEngine;
using DB.GUI.Garage;

namespace DB.Events
{
    public class Garage_ToolkitChanged : Event
    {
        public readonly Toolkit toolkit;

        public Garage_ToolkitChanged(Toolkit toolkit)
        {
            this.toolkit = toolkit;
        }
    }
}
