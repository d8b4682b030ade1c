/*
 * Builds the notification for a gear shift. The tier picks the title. Whether the multiplier is
 * above 1 decides both the notification type and which bonus text is shown, the text stating the
 * gain or loss as a rounded percent.
 */
using DB.Physic.Car;
using LanteTra;
using LanteTra.UI;
using System.Text;
using UnityEngine;

namespace DB.GUI.Race.Notification
{
    public class Shifting: _BaseNotification
    {
        public enum Tier { early, late, good, best }

        float multiplycator;
        Tier tier;

        public Shifting(Tier tier, float multiplycator)
        {
            this.tier = tier;
            this.multiplycator = multiplycator;
        }

        protected override NotificationType notificationType
        {
            get
            {
                // The type follows the multiplier, not the tier; exactly 1 counts as negative.
                return multiplycator > 1f ? NotificationType.positive : NotificationType.negative;
            }
        }

        protected override string title
        {
            get
            {
                switch(tier)
                {
                    case Tier.best:
                        return LanteTra.Localization.GetString("race.notification.shifting.title.best");
                    case Tier.good:
                        return LanteTra.Localization.GetString("race.notification.shifting.title.good");
                    case Tier.late:
                        return LanteTra.Localization.GetString("race.notification.shifting.title.late");
                }
                // early, and any tier not listed above, gets this title.
                return LanteTra.Localization.GetString("race.notification.shifting.title.eraly");
            }
        }

        protected override string bonus
        {
            get
            {
                if (multiplycator > 1)
                {
                    // For example, 1.08 shows 8 percent on the positive text, and 0.93 shows 7
                    // percent on the negative text.
                    int percent = (int)(((multiplycator - 1f) * 100) + 0.5f);
                    return LanteTra.Localization.GetFormatetString("race.notification.shif_p.title.bonus", percent);
                }
                else
                {
                    int percent = (int)(((1f - multiplycator) * 100) + 0.5f);
                    return LanteTra.Localization.GetFormatetString("race.notification.shif_n.title.bonus", percent);
                }
            }
        }
    }
}
