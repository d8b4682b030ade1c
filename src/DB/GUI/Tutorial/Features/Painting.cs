/*
 * Runs the painting part of the garage tutorial. On creation it forces the paint type switcher to
 * polish, subscribes to the painting tool's three switchers and to garage toolkit changes, and
 * shows three arrowed info windows. Each switcher event marks its step done and removes its hint.
 * When another toolkit is chosen, Remove unsubscribes every handler. It then marks the
 * stylingPartition feature as referenced if all three steps happened, and removes any hints still
 * shown.
 */
using System.Collections.Generic;
using UnityEngine;
using DB.GUI.Garage.Painting;
using DB.Events;
using DB.Progress.MetaData;
namespace DB.GUI.Tutorial.Features
{
    public class Painting 
    {
        enum Phase {
            partitionHint, paintHint, partHint
        }

        PaintingTB paintingTool;

        InfoWindow partitionHint;
        InfoWindow paintHint;
        InfoWindow partHint;

        bool part_1;
        bool part_2;
        bool part_3;
        /// <summary>
        /// PaintPartitionChanged sets this flag. The deferred PaintChanged handler then keeps the
        /// paint hint and clears the flag, so a paint change that follows a partition change in the
        /// same update removes no hint.
        /// </summary>
        bool blocked;

        public Painting (PaintingTB tool) {
            Debug.Log("Подсказка для краски");
            this.paintingTool = tool;

            Manager.onGarageToolkitChanged += ToolkitChanged;

            // Called before the handlers are attached, so this initial switch does not count as
            // the partition step.
            paintingTool.typeSwitcher.ChangePartition(DB.Cars.PaintPartition.polish);

            paintingTool.typeSwitcher.onPaintPartitionChanged += PaintPartitionChanged;
            paintingTool.paintSwitcher.onPaintChanged += PaintChanged;
            paintingTool.partSwitcher.onPartChanged += PartitionChanged;

            partitionHint = new InfoWindow().SetText(LanteTra.Localization.GetString("training.styling.paintTypeSwipe"), 0.7f).SetArrow(ArrowSide.top, ArrowPosition.middle).StartArrawAnimation().Style("top:0.30sh;center:-0.0sh;") as InfoWindow;
            paintHint = new InfoWindow().SetText(LanteTra.Localization.GetString("training.styling.selectPaintSample"), 0.7f).SetArrow(ArrowSide.bottom, ArrowPosition.middle).StartArrawAnimation().Style("top:0.63sh;center:0.30sh;") as InfoWindow;
            partHint = new InfoWindow().SetText(LanteTra.Localization.GetString("training.styling.selectPart"), 0.7f).SetArrow(ArrowSide.left, ArrowPosition.middle).StartArrawAnimation().Style("top:0.443sh;left:0.25sh;") as InfoWindow;
        }

        private void ToolkitChanged(Garage_ToolkitChanged evnt) {
            // Reacts only when the toolkit is not this painting tool, which ends the tutorial.
            if (evnt.toolkit != paintingTool) {
                Remove();
            }
        }

        private void PaintPartitionChanged(Cars.PaintPartition partition) {
            part_1 = true;
            blocked = true;
            if (partitionHint != null && !partitionHint.removed)
                partitionHint.Remove();
        }

        private void PaintChanged(Cars.Paint paint) {
            // Deferred until after the update, so a partition change fired in the same update has
            // already set blocked.
            LanteTra.Application.ExecuteAfterUpdate(() =>
            {
                part_2 = true;
                if (paintHint != null && !paintHint.removed && !blocked)
                    paintHint.Remove();
                blocked = false;
            });
        }

        private void PartitionChanged(int obj) {
            part_3 = true;
            if (partHint != null && !partHint.removed)
                partHint.Remove();
        }

        private void Remove() {
            paintingTool.typeSwitcher.onPaintPartitionChanged -= PaintPartitionChanged;
            paintingTool.paintSwitcher.onPaintChanged -= PaintChanged;
            paintingTool.partSwitcher.onPartChanged -= PartitionChanged;
            Manager.onGarageToolkitChanged -= ToolkitChanged;

            // The feature counts as seen only if the user did all three steps; otherwise it is not
            // recorded.
            if (part_1 && part_2 && part_3)
                GameMetaData.featureReference.SetRefereced(GameFeature.stylingPartition);

            if (partitionHint != null && !partitionHint.removed)
                partitionHint.Remove();
            if (paintHint != null && !paintHint.removed)
                paintHint.Remove();
            if (partHint != null && !partHint.removed)
                partHint.Remove();
        }
    }
}
