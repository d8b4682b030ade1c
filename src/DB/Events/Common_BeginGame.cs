/*
 * Event with no data; only its type and the inherited cancel flag carry meaning.
 */
using UnityEngine;


namespace DB.Events
{
    public class Common_BeginGame : Event
    {
        public Common_BeginGame()
        {

        }
    }
}
