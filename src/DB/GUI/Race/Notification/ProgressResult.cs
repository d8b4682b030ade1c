/*
 * Builds the notification for a heating result. progress picks one of five titles in 0.25 steps,
 * progress above 0.25 makes it positive, and the bonus line shows progress as a rounded percent.
 */
using DB.Physic.Car;
using LanteTra;
using LanteTra.UI;
using System.Text;
using UnityEngine;

namespace DB.GUI.Race.Notification
{
    public class ProgressResult: _BaseNotification
    {
        float progress;

        public ProgressResult(float progress)
        {
            this.progress = progress;
        }

        protected override NotificationType notificationType
        {
            get
            {
                // Exactly 0.25 counts as negative here, but the title checks below give it the
                // tier_1 title.
                return progress > 0.25f ? NotificationType.positive : NotificationType.negative;
            }
        }

        protected override string title
        {
            get
            {

                if (progress < 0.25f)
                {
                    return LanteTra.Localization.GetString("race.notification.heating.title.tier_0");
                }

                if (progress < 0.50f)
                {
                    return LanteTra.Localization.GetString("race.notification.heating.title.tier_1");
                }

                if (progress < 0.75f)
                {
                    return LanteTra.Localization.GetString("race.notification.heating.title.tier_2");
                }

                if (progress < 1f)
                {
                    return LanteTra.Localization.GetString("race.notification.heating.title.tier_3");
                }

                // Progress of 1 or more gets the top title.
                return LanteTra.Localization.GetString("race.notification.heating.title.tier_4");
            }
        }

        protected override string bonus
        {
            get
            {
                // For example, 0.634 × 100 + 0.5 = 63.9, which truncates to 63 percent.
                return LanteTra.Localization.GetFormatetString("race.notification.heating.title.bonus", (int)(progress * 100 + .5f));
            }
        }
    }
}
