/*
 * Chest statistics with persistence. Load reads the opened and win counters from the keys opn and
 * win, defaulting to 0. Save writes the same keys as bare JSON members, without braces, for the
 * caller to wrap.
 */
using System.Collections.Generic;
using System.Text;
using DB.Events;
using LanteTra.Common;

namespace DB.Progress.Statistic
{
    public class Chests
    {
        public int opened { get; private set; }
        public int win { get; private set; }
        
        public void Load(Dictionary<string, object> json)
        {
            opened = json.GetInt("opn", 0);
            win = json.GetInt("win", 0);
        }

        public void Save(StringBuilder stream)
        {
            stream.Append("\"opn\":").Append(opened);
            stream.Append(",\"win\":").Append(win);
        }

        public void BindEvents()
        {
        }
    }
}
