/*
 * Defines the steps that quests are built from: a base that tracks completion and progress and
 * notifies its quest, plus a one-shot step, a counting step and a best-time step. Each progress
 * write raises onProgressChanged, which Quest.SetSteps wires to the quest. Subclasses save their
 * own fields in ToJSON and restore them in ParceJSON with silent completion. A finished step
 * restored from a save is therefore marked done without running the quest's completion path.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DB.Events;
using DB.GUI;
using LanteTra;
using LanteTra.Common;
using LanteTra.Develop;
using DB.Activty;
using DB.Race;
using DB.Race.Drag;
namespace DB.Progress.Quests
{
    public abstract class QuestStep
    {
        /// <summary>
        /// Full price to skip the step; zero or below makes skipAvailable false.
        /// </summary>
        protected readonly int skipPrice;
        public string name { get; protected set; }
        public string className { get; protected set; }

        protected QuestStep(Quest quest, int skipPrice)
        {
            this.quest = quest;
            this.name = "???";
            this.skipPrice = skipPrice;
        }


        public readonly Quest quest;
        /// <summary>
        /// Set only by Complited and never cleared.
        /// </summary>
        public bool complited { get; private set; }
        /// <summary>
        /// A public delegate field rather than an event; SetSteps adds the quest's handler to it.
        /// </summary>
        public Action<QuestStep> onProgressChanged;

        private float _progress;
        /// <summary>
        /// The price shrinks with progress and is rounded to the nearest value: skipPrice 100 at
        /// progress 0.25 gives 100 * 0.75 + 0.5 = 75.5, cast to 75.
        /// </summary>
        public virtual int realSkipPrice
        {
            get
            {
                return (int)(this.skipPrice * (1f - this._progress) + 0.5f);
            }
        }
        public bool skipAvailable
        {
            get
            {
                return this.skipPrice > 0;
            }
        }


        /// <summary>
        /// Setting progress to 1 raises onProgressChanged. Silent calls, used when loading, skip
        /// quest.StepComplited and with it the toasts and quest completion.
        /// </summary>
        public void Complited(bool silent = false)
        {
            this.complited = true;
            this.progress = 1f;
            if(!silent)
                quest.StepComplited(this);
        }

        /// <summary>
        /// Subclasses set their own counters or times first, so the progress text shows the target,
        /// and then call this.
        /// </summary>
        public virtual void Skip()
        {
            this.Complited();
        }

        public float progress
        {
            get
            {
                return this._progress;
            }
            protected set
            {
                this._progress = value;
                if(this.onProgressChanged != null)
                    this.onProgressChanged(this);
            }
        }
        /// <summary>
        /// Placeholder text; subclasses override it.
        /// </summary>
        public virtual string prorgessString
        {
            get
            {
                return "xxx / xxx";
            }
        }

        protected string GetProgressString_Current(int current)
        {
            return Localization.GetFormatetString("quest.step.progress.current", current.ToString(GUI.Helpers.numberFormat));
        }
        protected string GetProgressString_CurrentTime(float current)
        {
            return Localization.GetFormatetString("quest.step.progress.current", current.ToString("0.000"));
        }

        protected string GetProgressString_Numbers(int current, int total)
        {
            return Localization.GetFormatetString("quest.step.progress.numbers", current, total);
        }
        public virtual void AfterCreate()
        {

        }
        public virtual void BindEvents()
        {

        }
        public virtual void UnbindEvents()
        {
        }
        public virtual void ParceJSON(Dictionary<string, object> json)
        {
        }
        public virtual void ToJSON(StringBuilder stream)
        {
        }
        
        public enum RaceLengthFilter
        {
            any,
            quarter,
            half,
            mile
        }
        public enum RaceTypeFilter
        {
            any,
            drag,
            drag_expert
        }
        /// <summary>
        /// any, or a value without a case, accepts every race; the others compare the activity's
        /// race length.
        /// </summary>
        protected static bool CheckRaceLength(Activity activity, RaceLengthFilter filter)
        {
            switch (filter)
            {
                case RaceLengthFilter.any:
                    return true;           
                case RaceLengthFilter.quarter:
                    return activity.raceDefinition.length == RaceLength.quarter;                    
                case RaceLengthFilter.half:
                    return activity.raceDefinition.length == RaceLength.half;                    
                case RaceLengthFilter.mile:
                    return activity.raceDefinition.length == RaceLength.mile;                                   
            }
            return true;
        }
        /// <summary>
        /// Only drag_expert narrows the result, requiring a drag race in expert mode; every other
        /// filter value returns true.
        /// </summary>
        protected static bool CheckRaceType(Race.Race race, RaceTypeFilter filter)
        {
            switch (filter)
            {
                case RaceTypeFilter.any:
                    return true;
                case RaceTypeFilter.drag_expert:
                    DB.Race.Drag.Drag_Base dragRace = race as DB.Race.Drag.Drag_Base;
                    return dragRace != null && dragRace.mode == DB.Race.Drag.DragRaceMode.expert;
            }
            return true;
        }
    }
    /// <summary>
    /// A done-or-not step: it saves rdy as 1 or 0 and shows localized done text, or an empty string
    /// before that.
    /// </summary>
    public class SingleStep : QuestStep
    {
        public SingleStep(Quest quest, int skipPrice) : base(quest, skipPrice)
        {
        }
        public override string prorgessString
        {
            get
            {
                return this.complited ? Localization.GetString("quest.step.progress.complited") : String.Empty;
            }
        }
        public override void ToJSON(StringBuilder stream)
        {
            base.ToJSON(stream);
            stream.Append("\"rdy\":").Append(this.complited ? 1 : 0);
        }
        public override void ParceJSON(Dictionary<string, object> json)
        {
            base.ParceJSON(json);
            // Restores completion silently, so loading shows no toast and does not complete the
            // quest.
            if (json.GetInt("rdy") != 0)
                Complited(true);
        }
    }

    public class Incremental : QuestStep
    {
        public readonly int needCount;
        public Incremental(Quest quest, int needCount, int skipPrice) : base(quest, skipPrice)
        {
            this.needCount = needCount;
        }
        public int correntCount {get; private set;}

        public override string prorgessString
        {
            get
            {
                return GetProgressString_Numbers(correntCount, needCount);
            }
        }

        public override void Skip()
        {

            correntCount = needCount;
            base.Skip();
        }

		/// <summary>
		/// Adds count and completes once needCount is reached, clamping the count: needCount 5 with
		/// 3 plus 4 gives 7, stored as 5. Below that, progress is the ratio, so 3 of 5 gives 0.6.
		/// Calls after completion are ignored.
		/// </summary>
		protected void IncrementCount(int count)
        {
            if (complited) 
                return; 

            this.correntCount += count;
            if (this.correntCount >= this.needCount)
            {
                this.correntCount = this.needCount;
                this.Complited();
            }            
            else 
                this.progress = (float)this.correntCount / needCount;
        }

        /// <summary>
        /// Resets only unfinished progress; a completed step keeps its count.
        /// </summary>
        protected void ResetValue()
        {
            if (!complited)
            {
                correntCount = 0;
                progress = 0;
            }
        }

        public override void ToJSON(StringBuilder stream)
        {
            base.ToJSON(stream);
            stream.Append("\"cnt\":").Append(correntCount);
        }
        /// <summary>
        /// Same clamping as IncrementCount, but completion is silent.
        /// </summary>
        public override void ParceJSON(Dictionary<string, object> json)
        {
            base.ParceJSON(json);
            this.correntCount = json.GetInt("cnt");
            if (this.correntCount >= this.needCount)
            {
                this.correntCount = this.needCount;
                this.Complited(true);
            }
            else
                this.progress = (float)this.correntCount / needCount;
        }
    }

    /// <summary>
    /// Tracks a best value toward targetTime. When startTime is above targetTime, lower is better
    /// (invert); otherwise higher is better.
    /// </summary>
    public class Timing : QuestStep
    {
        public readonly float startTime, targetTime;
        readonly bool invert;
        public Timing(Quest quest, float startTime, float targetTime, int skipPrice) : base(quest, skipPrice)
        {
            this.startTime = startTime;
            this.targetTime = targetTime;
            this.invert = startTime > targetTime;

            // The starting best is set worse than startTime, so the first reading that beats it is
            // recorded: start 16.5 and target 14.8 give 33.
            if (invert)
                bestTime = startTime * 2;
            else
                bestTime = startTime / 2;
        }
        public float bestTime { get; private set; }

        /// <summary>
        /// Only improvements are kept. With start 16.5 and target 14.8, a time of 15.5 gives
        /// progress (15.5 - 16.5) / (14.8 - 16.5) ≈ 0.59, and 14.8 or less completes the step.
        /// Readings worse than startTime give a negative ratio, which is clamped to 0.
        /// </summary>
        protected void SetTime(float currentTime)
        {
            if (invert)
            {
                if (bestTime > currentTime)
                {
                    bestTime = currentTime;
                    if (currentTime <= this.targetTime)
                    {
                        this.Complited();
                    }
                    else
                        progress = Math.Max(0f, (bestTime - startTime) / (targetTime - startTime));
                }
            }
            else
            {
                if (bestTime < currentTime)
                {
                    bestTime = currentTime;
                    if (currentTime >= this.targetTime)
                    {
                        this.Complited();
                    }
                    else
                        progress = Math.Max(0f, (bestTime - startTime) / (targetTime - startTime));
                }
            }
            
        }
        public override string prorgessString
        {
            get
            {
                return GetProgressString_CurrentTime(bestTime);
            }
        }

        /// <summary>
        /// Shows the target as the best time, then completes.
        /// </summary>
        public override void Skip()
        {
            bestTime = targetTime;
            base.Skip();
        }
        public override void ToJSON(StringBuilder stream)
        {
            base.ToJSON(stream);
            // Invariant culture writes the number with a dot whatever the device's locale.
            stream.Append("\"time\":").Append(this.bestTime.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
        public override void ParceJSON(Dictionary<string, object> json)
        {
            base.ParceJSON(json);
            this.bestTime = json.GetFloat("time");
            // Progress is set before the completion check; if the loaded time meets the target,
            // bestTime is clamped to targetTime and Complited sets progress to 1.
            this.progress = Math.Max(0f, (bestTime - startTime) / (targetTime - startTime));
            if (invert)
            {
                if (bestTime <= this.targetTime)
                {
                    this.bestTime = this.targetTime;
                    this.Complited(true);
                }
            }
            else
            {
                if (bestTime >= this.targetTime)
                {
                    this.bestTime = this.targetTime;
                    this.Complited(true);
                }
            }
        }
    }
}
