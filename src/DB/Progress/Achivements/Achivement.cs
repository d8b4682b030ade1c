/*
 * Base for achievements and the static registry that owns them. Load must run first. It rebuilds
 * the registry and its lookups by id and by platform id from a fixed set of instances, applies
 * saved data from a JSON dictionary, then asks the active Social_Controller for the platform's
 * list and reconciles reached flags in SincAchivements. Init then subscribes every unreached
 * achievement to game events; called before Load it fails on a null list. Subclasses report to the
 * platform through Reach or SetProgress, and Save writes the registry back as JSON in registry
 * order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanteTra.Common;
using UnityEngine.SocialPlatforms;
using System.Linq;
using DB.Progress.Achivements;
using DB.Progress.Achivements.Resources;
using DB.Progress.Achivements.Race;
using System.Text;

namespace DB.Progress.Achivements
{
    public abstract class Achivement
    {
        public readonly AchivementId id;
        /// <summary>
        /// Registry in creation order, which Save and Init iterate; the two dictionaries below
        /// index the same instances.
        /// </summary>
        private static List<Achivement> achivementsList;
        private static Dictionary<AchivementId, Achivement> achivementsById;
        private static Dictionary<string, Achivement> achivementsBySocialId;

        /// <summary>
        /// Platform achievement id. It keys achivementsBySocialId and is sent with every unlock and
        /// progress report.
        /// </summary>
        protected abstract string GPS_ID { get; }

        public bool reached { get; private set; }

        public Achivement(AchivementId id)
        {
            this.id = id;
        }

        public virtual void BindEvents() { }
        protected virtual void UnbindEvents() { }

        protected void Reach()
        {
            reached = true;
            // The platform result is ignored; reached is set locally whether or not the report
            // succeeds.
            Social_Controller.active.Achivement_Unlock(GPS_ID, (res) => { });
        }
        

        public float progress { get; protected set; }

        protected void SetProgress(float progress)
        {
            this.progress = progress;
            // Turns the 0..1 fraction into a rounded whole percent: 0.456 gives 45.6 + 0.5 = 46.1,
            // truncated to 46.
            Social_Controller.active.Achivement_SetProgress(GPS_ID, (int)(progress * 100 + 0.5f), (res) => { });
        }

        protected virtual void ParceJSON(Dictionary<string, object> root)
        {
            // Any nonzero stored value counts as reached, with 0 passed as the fallback for a
            // missing key.
            reached = root.GetInt("reached", 0) != 0;
            
            if (reached)
            {
                Debug.Log("распарсили, и уже готово!");
            }
        }

        protected virtual void ToJSON(StringBuilder stream)
        {
            // Writes fields with no braces and no leading comma; Save adds the braces, and
            // overrides append their own fields after a comma.
            stream.Append("\"id\":").Append((int)id);
            stream.Append(",\"reached\":").Append(reached ? 1 : 0);
        }

        public static void Load(Dictionary<string, object> root)
        {
            // Each Load discards the previous registry and creates fresh instances, so reached and
            // progress start again from what the profile holds.
            achivementsById = new Dictionary<AchivementId, Achivement>(50);
            achivementsBySocialId = new Dictionary<string, Achivement>(50);
            achivementsList = new List<Achivement>(50);
            //создание всего реестра возможных достижений
            AddAchivement(new Race.Winner());
            AddAchivement(new Race.Burnout());
            AddAchivement(new SixthSense());

            //загрузка данных из профиля
            var list = root.GetArray("list", 10);
            // Entries that GetJSON returns as null are skipped, and ids with no registered
            // achievement are ignored.
            for (int a = 0, c = list.Count; a < c; ++a)
            {
                var value = list.GetJSON(a, null);
                if (value == null)
                {
                    continue;
                }
                var id = (AchivementId)value.GetInt("id", 0);
                if (achivementsById.ContainsKey(id))
                {
                    var achivement = achivementsById[id];
                    achivement.ParceJSON(value);
                }
            }

            // The platform list arrives through a callback, so reconciliation may run before or
            // after Init.
            Social_Controller.active.Achivement_GetList(SincAchivements);
        }

        /// <summary>
        /// The platform wins: completed there but not locally sets reached and unsubscribes;
        /// reached locally but not completed there clears reached and subscribes again.
        /// </summary>
        private static void SincAchivements(IAchievement[] achivements)
        {

            foreach (var item in achivements)
            {
                if (achivementsBySocialId.ContainsKey(item.id))
                {
                    var achm = achivementsBySocialId[item.id];
                    if (achm == null)
                    {
                        continue;
                    }
                    if (!achm.reached && item.completed)
                    {
                        //полностью выполнено, отвязываем все события для этого достижнеия
                        achm.reached = true;
                        achm.UnbindEvents();
                    }
                    else if (achm.reached && !item.completed)
                    {
                        //анинсинхронизировано, видимо "ресетнули" достижения
                        //протсо вернём на место достижение и подключим слушателей событий
                        achm.reached = false;
                        achm.BindEvents();
                    }
                }
            }
        }

        public static void Init()
        {
            foreach (var item in achivementsList)
            {
                // Reached achievements stay unsubscribed; SincAchivements can subscribe them later
                // if the platform reports them incomplete.
                if (!item.reached)
                {
                    item.BindEvents();
                }
            }
        }

        private static void AddAchivement(Achivement achivement)
        {
            achivementsList.Add(achivement);
            achivementsById.Add(achivement.id, achivement);
            var gpsId = achivement.GPS_ID;
            // Dictionary.Add throws on a repeated key, so every registered achievement needs a
            // distinct id and a distinct platform id.
            achivementsBySocialId.Add(gpsId, achivement);

        }
        
        public static void Save(StringBuilder stream)
        {
            // Output has the form {"list":[{"id":N,"reached":0},...]}, the same "list" key that
            // Load reads back.
            stream.Append('{');

            stream.Append("\"list\":[");
            for (int a = 0, c = achivementsList.Count; a < c; ++a)
            {
                //разделитель между значениями достиженият
                if (a != 0)
                {
                    stream.Append(',');
                }

                var item = achivementsList[a];
                stream.Append('{');
                item.ToJSON(stream);
                stream.Append('}');
            }
            stream.Append(']');

            stream.Append('}');
        }
    }
}
