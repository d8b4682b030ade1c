/*
 * Race statistics holder. Save writes a nested common object with distance, wheelly, win, lose and
 * best values. Load and BindEvents have empty bodies and nothing here assigns the properties, so
 * every value stays at its default.
 */
using System.Collections.Generic;
using System.Text;


namespace DB.Progress.Statistic
{
    public class Races
    {
        public int common_distance { get; private set; }
        public int common_wheely { get; private set; }
        public int common_win { get; private set; }
        public int common_lose { get; private set; }
        public float common_best { get; private set; }
        public int race_random { get; private set; }

        
        public void Load(Dictionary<string, object> json)
        {
        }

        public void Save(StringBuilder stream)
        {
            // With default values this writes
            // "common":{"dist":0,"wheelly":0,"win":0,"lose":0,"best":0}. Statistics.Save supplies
            // the enclosing braces.
            stream.Append("\"common\":{");
            stream.Append("\"dist\":").Append(common_distance);
            stream.Append(",\"wheelly\":").Append(common_wheely);
            stream.Append(",\"win\":").Append(common_win);
            stream.Append(",\"lose\":").Append(common_lose);
            stream.Append(",\"best\":").Append(common_best);
            stream.Append('}');
        }

        public void BindEvents()
        {
        }
    }
}
