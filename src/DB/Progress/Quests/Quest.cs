/*
 * Keeps the game's quest list and a bitmask of completed quest ids in static state, and defines
 * the life cycle each quest follows through its ordered steps. Load rebuilds activeQuests from
 * saved JSON through Create and each quest's ParceJSON. InitQuests then binds step events, and
 * Save writes the same layout back. A step reports into its quest through StepComplited. Once
 * every step is done, Complite sets the id's bit in complitedMask, and Finish later applies the
 * rewards and drops the quest. Apart from Load, Create and Migration, the static members use
 * activeQuests or complitedMask, which stay null until Load assigns them.
 */
using System;
using System.Collections.Generic;
using LanteTra;
using DB.Events;
using LanteTra.Common;
using System.Text;
using LanteTra.DataProcess;
using DB.GUI;
using LanteTra.Develop;

namespace DB.Progress.Quests
{
    /// <summary>
    /// Base for all quests: subclasses fill name, steps and rewards through the chained Set* calls
    /// in their constructors, and the base handles loading, saving and state changes.
    /// </summary>
    public abstract class Quest
    {


        /// <summary>
        /// Picks the class in Create and is written as "id" in saves; its integer value also
        /// selects the word and bit in complitedMask.
        /// </summary>
        public readonly QuestID id;
        /// <summary>
        /// When set, Complite also removes the quest from activeQuests at once instead of leaving
        /// that to Finish.
        /// </summary>
        public readonly bool silent;//только выполнение шагов. никак не отображается в gui
        /// <summary>
        /// Cast to int, it is the value preority returns for quests that are not completed.
        /// </summary>
        public readonly QuestType questType;

        private QuestState _state;
        /// <summary>
        /// Stays null when a subclass never calls SetSteps, which most loops here test for; its
        /// order pairs each step with its saved entry.
        /// </summary>
        public QuestStep[] steps;
        public ProgressReward[] rewards;

        /// <summary>
        /// Every loaded or added quest in insertion order; Save, lookups and filters walk it, and
        /// only RemoveScript takes quests out.
        /// </summary>
        private static List<Quest> activeQuests;
        /// <summary>
        /// One int per hundred ids, indexed by id / 100, with bit id % 100 set once a quest of that
        /// id completes; Load sizes it to four entries and Save writes it as "compl".
        /// </summary>
        private static int[] complitedMask;

        /// <summary>
        /// New quests start in intProgress; no handler can be attached yet, so the state setter
        /// raises nothing here.
        /// </summary>
        public Quest(QuestID id, QuestType questType, bool silent)
        {
            this.id = id;
            this.silent = silent;
            this.questType = questType;
            this.state = QuestState.intProgress;
        }

        /// <summary>
        /// Every write goes through the private setter, so each one raises onStateChanged, even
        /// when the value is unchanged.
        /// </summary>
        public QuestState state
        {
            get
            {
                return _state;
            }

            private set
            {
                _state = value;
                if(onStateChanged != null)
                    onStateChanged(this);
            }
        }

        public event Action<Quest> onStateChanged;
        

        public string name { get; private set; }
        /// <summary>
        /// Mean of the step progress values, or 1 once completed and 0 without steps: steps at 1,
        /// 0.5 and 0 give 1.5 / 3 = 0.5.
        /// </summary>
        public float progress
        {
            get
            {
                if(state == QuestState.complited)
                    return 1f;
                if(steps == null) return 0f;
                float v = 0;
                foreach (QuestStep step in steps)
                {
                    v += step.progress;
                }
                return v / steps.Length;
            }
        }

        /// <summary>
        /// Quests that are not completed return their questType as an int.
        /// </summary>
        public int preority
        {
            get
            {
                if (_state == QuestState.complited) //если задание выполнено, то отображаем его в начале списка
                    return 150;
                else
                    return (int)questType;
            }
        }
            

        public event Action<Quest> onProgressChanged;
        /// <summary>
        /// SetSteps subscribes this to every step, so any step's progress change is raised again as
        /// this quest's onProgressChanged.
        /// </summary>
        void StepProgressChanged(QuestStep step)
        {
            if (onProgressChanged != null)
                onProgressChanged(this);
        }

        /// <summary>
        /// Stores the localized text for the key, not the key itself; returns this so constructor
        /// calls can be chained.
        /// </summary>
        protected Quest SetName(string name)
        {
            this.name = LanteTra.Localization.GetString(name);
            return this;
        }

