/*
 * A hidden scenario quest that completes only once both the boss line and the ladder of the region
 * returned by Region.Get(1) are finished, handing out further quests at set points on the way.
 * Init subscribes to the ladder and boss events, sets the two flags from the region's saved
 * activity state, and checks at once, so a region that is already finished completes the quest
 * without a new event. Each handler sets its flag when the event's next entry is complete and then
 * rechecks. ParceJSON and ToJSON keep the flags as 0 or 1, and Remove unsubscribes both handlers.
 */
using System.Collections.Generic;
using System.Text;
using LanteTra.Common;
using UnityEngine;

namespace DB.Progress.Quests.Region_2
{
    public class Region_2_Scenario : HiddenQuest
    {
        #region Типы

        /// <summary>
        /// These are bit flags, so values can be combined: ladder is 1, random 2, boss 4 and events
        /// 8, so ladder|boss gives 5, while nothing (0) has no bit set.
        /// </summary>
        [System.Flags]
        public enum ActivityType
        {
            nothing = 0,
            ladder = 1 << 0,
            random = 1 << 1,
            boss = 1 << 2,
            events = 1 << 3,
        }

        #endregion
        

        #region Переменные

        private bool bossComplited;
        private bool ladderComplited;

        #endregion
        

        #region Создание

        public Region_2_Scenario()
            : base(QuestID.region_2_Scenario)
        {

        }

        public override void AfterCreate()
        {
            base.AfterCreate();
        }

        #endregion

        #region Выполнение

        public override void Init()
        {
            base.Init();

            DB.Events.Manager.onLadderStepComplited += LadderStepComplited;
            DB.Events.Manager.onBossComplited += BossComplited;

            // The flags are set only from true, so a region whose activities are not yet complete
            // leaves the values restored by ParceJSON as they were.
            DB.Activty.Region region = DB.Activty.Region.Get(1);

            if (region.bossActivity.complited)
            {
                bossComplited = true;
            }

            if (region.ladderActivity.complited)
            {
                ladderComplited = true;
            }

            CheckComplitedState();

        }

        void LadderStepComplited(DB.Events.Region_LadderStep_Complited evnt)
        {
            // Only steps 4 and 9 add extra quests, and step 9 also registers a shop action; every
            // other value goes on to the completion check below.
            switch (evnt.complited.currentStep)
            {
                case 4:
                    Quest.AddQuest(QuestID.region_2_Perfectionist);
                    break;
                case 9:
                    Quest.AddQuest(QuestID.region_2_Patience);

                    PremiumShop.Actions.ShopAction shopAction = PremiumShop.Actions.ShopAction.Create(PremiumShop.Actions.ShopActionID.cars_NSX);
                    PremiumShop.Actions.ShopAction.AddAction(shopAction);

                    break;
                default:
                    break;
            }

            if (evnt.next.complited)
            {
                ladderComplited = true;
                CheckComplitedState();
            }
        }

        void BossComplited(DB.Events.Region_Boss_Complited evnt)
        {
            // Boss progress 3 adds one quest; any other value goes on to the completion check.
            switch (evnt.complitedBoss.progress_current)
            {
                case 3:
                    Quest.AddQuest(QuestID.region_2_Reaction);
                    break;
                default: break;
            }

            if (evnt.nextBoss.complited)
            {
                bossComplited = true;
                CheckComplitedState();
            }
        }

        private void CheckComplitedState()
        {
            if (bossComplited && ladderComplited) Complite();
        }

        public override void ParceJSON(Dictionary<string, object> json)
        {
            base.ParceJSON(json);
            // A missing key reads as 0, so the flag starts false, and any nonzero value counts as
            // true.
            bossComplited = json.GetInt("boss", 0) != 0;
            ladderComplited = json.GetInt("ladder", 0) != 0;
        }

        protected override void ToJSON(StringBuilder stream)
        {
            base.ToJSON(stream);
            // Each field begins with a comma because it follows the fields the base class has
            // already written.
            stream
                .Append(",\"boss\":").Append(bossComplited ? 1 : 0);
            stream
                .Append(",\"ladder\":").Append(ladderComplited ? 1 : 0);
        }

        public override void Complite()
        {
            base.Complite();
        }

        protected override void Remove()
        {
            base.Remove();
            DB.Events.Manager.onLadderStepComplited -= LadderStepComplited;
            DB.Events.Manager.onBossComplited -= BossComplited;
        }

        #endregion
    }
}
