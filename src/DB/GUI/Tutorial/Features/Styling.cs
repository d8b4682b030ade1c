/*
 * Runs the styling part of the garage tutorial with two steps: choosing a slot and swiping a
 * variant. The constructor subscribes to the tool's slot and variant events and to garage toolkit
 * changes, and shows one arrowed hint for each step. Each event marks its step done and removes
 * its hint. Switching to another toolkit calls Remove, which records stylingPartition as
 * referenced only if both steps happened, removes leftover hints and unsubscribes.
 */
using System.Collections.Generic;
using UnityEngine;
using DB.GUI.Garage.Styling;
using DB.Events;
using DB.Progress.MetaData;

namespace DB.GUI.Tutorial.Features
{
    public class Styling 
    {
        enum Phase {
            slotHint, variantHint
        }
        StylingTB stylingTool;

        InfoWindow slotHint;
        InfoWindow partHint;

        bool part_1;
        bool part_2;
        /// <summary>
        /// SlotSelected sets this flag; the next deferred VariantChanged keeps the variant hint and
        /// clears it. A variant change that arrives together with a slot change therefore does not
        /// count as the user's swipe.
        /// </summary>
        bool blocked;

        public Styling (StylingTB tool) {
            Debug.Log("Подсказка для стайлинга");
            this.stylingTool = tool;

            Manager.onGarageToolkitChanged += ToolkitChanged;

            stylingTool.slotSelector.onSlotChanged += SlotSelected;
            stylingTool.variantSwitcher.onVariantChanged += VariantChanged;
            
            slotHint = new InfoWindow().SetText(LanteTra.Localization.GetString("training.styling.styleSlotSwipe"), 0.7f).SetArrow(ArrowSide.top, ArrowPosition.middle).StartArrawAnimation().Style("top:0.30sh;center:-0.0sh;") as InfoWindow;
            partHint = new InfoWindow().SetText(LanteTra.Localization.GetString("training.styling.styleVarSwipe"), 0.7f).SetArrow(ArrowSide.bottom, ArrowPosition.middle).StartArrawAnimation().Style("top:0.63sh;center:0.30sh;") as InfoWindow;
        }

        private void ToolkitChanged(Garage_ToolkitChanged evnt) {
            if (evnt.toolkit != stylingTool) {
                Remove();
            }
        }

        private void SlotSelected(int slot) {
            part_1 = true;
            blocked = true;
            if (slotHint != null && !slotHint.removed)
                slotHint.Remove();
        }

        private void VariantChanged(int variant) {
            // Deferred until after the update, so a slot change in the same update is seen through
            // blocked.
            LanteTra.Application.ExecuteAfterUpdate(() =>
            {
                part_2 = true;
                if (partHint != null && !partHint.removed && !blocked)
                    partHint.Remove();
                blocked = false;
            });
        }

        private void Remove() {
            // Both steps must have happened before the feature is recorded.
            if (part_1 && part_2)
                GameMetaData.featureReference.SetRefereced(GameFeature.stylingPartition);

            if (partHint != null && !partHint.removed)
                partHint.Remove();
            if (slotHint != null && !slotHint.removed)
                slotHint.Remove();

            Manager.onGarageToolkitChanged -= ToolkitChanged;
            stylingTool.slotSelector.onSlotChanged -= SlotSelected;
            stylingTool.variantSwitcher.onVariantChanged -= VariantChanged;
        }
    }
}