        /// <summary>
        /// Each element is subscribed to StepProgressChanged; the array order is the order
        /// ParceJSON and ToJSON use to pair steps with saved entries.
        /// </summary>
        protected Quest SetSteps(params QuestStep[] steps)
        {
            this.steps = steps;
            foreach (QuestStep step in this.steps)
            {
                step.onProgressChanged += this.StepProgressChanged;
            }
            return this;
        }

        protected Quest SetReward(params ProgressReward[] rewards)
        {
            this.rewards = rewards;
            return this;
        }

	    /// <summary>
	    /// Hands each step the saved entry at its own index under "step", so the stored order must
	    /// match the order given to SetSteps. If every step then reports complited, only the state
	    /// is switched: Complite and its mask bit, events and metrics are not run.
	    /// </summary>
	    public virtual void ParceJSON(Dictionary<string, object> json)
	    {
            if (steps != null)
            {
                // The local list shadows the field; this.steps below is the quest's own array.
                List<object> steps = json.GetArray("step", 1);
                bool complited = true;
                for (int i = 0; i < this.steps.Length; i++)
                {
                    QuestStep qs = this.steps[i];
                    qs.ParceJSON(steps.GetJSON(i, "{}"));
                    // complited starts true and is and-ed with each step, so it stays true only if
                    // all of them are done.
                    complited &= qs.complited;
                }
                if (complited)
                    state = QuestState.complited;                
            }
	    }
	    
	    /// <summary>
	    /// Called only from AddQuest, after Init, so it runs for newly added quests; quests
	    /// restored by Load never get it.
	    /// </summary>
	    public virtual void AfterCreate()
	    {
	        if (steps != null)
	        {
                foreach (QuestStep step in steps)
                {
                    step.AfterCreate();
                }                
	        }
	    }

	    /// <summary>
	    /// Binds game events only for steps not yet done, so finished steps restored from a save
	    /// stay idle; InitQuests calls it for loaded quests and AddQuest for new ones.
	    /// </summary>
	    public virtual void Init()
	    {
            if (steps != null)
            {
                foreach (QuestStep step in steps)
                {
                    if (!step.complited)
                        step.BindEvents();
                }
            }
	    }

	    /// <summary>
	    /// Unlike Complite, cancelling sets no mask bit and applies no reward; every step is
	    /// unbound, and the quest is removed and saved through RemoveScript.
	    /// </summary>
	    public virtual void Cansel()
	    {
	        state = QuestState.canceled;
	        if (steps != null)
	        {
	            foreach (QuestStep step in steps)
	            {
	                step.UnbindEvents();
	            }
	        }
            RemoveScript(this);
	    }

	    /// <summary>
	    /// Unbinds every step so no further progress arrives. A silent quest is removed now; a
	    /// visible one stays listed with state complited until Finish. The id's bit is then set, so
	    /// GetComplited keeps reporting it after the quest leaves the list.
	    /// </summary>
	    public virtual void Complite()
	    {
	        state = QuestState.complited;

	        if (steps != null)
	        {
	            foreach (QuestStep step in steps)
	            {
	                step.UnbindEvents();
	            }
	        }
	        if (silent)
	            RemoveScript(this);

	        SetComplited(id);
	        Events.Manager.Script_Comlited(this);
            Metrics.LogEvent("quests", new MetricEventParam("_complited", id.ToString()));
	    }


	    /// <summary>
	    /// Acts only on a completed quest, so a second call does nothing once state is finished;
	    /// rewards are applied in array order before removal.
	    /// </summary>
	    public virtual void Finish()
	    {
	        if (state != QuestState.complited)
	            return;
	        state = QuestState.finished;

            if (rewards != null)
                foreach (ProgressReward reward in rewards)
                {
                    reward.ApplayReward();
                }
	        RemoveScript(this);
	    }

        /// <summary>
        /// Called from a step's Complited unless it was silent. It rechecks every step rather than
        /// counting calls. If all are done, the quest-complete toast is shown after Complite has
        /// run; otherwise a step toast is shown.
        /// </summary>
        public void StepComplited(QuestStep complitedStep)
        {
            bool complited = true;
            foreach (QuestStep step in this.steps)
            {
                if(!step.complited)
                    complited = false;
            }
            if (complited)
            {
                this.Complite();
                GUI.ToastMessage.Create(Localization.GetFormatetString("quest.toast.complited.total", this.name), ToastIcon.quest);
            }
            else
            {
                GUI.ToastMessage.Create(Localization.GetFormatetString("quest.toast.complited.step", this.name), ToastIcon.quest);
            }
            
        }




