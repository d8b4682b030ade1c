/*
 * A hidden scenario quest that completes once both the boss line and the ladder of the region
 * returned by Region.Get(2) are finished. Init subscribes to the ladder and boss events, sets the
 * two flags from the region's saved activity state, and checks at once, so a region that is
 * already finished completes the quest without a new event. ParceJSON and ToJSON keep the flags as
 * 0 or 1, and Remove unsubscribes both handlers.
 */
using System.Collections.Generic;
using System.Text;
using LanteTra.Common;

namespace DB.Progress.Quests.Region_3
{
    public class Region_3_Scenario : HiddenQuest
    {
        #region Переменные

        private bool bossComplited;
        private bool ladderComplited;

        #endregion
        

        #region Создание

        public Region_3_Scenario()
            : base(QuestID.region_3_Scenario)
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

            DB.Activty.Region region = DB.Activty.Region.Get(2);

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
            // A step event alone changes nothing; only a complete next entry sets the flag, so
            // steps in between leave it false.
            if (evnt.next.complited)
            {
                ladderComplited = true;
                CheckComplitedState();
            }
        }

        void BossComplited(DB.Events.Region_Boss_Complited evnt)
        {
            if (evnt.nextBoss.complited)
            {
                bossComplited = true;
                CheckComplitedState();
            }
        }

        private void CheckComplitedState()
        {
            // With only one flag true, the quest stays open until the other event arrives.
            if (bossComplited && ladderComplited) Complite();
        }

        public override void ParceJSON(Dictionary<string, object> json)
        {
            base.ParceJSON(json);
            // A missing key reads as 0 and gives false, and any nonzero value gives true.
            bossComplited = json.GetInt("boss", 0) != 0;
            ladderComplited = json.GetInt("ladder", 0) != 0;
        }

        protected override void ToJSON(StringBuilder stream)
        {
            base.ToJSON(stream);
            // The leading commas are there because these fields follow those the base class has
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
