/*
 * Event payload carrying the Region about to be shown on the map.
 */
using UnityEngine;
using DB.Activty;

namespace DB.Events
{
    public class MapView_RegionPrepareToShow : Event
    {
        public readonly Region region;

        public MapView_RegionPrepareToShow(Region region)
        {
            this.region = region;
        }
    }

}