        /// <summary>
        /// Set by Remove during RemoveScript, so code holding a reference can tell that the quest
        /// has left activeQuests.
        /// </summary>
        public bool removed { get; private set; }
        /// <summary>
        /// Overrides must call base so removed is set.
        /// </summary>
        protected virtual void Remove()
	    {
	        removed = true;
	    }

        /// <summary>
        /// Writes the fields without the enclosing braces, which Save adds; each step's fields are
        /// wrapped in braces here. A quest with id 5 and one single step gives
        /// "id":5,"step":[{"rdy":1}].
        /// </summary>
        protected virtual void ToJSON(StringBuilder stream)
        {
            stream.Append("\"id\":").Append(((int)id));
            if (steps != null)
            {
                stream.Append(",\"step\":[");
                for (int i = 0; i < steps.Length; i++)
                {
                    QuestStep step = steps[i];
                    if (i != 0)
                        stream.Append(",{");
                    else
                        stream.Append('{');
                    step.ToJSON(stream);
                    stream.Append('}');
                }
                stream.Append("]");
            }
        }

        

        /// <summary>
        /// Rewrites saved quest JSON in place for one target version; other versions leave root
        /// untouched.
        /// </summary>
        public static void Migration(Dictionary<string, object> root, int toVersion)
        {
            switch (toVersion)
            {
                // The whole list is replaced with two entries that carry only ids, so those quests
                // load with no saved step entries, and compl is reset to three values.
                case 1013://удалить задания "до конца обучения"
                    List<object> list = root.GetArray("list");
                    list.Clear();
                    list.Add(Json.Parse("{\"id\":17}"));
                    list.Add(Json.Parse("{\"id\":3}"));

                    List<object> complitedMask = new List<object>() { 2, 0, 0 };
                    root["compl"] = complitedMask;
                    break;

                case 1015:                        
                    // Adds the two entries only when the migration parameter is present and
                    // nonzero.
                    if (GameProgress.migrationParams.GetInt("1015_need_add_region3_quests") != 0)
                    {
                        List<object> quests = root.GetArray("list");
                        quests.Add(Json.Parse("{\"id\":300}"));
                        quests.Add(Json.Parse("{\"id\":301}"));
                    }
                    break;
            }
        }
        /// <summary>
        /// Quests are added without Init, so no step events are bound and no save or Script_Added
        /// event happens; InitQuests must follow. An id that Create cannot build throws out of
        /// Load, as nothing here catches it.
        /// </summary>
        public static void Load(Dictionary<string, object> root)
        {
            activeQuests = new List<Quest>(10);

            List<object> list = root.GetArray("list");
            complitedMask = new int[4];
            for (int i = 0; i < list.Count; i++)
            {
                Dictionary<string, object> script = list.GetJSON(i, null);
                QuestID id = (QuestID)script.GetInt("id");
                Quest newScript = Create(id);
                newScript.ParceJSON(script);
                AddQuestNoInit(newScript);
            }

            List<object> complited = root.GetArray("compl");
            // Fills all four mask words, reading each from the saved array by index.
            for (int i = 0; i < complitedMask.Length; i++)
            {
                complitedMask[i] = complited.GetInt(i);
            }

            // When the training start bit is unset and no CareerBegin is listed, one is added;
            // like the loaded quests, it waits for InitQuests to be initialized.
            if (!Quest.GetComplited(QuestID.training_GameBagin))
            {
                if (Quest.GetExisting<Training.CareerBegin>() == null)
                    Quest.AddQuestNoInit(new Training.CareerBegin());
            }

        }
        /// <summary>
        /// Each quest's Init is wrapped on its own, so a failing quest is reported to metrics and
        /// dev tools while the rest still get their events bound.
        /// </summary>
        public static void InitQuests()
        {
            foreach (Quest quest in activeQuests)
            {
                try
                {
                    quest.Init();
                }
                catch (Exception e)
                {
                    Metrics.LogEvent("issue", new MetricEventParam("quest", new MetricEventParam("init", new MetricEventParam((((int)quest.id)).ToString(), e.Message))));
                    Metrics.LogError("Quest " + ((int)quest.id) + " Init error " + e.Message, e.StackTrace);
                    DevTools.Report("Quest " + ((int)quest.id) + " Init error: " + e.Message, e.StackTrace, ReportLevel.warning);
                }
            }
        }
        
