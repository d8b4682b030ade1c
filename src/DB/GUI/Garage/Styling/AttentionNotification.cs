/*
 * Shows a warning dialog when the player tries to leave body styling with unsaved changes to one
 * slot, offering to leave or to stay. The constructor builds both buttons, picks the message for
 * the slot and pushes an escape action that behaves like staying. Close and Remove each pop that
 * escape action, and the escapeHandleRemoved flag lets only the first of them pop it. Leaving
 * closes the dialog, rolls back the selected car's styling and then replays escape for the handler
 * beneath.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DB.Cars;
using LanteTra;
using LanteTra.UI;
using DB.Progress;
using DB.Progress.Collections;
using UnityEngine;
using DB.GUI.Popup;

namespace DB.GUI.Garage.Styling
{
    public class AttentionNotification : NotificatorBase
    {
        private StylingTB stylingTool;
        /// <summary>
        /// Set once the pushed escape action has been popped, so a later Close or Remove does not
        /// pop a handler that belongs to someone else.
        /// </summary>
        private bool escapeHandleRemoved;

        public AttentionNotification(StylingSlots partition, StylingTB stylingTool) : 
            base(LanteTra.Localization.GetString("bodyStyling.notification.title"), string.Empty, true)
        {
            this.stylingTool = stylingTool;
            new NotificationButton(LanteTra.Localization.GetString("bodyStyling.notification.go_away"), GoAway).Style("left:0.02sh;bottom:0.0197sh;").AppendTo(_container);
            new NotificationButton(LanteTra.Localization.GetString("bodyStyling.notification.stay"), Stay).Style("right:0.02sh;bottom:0.0197sh;").AppendTo(_container);

            // A slot without a case here keeps the label text from the base constructor, which is
            // empty.
            switch (partition)
            {
                case StylingSlots.frontBumber:
                    this.SetLabelText(LanteTra.Localization.GetString("bodyStyling.notification.unsaved.frontBumber"));
                    break;
                case StylingSlots.frontLight:
                    this.SetLabelText(LanteTra.Localization.GetString("bodyStyling.notification.unsaved.frontLight"));
                    break;
                case StylingSlots.hood:
                    this.SetLabelText(LanteTra.Localization.GetString("bodyStyling.notification.unsaved.hood"));
                    break;
                case StylingSlots.skirt:
                    this.SetLabelText(LanteTra.Localization.GetString("bodyStyling.notification.unsaved.skirt"));
                    break;
                case StylingSlots.backBumber:
                    this.SetLabelText(LanteTra.Localization.GetString("bodyStyling.notification.unsaved.backBumber"));
                    break;
                case StylingSlots.backLight:
                    this.SetLabelText(LanteTra.Localization.GetString("bodyStyling.notification.unsaved.backLight"));
                    break;
                case StylingSlots.spoiler:
                    this.SetLabelText(LanteTra.Localization.GetString("bodyStyling.notification.unsaved.spoiler"));
                    break;
                case StylingSlots.decor:
                    this.SetLabelText(LanteTra.Localization.GetString("bodyStyling.notification.unsaved.decor"));
                    break;
            }

            this.SetIcon(Atlas.Get("styling")["icon.attention"]);

            // Pressing escape while the dialog is open acts like the stay button; the action stays
            // pushed until Close or Remove pops it.
            LanteTra.Environment.current.PushEscapeAction(() =>
            {
                // Stay on garage styling page
                Stay();
                return false;
            });
        }

        private void Stay()
        {
            // Cloasing notification
            this.Close();
        }

        public override void Close()
        {
            if (!escapeHandleRemoved)
            {
                LanteTra.Environment.current.PopEscapeAction();
                escapeHandleRemoved = true;
            }
            base.Close();
        }

        private void GoAway()
        {
            // While the styling tool is locked the leave button does nothing and the dialog stays
            // open.
            if (stylingTool.locked) return;
            // Close must run before Escape below: it pops this dialog's own escape action, so
            // Escape reaches the handler pushed before it instead of calling Stay again.
            Close();

            // Returning default styling
            Car.selected.RollbackStyling();

            // Executing current escape handle ( safe way )
            LanteTra.Environment.current.Escape();
        }

        public override void Remove()
        {
            if (!escapeHandleRemoved)
            {
                LanteTra.Environment.current.PopEscapeAction();
                escapeHandleRemoved = true;
            }

            base.Remove();
        }
    }
}
