/*
 * Event payload carrying the city map BeginRaceWindow instance that opened.
 */
using UnityEngine;
using DB.Activty;

namespace DB.Events
{
    public class MapView_RaceWindowOpened : Event
    {
        public readonly DB.GUI.CityMap.BeginRaceWindow window;

        public MapView_RaceWindowOpened(DB.GUI.CityMap.BeginRaceWindow window)
        {
            this.window = window;
        }
    }

}