        /// <summary>
        /// Output matches what Load reads: {"list":[{...},{...}],"compl":[m0,m1,m2,m3]}, with a
        /// comma written only before the second and later items.
        /// </summary>
        public static void Save(StringBuilder stream)
        {
            stream.Append('{');
            {
                stream.Append("\"list\":[");
                for (int i = 0; i < activeQuests.Count; i++)
                {
                    Quest q = activeQuests[i];
                    if(i != 0)
                        stream.Append(',');
                    stream.Append('{');
                    q.ToJSON(stream);
                    stream.Append('}');
                }
                stream.Append(']');
            }
            {
                stream.Append(",\"compl\":[");
                for (int i = 0; i < complitedMask.Length; i++)
                {
                    if (i != 0)
                        stream.Append(',');
                    stream.Append(complitedMask[i]);
                }
                stream.Append(']');
            }

            stream.Append('}');
        }

        /// <summary>
        /// Maps each id to its quest class; any id without a case throws, which also aborts Load
        /// and AddQuest(QuestID).
        /// </summary>
        public static Quest Create(QuestID id)
        {
            switch (id)
            {
                case QuestID.training_GameBagin:
                    return new DB.Progress.Quests.Training.CareerBegin();
                case QuestID.training_FirstRace:
                    return new DB.Progress.Quests.Training.FirstRace();
                case QuestID.training_FirstCar:
                    return new DB.Progress.Quests.Training.FirstCar();
                case QuestID.training_LevelUp:
                    return new DB.Progress.Quests.Training.LevelUp();
                case QuestID.training_LadderRace:
                    return new DB.Progress.Quests.Training.Ladder();
                case QuestID.training_FirstQuest:
                    return new DB.Progress.Quests.Training.FirstQuest();
                case QuestID.training_GlobalScript:
                    return new DB.Progress.Quests.Training.GloabelTrainingScript();
                case QuestID.training_Tuning:
                    return new DB.Progress.Quests.Training.Tuning();
                case QuestID.training_FirstBoss:
                    return new DB.Progress.Quests.Training.FirstBoss();
                case QuestID.training_FirstFreeChest:
                    return new DB.Progress.Quests.Training.FirstFreeChest();
                case QuestID.training_FirstBoss_2:
                    return new DB.Progress.Quests.Training.FirstBoss_2();
                case QuestID.training_FirstCrafting:
                    return new DB.Progress.Quests.Training.FirstCrafting();
                case QuestID.training_FirstEvent:
                    return new DB.Progress.Quests.Training.FirstEvent();
                case QuestID.training_LastBoss:
                    return new DB.Progress.Quests.Training.LastBoss();
                case QuestID.training_FirstRandomChest:
                    return new DB.Progress.Quests.Training.FirstRandomChest();
                case QuestID.training_Migration_12:
                    return new Training.Migration_12();

                case QuestID.region_1_RandomWin_1:
                    return new DB.Progress.Quests.Region_1.RandomWin_1();
                case QuestID.region_1_DragTime_1:
                    return new DB.Progress.Quests.Region_1.DragTime();
                case QuestID.region_1_CarStyling:
                    return new DB.Progress.Quests.Region_1.CarStyling();
                case QuestID.region_1_TireHeating_1:
                    return new DB.Progress.Quests.Region_1.TireHeating_1();
                case QuestID.region_1_BestSwitching_1:
                    return new DB.Progress.Quests.Region_1.BestSwitching_1();
                case QuestID.region_1_BestStarting_1:
                    return new DB.Progress.Quests.Region_1.BestStarting_1();
                case QuestID.region_1_WinExpert_1:
                    return new DB.Progress.Quests.Region_1.ExpertWin_1();
                case QuestID.region_1_FinishQuest:
                    return new DB.Progress.Quests.Region_1.FinishQuest();


				case QuestID.region_2_Scenario:
					return new Region_2.Region_2_Scenario();
				case QuestID.region_2_WinAtRow:
					return new Region_2.WinAtRow();
				case QuestID.region_2_OpenChest:
					return new Region_2.OpenChest();
				case QuestID.region_2_TireHeating:
					return new Region_2.TireHeating();
				case QuestID.region_2_ExpertShifting:
					return new Region_2.ExpertShifting();
				case QuestID.region_2_Collector:
					return new Region_2.Collector();
				case QuestID.region_2_Perfectionist:
					return new Region_2.Perfectionist();
				case QuestID.region_2_Handicap:
					return new Region_2.Handicap();
				case QuestID.region_2_Spender:
					return new Region_2.Spender();
				case QuestID.region_2_NeckAndNeck:
					return new Region_2.NeckAndNeck();
				case QuestID.region_2_Supershifter:
					return new Region_2.Supershifter();
				case QuestID.region_2_Reaction:
					return new Region_2.Reaction();
				case QuestID.region_2_HalfmileExpert:
					return new Region_2.HalfmileExpert();
				case QuestID.region_2_ExpertBoosters:
					return new Region_2.ExpertBoosters();
				case QuestID.region_2_PerfectRace:
					return new Region_2.PerfectRace();
				case QuestID.region_2_Patience:
					return new Region_2.Tolerance();
                    
                case QuestID.region_3_Scenario:
                    return new Region_3.Region_3_Scenario();
                case QuestID.region_3_ThroughHardship:
                    return new Region_3.ThroughHardship();
                case QuestID.region_3_quest_302:
                    return new Region_3.Quest_302();
                case QuestID.region_3_quest_303:
                    return new Region_3.Quest_303();
                case QuestID.region_3_quest_304:
                    return new Region_3.Quest_304();
                case QuestID.region_3_quest_305:
                    return new Region_3.Quest_305();
                case QuestID.region_3_quest_306:
                    return new Region_3.Quest_306();
                case QuestID.region_3_quest_307:
                    return new Region_3.Quest_307();
                case QuestID.region_3_quest_308:
                    return new Region_3.Quest_308();
                case QuestID.region_3_quest_309:
                    return new Region_3.Quest_309();
                case QuestID.region_3_quest_310:
                    return new Region_3.Quest_310();
                case QuestID.region_3_quest_311:
                    return new Region_3.Quest_311();
                case QuestID.region_3_quest_312:
                    return new Region_3.Quest_312();
                case QuestID.region_3_quest_313:
                    return new Region_3.Quest_313();
                case QuestID.region_3_quest_314:
                    return new Region_3.Quest_314();
                case QuestID.region_3_quest_315:
                    return new Region_3.Quest_315();
                case QuestID.region_3_quest_316:
                    return new Region_3.Quest_316();
                case QuestID.region_3_quest_317:
                    return new Region_3.Quest_317();
                case QuestID.region_3_quest_318:
                    return new Region_3.Quest_318();
                case QuestID.region_3_quest_319:
                    return new Region_3.Quest_319();
                case QuestID.region_3_quest_320:
                    return new Region_3.Quest_320();
                case QuestID.region_3_quest_321:
                    return new Region_3.Quest_321();
                case QuestID.region_3_quest_322:
                    return new Region_3.Quest_322();                                                               
                    
            }

            throw new Exception("Script " + id + " can not be created");
        }
        

