/*
 * Builds the notification shown after a classic start. It is always positive, its title depends on
 * the tier, and its bonus line shows the multiplier as a rounded percent.
 */
using DB.Physic.Car;
using LanteTra;
using LanteTra.UI;
using System.Text;
using UnityEngine;

namespace DB.GUI.Race.Notification
{
    public class ClassicStarting: _BaseNotification
    {
        public enum Tier { good, best }

        float multiplycator;
        Tier tier;

        public ClassicStarting(Tier tier, float multiplycator)
        {
            this.tier = tier;
            this.multiplycator = multiplycator;
        }

        protected override NotificationType notificationType
        {
            get
            {
                return NotificationType.positive;
            }
        }

        protected override string title
        {
            get
            {
                return tier == Tier.best ? LanteTra.Localization.GetString("race.notification.starting.title.best") : LanteTra.Localization.GetString("race.notification.starting.title.good");
            }
        }

        protected override string bonus
        {
            get
            {
                // The multiplier above 1 is turned into a percent rounded by adding 0.5 before
                // truncating. For example, 1.126 gives 12.6 + 0.5 = 13.1, which becomes 13.
                int percent = (int)(((multiplycator - 1f) * 100) + .5f);
                return LanteTra.Localization.GetFormatetString("race.notification.starting.title.bonus", percent);
            }
        }
    }
}
