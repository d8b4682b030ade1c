/*
 * Defines four region 1 quests, each assembled in its constructor from a name key, a step list and
 * rewards passed to the base Set* calls. DragTime, BestSwitching_1 and BestStarting_1 all send the
 * player to the city map when started. CarStyling instead routes into the garage toolkit for its
 * first unfinished step.
 */
using System;
using System.Collections.Generic;
using DB.Environments;
using UnityEngine;
using DB.Progress.Quests.Steps.Race;

namespace DB.Progress.Quests.Region_1
{
    public class DragTime : VisibleQuest
    {
        public DragTime() : base(QuestID.region_1_DragTime_1, QuestType.important)
        {
            this.SetName("quest.name.region_1.DragTime_1");
            DragWinTime winTime = new DragWinTime(this, 16.5f, 14.8f, QuestStep.RaceLengthFilter.quarter, -1);
            this.SetSteps(winTime);
            // The wire is granted only when Finish runs on the completed quest.
            this.SetReward(new Rewards.Resources(ResourceID.wire, 1));
        }

        public override string iconName
        {
            get
            {
                return "time";
            }
        }

        /// <summary>
        /// Only forwards to base, so the completed-only check and the reward step are unchanged.
        /// </summary>
        public override void Finish()
        {
            base.Finish();
        }

        public override void Init()
        {
            base.Init();
        }

        public override void BeginExecution()
        {
            this.GoToCitymap();
		}

		protected override void Remove()
		{
			base.Remove();
		}
	}

    /// <summary>
    /// Three independent garage changes; the quest's progress is their average.
    /// </summary>
    public class CarStyling : VisibleQuest
    {
        public CarStyling() : base(QuestID.region_1_CarStyling, QuestType.additional)
        {
            this.SetName("quest.name.region_1.styler");
            Steps.Car.ChangePaint paint = new Steps.Car.ChangePaint(this, -1);
            Steps.Car.ChangeStyling styling = new Steps.Car.ChangeStyling(this, -1);
            Steps.Car.ChangeWhells wheels = new Steps.Car.ChangeWhells(this, -1);

            // This order fixes the indexes BeginExecution checks: 0 is paint, 1 is styling, 2 is
            // wheels.
            this.SetSteps(paint, styling, wheels);
            this.SetReward(new Rewards.Resources(ResourceID.metall, 5), new Rewards.Resources(ResourceID.aluminium, 5), new Rewards.Money(10000));
        }

        public override void Init()
        {
            base.Init();
        }

        public override string iconName
        {
            get
            {
                return "styling";
            }
        }

        /// <summary>
        /// Available only once the styling upgrade partition flag is set in game progress.
        /// </summary>
        public override bool executingAllow
        {
            get
            {
                return GameProgress.GetFlag(ProgressFlag.partition_available_upgrade_styling);
            }
        }

        /// <summary>
        /// Opens the toolkit for the first of paint and styling not yet done, and wheels otherwise.
        /// garageEnv is read before the stack is cleared, and the callback that uses it runs only
        /// when the current environment is the garage.
        /// </summary>
        public override void BeginExecution()
        {
            var garageEnv = OwnerGarage.current;
            if(!this.steps[0].complited)
                this.ReturnToGarage(() => garageEnv.garageGUI.PushToolkit(new GUI.Garage.Painting.PaintingTB()));
            else if (!this.steps[1].complited)
                this.ReturnToGarage(() => garageEnv.garageGUI.PushToolkit(new GUI.Garage.Styling.StylingTB()));
            else
                this.ReturnToGarage(() => garageEnv.garageGUI.PushToolkit(new GUI.Garage.Wheels.WheelTB()));
        }

        

        protected override void Remove()
        {
            base.Remove();
        }
    }

    public class BestSwitching_1 : VisibleQuest
    {
        public BestSwitching_1() : base(QuestID.region_1_BestSwitching_1, QuestType.important)
        {

            this.SetName("quest.name.region_1.bestShifting_1");
            Steps.Race.BestShifting shifting = new Steps.Race.BestShifting(this, 8, QuestStep.RaceTypeFilter.any, false, 50);
            this.SetSteps(shifting);
            this.SetReward(new Rewards.Resources(ResourceID.spacer, 1), new Rewards.Resources(ResourceID.lubricate, 1));
        }
        
        public override string iconName
        {
            get
            {
                return "shifting";
            }
        }

        public override void Init()
        {
            base.Init();
        }

        public override void BeginExecution()
        {
            this.GoToCitymap();
		}

		protected override void Remove()
		{
			base.Remove();
		}
	}

    public class BestStarting_1 : VisibleQuest
    {
        public BestStarting_1() : base(QuestID.region_1_BestStarting_1, QuestType.important)
        {

            this.SetName("quest.name.region_1.BestStart_1");
            Steps.Race.DragBestStarting starting = new Steps.Race.DragBestStarting(this, 2, false, 50);
            this.SetSteps(starting);
            this.SetReward(new Rewards.Resources(ResourceID.plastic, 1), new Rewards.Fuel(2));
        }
        
        public override string iconName
        {
            get
            {
                return "race";
            }
        }

        /// <summary>
        /// BestStarting_1 keeps the base Init and Remove.
        /// </summary>
        public override void BeginExecution()
        {
            this.GoToCitymap();
		}
    }
}
