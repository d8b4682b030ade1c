/*
 * Runs the wheels part of the garage tutorial with three steps: choosing a partition, a disk
 * variant and an axis. The constructor subscribes to the matching events on the wheel tool and to
 * garage toolkit changes, and shows one arrowed hint for each step. Each event marks its step done
 * and removes its hint. Switching to another toolkit calls Remove, which unsubscribes from toolkit
 * changes, records stylingPartition only if all three steps happened, and removes leftover hints.
 */
using System.Collections.Generic;
using UnityEngine;
using DB.GUI.Garage.Wheels;
using DB.Events;
using DB.Progress.MetaData;

namespace DB.GUI.Tutorial.Features
{
    public class Wheels
    {
        WheelTB wheelTool;

        InfoWindow slotHint;
        InfoWindow partHint;
        InfoWindow axisHint;

        bool part_1;
        bool part_2;
        bool part_3;
        /// <summary>
        /// PartitionChanged sets this flag; the next deferred VariantChanged keeps the variant hint
        /// and clears it. A variant change that arrives with a partition change therefore removes
        /// no hint.
        /// </summary>
        bool blocked;

        public Wheels (WheelTB tool) {
            Debug.Log("Подсказка для краски");
            this.wheelTool = tool;

            Manager.onGarageToolkitChanged += ToolkitChanged;

            wheelTool.partitionSelector.onPartitionChanged += PartitionChanged;
            wheelTool.diskVariantSwitcher.onVariantChanged += VariantChanged;
            wheelTool.axisSelector.onChange += AxisChanged;

            slotHint = new InfoWindow().SetText(LanteTra.Localization.GetString("training.styling.wheelPart"), 0.7f).SetArrow(ArrowSide.top, ArrowPosition.middle).StartArrawAnimation().Style("top:0.30sh;center:-0.0sh;") as InfoWindow;
            partHint = new InfoWindow().SetText(LanteTra.Localization.GetString("training.styling.wheelVariant"), 0.7f).SetArrow(ArrowSide.bottom, ArrowPosition.middle).StartArrawAnimation().Style("top:0.63sh;center:0.30sh;") as InfoWindow;
            axisHint = new InfoWindow().SetText(LanteTra.Localization.GetString("training.styling.wheelAxis"), 0.7f).SetArrow(ArrowSide.left, ArrowPosition.middle).StartArrawAnimation().Style("top:0.443sh;left:0.25sh;") as InfoWindow;
        }

        private void ToolkitChanged(Garage_ToolkitChanged evnt) {
            // Any toolkit other than the wheel tool ends this tutorial.
            if (evnt.toolkit != wheelTool) {
                Remove();
            }
        }

        private void PartitionChanged(int obj) {
            part_1 = true;
            blocked = true;
            if (slotHint != null && !slotHint.removed)
                slotHint.Remove();
        }

        private void VariantChanged(int obj) {
            // Deferred until after the update, so blocked from a partition change in the same
            // update is already set.
            LanteTra.Application.ExecuteAfterUpdate(() =>
            {
                part_2 = true;
                if (partHint != null && !partHint.removed && !blocked)
                    partHint.Remove();
                blocked = false;
            });
        }

        private void AxisChanged(int obj) {
            part_3 = true;
            if (axisHint != null && !axisHint.removed)
                axisHint.Remove();
        }

        private void Remove() {
            Manager.onGarageToolkitChanged -= ToolkitChanged;

            // All three steps must have happened before the feature is recorded.
            if (part_1 && part_2 && part_3)
                GameMetaData.featureReference.SetRefereced(GameFeature.stylingPartition);

            if (partHint != null && !partHint.removed)
                partHint.Remove();
            if (slotHint != null && !slotHint.removed)
                slotHint.Remove();
            if (axisHint != null && !axisHint.removed)
                axisHint.Remove();
        }
    }
}
