/*
 * Static root of the player statistics. Load builds fresh Resources, Chests and Races objects from
 * the common, res, chst and race sections. Save writes one JSON object with those same sections,
 * and Init binds their event listeners. Load must run before Init or Save, because the three
 * fields are assigned only there. Update adds one to ingameTime per call, and ValueChanged
 * forwards a changed statistic to the event manager.
 */
using DB.Progress.Achivements.Race;
using DB.Progress.Statistic;
using System.Text;
using DB.Events;
using DB.Progress.Achivements;
using System.Collections.Generic;
using LanteTra.Common;

namespace DB.Progress
{
    public static class Statistics
    {
        static public int ingameTime;

        public static Resources resources;
        public static Chests chest;
        public static Races race;

        public static void Init()
        {
            resources.BindEvents();
            chest.BindEvents();
            race.BindEvents();
        }

        public static void ValueChanged(StatisticPartition part, StatisticValues value)
        {
            Events.Manager.Statistic_Changed(part, value);
        }

        public static void Load(Dictionary<string, object> json)
        {
            Dictionary<string, object> common = json.GetJSON("common", 10);
            ingameTime = common.GetInt("ingameTime");

            Dictionary<string, object> res = json.GetJSON("res", 10);
            resources = new Resources();
            resources.Load(res);

            Dictionary<string, object> chst = json.GetJSON("chst", 10);
            chest = new Chests();
            chest.Load(chst);

            Dictionary<string, object> race_st = json.GetJSON("race", 10);
            race = new Races();
            race.Load(race_st);
        }

        public static void Save(StringBuilder stream)
        {
            // Braces for each section are written here around the child's members, giving for
            // example ,"chst":{"opn":2,"win":1}.
            stream.Append('{');
            stream.Append("\"common\":{");
            stream.Append("\"ingameTime\":").Append(ingameTime);
            stream.Append('}');
            stream.Append(",\"res\":{");
            resources.Save(stream);
            stream.Append('}');
            stream.Append(",\"chst\":{");
            chest.Save(stream);
            stream.Append('}');
            stream.Append(",\"race\":{");
            race.Save(stream);
            stream.Append('}');

            stream.Append('}');
        }

        public static void Update()
        {
            // Counts calls, not a time unit; its meaning depends on how often the caller invokes
            // Update.
            ingameTime++;
        }
    }
}
