/*
 * Counts random-activity races in which a resource card is opened from the race, and unlocks after
 * 100 of them. A race start arms a flag when its activity is Activity_Random. The first qualifying
 * card clears the flag and adds one, and leaving a race environment disarms it, so each race adds
 * at most one. The flag lives only in memory.
 */
using UnityEngine;

namespace DB.Progress.Achivements.Resources
{
    public class SixthSense : Revertable
    {
        public SixthSense() : base(AchivementId.resource_sixth_sense, 100)
        {
        }

        protected override string GPS_ID
        {
            get
            {
                return "ACHIEVEMENT_ID_SIXTH_SENSE";
            }
        }

        public override void BindEvents()
        {
            base.BindEvents();
            // Keeps a reached achievement unsubscribed even when BindEvents is called directly.
            if (reached)
            {
                return;
            }


            Events.Manager.onRaceBagin += RaceBagin;
            Events.Manager.onResource_CardOpened += CardOpened;
            Events.Manager.onEnvironmentTransition += EnvironmentTransition;
        }

        protected override void UnbindEvents()
        {
            base.UnbindEvents();
            Events.Manager.onRaceBagin -= RaceBagin;
            Events.Manager.onResource_CardOpened -= CardOpened;
            Events.Manager.onEnvironmentTransition -= EnvironmentTransition;
        }

        private bool weaitingResourceOpening;

        private void CardOpened(Events.BonusCard_Opened evnt)
        {
            var biffCard = evnt.card as DB.Cards.ResourceCard;
            // Counts only when every check passes: the flag is armed, the card came from a race,
            // it is a resource card, and the current race's activity is still random.
            if (!weaitingResourceOpening)
            {
                return;
            }
            if (evnt.source != DB.Cards.CardSource.race)
            {
                return;
            }
            if (biffCard == null)
            {
                return;
            }
            if ((DB.Race.Race.currentRace == null) ||
                !(DB.Race.Race.currentRace.activity is DB.Activty.Activity_Random)) 
            {
                return;
            }

            IncrementCount(1);
            // Disarming here stops further cards in the same race from counting.
            weaitingResourceOpening = false;
        }

        private void RaceBagin(Events.Race_Begin evnt)
        {
            var descr = evnt.race.activity;
            if (descr is DB.Activty.Activity_Random)
            {
                weaitingResourceOpening = true;
            }
        }

        private void EnvironmentTransition(Events.Environment_Transition evnt)
        {
            //окончание заезда без получения ресурса
            if ((evnt.from is DB.Environments.Race) &&
                weaitingResourceOpening) 
            {
                weaitingResourceOpening = false;
            }
        }
    }
}