        /// <summary>
        /// Builds the quest by id, then takes the full AddQuest path.
        /// </summary>
        public static void AddQuest(QuestID id)
        {
            AddQuest(Create(id));
        }

        /// <summary>
        /// Used only by Load; it skips Init, AfterCreate, saving and the added event.
        /// </summary>
        static void AddQuestNoInit(Quest script)
        {
            activeQuests.Add(script);
        }

        /// <summary>
        /// The quest is listed before Init, so it stays listed even if Init or AfterCreate throws.
        /// The error is logged, and then the game is saved and Script_Added is raised either way.
        /// </summary>
        public static void AddQuest(Quest script)
        {
            activeQuests.Add(script);
            try
            {
                script.Init();
                script.AfterCreate();
            }
            catch (Exception e)
            {
                Metrics.LogEvent("issue", new MetricEventParam("quest", new MetricEventParam("init", new MetricEventParam((((int)script.id)).ToString(), e.Message))));
                Metrics.LogError("Quest " + ((int)script.id) + " Init error " + e.Message, e.StackTrace);
                DevTools.Report("Quest " + ((int)script.id) + " Init error: " + e.Message, e.StackTrace, ReportLevel.warning);
            }
            
            
            GameProgress.ForseSave();
            Events.Manager.Script_Added(script);
        }

