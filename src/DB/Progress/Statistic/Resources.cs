/*
 * Resource and booster statistics. Load reads three nested objects, money, res and bst, and Save
 * writes them back in the same shape. After BindEvents, positive resource changes from chests and
 * race wins add to the earned total, and each booster use increments boosters_use. Both changes
 * are reported through Statistics.ValueChanged.
 */
using System.Collections.Generic;
using System.Text;
using DB.Events;
using LanteTra.Common;

namespace DB.Progress.Statistic
{
    public class Resources
    {
        public int silver_spend { get; private set; }
        public int reources_earn_all { get; private set; }
        public int boosters_use { get; private set; }
        
        public void Load(Dictionary<string, object> json)
        {

            Dictionary<string, object> money = json.GetJSON("money", 10);
            silver_spend = money.GetInt("s_sp", 0);

            Dictionary<string, object> res = json.GetJSON("res", 10);
            reources_earn_all = res.GetInt("all", 0);

            Dictionary<string, object> bst = json.GetJSON("bst", 10);
            boosters_use = bst.GetInt("use", 0);
        }

        public void Save(StringBuilder stream)
        {
            stream.Append("\"money\":{");
            stream.Append("\"s_sp\":").Append(silver_spend);
            stream.Append('}');
            stream.Append(",\"res\":{");
            stream.Append("\"all\":").Append(reources_earn_all);
            stream.Append('}');
            stream.Append(",\"bst\":{");
            stream.Append("\"use\":").Append(boosters_use);
            stream.Append('}');
        }

        public void BindEvents()
        {
            Manager.onResource_CountChanged += Resource_Count_changed;
            Manager.onBooster_Using += BoosterUsing;
        }

        private void Resource_Count_changed(Resource_CountChanging evnt)
        {
            // Only chest and race win sources count; gains from other sources, such as quest
            // rewards, are left out.
            if (evnt.source == ResourceSource.chest || evnt.source ==ResourceSource.raceWin)
            {
                // Negative and zero deltas are skipped, so a race win giving +20 raises the total
                // by 20 and a loss of 20 changes nothing.
                if (evnt.delta > 0)
                {
                    reources_earn_all += evnt.delta;
                    Statistics.ValueChanged(StatisticPartition.resource, StatisticValues.resource_add);
                }
            }
        }

        private void BoosterUsing(Booster_Using evnt)
        {
            // Counts every booster use with no race filter, unlike the quest step that checks race
            // type.
            boosters_use++;
            Statistics.ValueChanged(StatisticPartition.resource, StatisticValues.booster_used);
        }
    }
}
