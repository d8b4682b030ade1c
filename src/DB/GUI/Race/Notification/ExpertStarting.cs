/*
 * Builds the notification shown after an expert start. The bad tier makes it negative and every
 * other tier positive. The title follows the tier. The bonus line shows the delay through either
 * rollout texts or reaction texts, with positive wording for best and good and negative wording
 * otherwise.
 */
using DB.Physic.Car;
using LanteTra;
using LanteTra.UI;
using System.Text;
using UnityEngine;

namespace DB.GUI.Race.Notification
{
    public class ExpertStarting: _BaseNotification
    {
        /// <summary>
        /// bad is the only tier that gives a negative notification; it also selects the bad title
        /// and the _n texts.
        /// </summary>
        public enum Tier { good, best, bad }

        float delay;
        Tier tier;

        public ExpertStarting(Tier tier, bool isRollout, float delay)
        {
            // Logs the tier and delay each time one is created.
            Debug.Log("Starting tier : " + tier + "  " + delay);
            this.isRollout = isRollout;
            this.tier = tier;
            this.delay = delay;
        }

        protected override NotificationType notificationType
        {
            get
            {
                return (tier == Tier.bad) ? NotificationType.negative : NotificationType.positive;
            }
        }

        protected override string title
        {
            get
            {
                switch (tier)
                {
                    case Tier.best:
                        return LanteTra.Localization.GetString("race.notification.reaction.title.best");
                    case Tier.good:
                        return LanteTra.Localization.GetString("race.notification.reaction.title.good");
                    // Any tier other than best or good, which means bad, falls through to the bad
                    // title.
                    default:
                        return LanteTra.Localization.GetString("race.notification.reaction.title.bad");
                }
            }
        }
        /// <summary>
        /// Chooses between the rollout texts and the reaction texts in bonus.
        /// </summary>
        bool isRollout;

        protected override string bonus
        {
            get
            {
                // Rollout delays are printed with three decimals and reaction delays with two. For
                // example, a delay of 0.1234 shows as 0.123 or 0.12.
                if (isRollout)
                {
                    switch (tier)
                    {
                        case Tier.best:
                        case Tier.good:
                            return LanteTra.Localization.GetFormatetString("race.notification.rollout.text_p", delay.ToString("0.000"));
                        default:
                            return LanteTra.Localization.GetFormatetString("race.notification.rollout.text_n", delay.ToString("0.000"));
                    }
                }
                switch (tier)
                {
                    case Tier.best:
                    case Tier.good:
                        return LanteTra.Localization.GetFormatetString("race.notification.reaction.text_p", delay.ToString("0.00"));
                    default:
                        return LanteTra.Localization.GetFormatetString("race.notification.reaction.text_n", delay.ToString("0.00"));
                }
            }
        }
    }
}