        /// <summary>
        /// Returns a new list, in activeQuests order, of quests that are T or derive from it.
        /// </summary>
        public static List<T> FiltredList<T>() where T : Quest
        {
            List<T> list = new List<T>(20);
            foreach (Quest script in activeQuests)
            {
                T item = script as T;
                if(item != null)
                    list.Add(item);
            }
            return list;
        }

        /// <summary>
        /// Same as above with a caller predicate; the result is a separate list, so it does not
        /// change when quests later leave activeQuests.
        /// </summary>
        public static List<Quest> FiltredList(Func<Quest, bool> filter)
        {
            List<Quest> list = new List<Quest>(20);
            foreach (var script in activeQuests)
            {
                if(filter(script))
                    list.Add(script);
            }
            return list;
        }

        /// <summary>
        /// Linear search that returns the first quest with the id, or null.
        /// </summary>
        public static Quest GetExisting(QuestID id)
        {
            for (int i = 0; i < activeQuests.Count; i++)
            {
                Quest s = activeQuests[i];
                if (s.id == id)
                    return s;
            }
            return null;
        }
        /// <summary>
        /// Returns the first quest assignable to T, so asking for a base type matches its
        /// subclasses.
        /// </summary>
        public static T GetExisting<T>() where T : Quest
        {
            for (int i = 0; i < activeQuests.Count; i++)
            {
                Quest s = activeQuests[i];
                if (s is T)
                    return s as T;
            }
            return null;
        }

        /// <summary>
        /// Sets bit id % 100 in word id / 100: an id of 301 gives word 3, bit 1, so
        /// complitedMask[3] gains the value 2. Only the static mask changes, whichever instance
        /// calls it.
        /// </summary>
        public void SetComplited(QuestID id)
        {
            int value = (int)id;
            int maskIdx = value / 100;
            int bitIdx = value % 100;
            int mask = complitedMask[maskIdx];
            mask |= 1 << bitIdx;
            complitedMask[maskIdx] = mask;
        }
        /// <summary>
        /// Same index math as SetComplited; it reads only the mask, so the answer holds after the
        /// quest leaves activeQuests.
        /// </summary>
        public static bool GetComplited(QuestID id)
        {
            int value = (int)id;
            int maskIdx = value / 100;
            int bitIdx = value % 100;
            int mask = complitedMask[maskIdx];
            return ((mask & (1 << bitIdx)) != 0);
        }

       


	    /// <summary>
	    /// Shared end of Cansel, Finish and silent Complite: it takes the quest out of the list,
	    /// flags it removed, raises Script_Removed and saves.
	    /// </summary>
	    static void RemoveScript(Quest script)
        {
            activeQuests.Remove(script);
            script.Remove();
            Events.Manager.Script_Removed(script);
            GameProgress.ForseSave();
        }
    }

    /// <summary>
    /// A silent additional quest, so Complite removes it from the list at once.
    /// </summary>
    public class HiddenQuest : Quest
    {
        public HiddenQuest(QuestID id) : base(id, QuestType.additional, true)
        {
            
        }
    }

    /// <summary>
    /// Quest shown to the player; subclasses supply the icon and what BeginExecution does, and
    /// report through executingAllow whether it can start now.
    /// </summary>
    public abstract class VisibleQuest : Quest
    {
        public virtual bool executingAllow
        {
            get
            {
                return true;
            }
        }
        public abstract void BeginExecution();
        public abstract string iconName { get; }

        

        

        public VisibleQuest(QuestID id, QuestType type) : base(id, type, false)
        {
        }
        
        /// <summary>
        /// Does nothing unless the current environment is the owner's garage. There, the garage
        /// GUI's toolkit stack is cleared and onComplited runs from that callback, so outside the
        /// garage the callback never runs.
        /// </summary>
        protected void ReturnToGarage(Action onComplited = null)
        {
            DB.Environments.OwnerGarage garageEnv = LanteTra.Environment.current as DB.Environments.OwnerGarage;
            if (garageEnv != null)
            {
                garageEnv.garageGUI.ClearToolkitStack(() => 
                {
                    UnityEngine.Debug.Log("Return to garage complited!");
                    if(onComplited != null)
                        onComplited();
                });
            }
        }
        
        /// <summary>
        /// The map view is pushed right after the clear is requested, without waiting for the
        /// clear's callback.
        /// </summary>
        protected void GoToCitymap()
        {
            ReturnToGarage();
            LanteTra.Environment.PushEnvironment(new DB.Environments.MapViewNew());
        }
    }
}
