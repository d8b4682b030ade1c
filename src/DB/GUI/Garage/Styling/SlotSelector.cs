/*
 * A horizontal carousel strip that lets the player swipe between the styling slots for which the
 * selected car offers a choice. The constructor collects those slots, builds five label holders
 * (two hidden at the sides, two side labels and a centre one) plus two arrows, and lays them out
 * through RebuildLables. A swipe starts a scroll routine that Update animates over half a second
 * using two curves. When it ends, the current index moves by one, the labels return to their rest
 * layout with shifted texts, and onSlotChanged reports the real slot number. Holder i contains
 * label i as its first child.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using LanteTra.Tools.Unity;
using DB.Cars;
using LanteTra.UI;
using LanteTra.UI.Animations;
using Color = UnityEngine.Color;

namespace DB.GUI.Garage.Styling
{
    public class SlotSelector : TexturedRect
    {
        #region Nested Types
        /// <summary>
        /// Which scroll animation Update is running; idle means the labels sit at rest.
        /// </summary>
        enum Routine
        {
            idle,
            scrollNext,
            scrollPrev
        }
        #endregion
        #region Static Fields
        private Routine          routine;
        /// <summary>
        /// Runs from 0 to 1 during a scroll and is advanced by scrollAnimationSpeed per second, so
        /// at speed 2 a scroll takes half a second.
        /// </summary>
        private float            routineProgress;
        private Element[]        typesHolder;
        private Label[]          typesLable;
        private TexturedRect[]   arrows;
        /// <summary>
        /// Localized names of the offered slots, in the same order as slotIndexes; its length is
        /// the carousel's wrap-around count.
        /// </summary>
        private string[]         paintNames          = null;
        /// <summary>
        /// Maps a carousel position to the car's slot number; only the first paintNames.Length
        /// entries are filled.
        /// </summary>
        private int[]            slotIndexes         = null;

        private static AnimationCurve curveSin;
        private static AnimationCurve curveCos;

        private const float scrollAnimationSpeed    = 2f;
        /// <summary>
        /// Horizontal distance of the side holders from the centre, in screen heights.
        /// </summary>
        private const float sideLabelOffset         = 0.45f;
        private const float sideLabelScale          = 0.7f;
        /// <summary>
        /// Added to sideLabelScale to reach the centre scale: 0.7 + 0.3 = 1.
        /// </summary>
        private const float sideLabelDownScale      = 0.3f;
        /// <summary>
        /// Grey level of the side labels; the centre label is full white.
        /// </summary>
        private const float sideColor               = 0.5f;
        private const float sideColorOffset         = 0.5f;
        #endregion
        #region State
        /// <summary>
        /// Position in paintNames of the centred label, not a slot number.
        /// </summary>
        private int currentIndex;
        #endregion
        #region Constructors
        static SlotSelector()
        {
            curveSin = Common.CurveDeserealize("0:0:2:2;1:1:0:0");
            curveCos = Common.CurveDeserealize("0:1:0:0;1:0:-2.0:-2.0");
        }

        public SlotSelector() : base()
        {
            Style("width:100%;height:0.2276sh;color:#000a;center:0px;top:0px;").AppendToRoot();

            // Calculating aceptable variants
            Car car = Car.selected;
            int count = 0;

            slotIndexes = new int[10];
            // Only slots 0 to 7 are checked, and a slot counts only when it has more than one
            // variant; if slots 1, 3 and 6 qualify, slotIndexes starts 1, 3, 6 and count is 3.
            for (int i = 0; i < 8; ++i)
            {
                StylingVariantDescription[] variants = car.prefab.stylingVariant[i];
                if (variants == null) continue;
                if (variants.Length > 1)
                {
                    slotIndexes[count] = i;
                    count++;
                }
            }
            paintNames = new string[count];
            for (int i = 0; i < count; ++i)
                paintNames[i] = LanteTra.Localization.GetString(StylingVariantDescription.GetSlotName(slotIndexes[i]));

            // Init lables
            typesHolder = new Element[5];
            typesLable = new Label[5];

            for (int i = 0; i < 5; ++i)
            {
                typesHolder[i] = new LanteTra.UI.Rect().Style("width:0px;height:0px;top:0.15sh;").AppendTo(this);
                typesLable[i] = new Label(new Unit(0.07f, SUnit.screenHeight), TextAlign.center, TextVAlign.top, null).Style("center:0px;middle:-0.0451sh;width:0.52sh;").SetOuter(this.parentNode).AppendTo(typesHolder[i]) as Label;
            }
            // Holders 0 and 4 start hidden at the side positions and are shown only while a scroll
            // brings one of them in.
            typesHolder[0].Hide().center = new Unit(-sideLabelOffset, SUnit.screenHeight);
            typesHolder[1].center = new Unit(-sideLabelOffset, SUnit.screenHeight);
            typesHolder[2].center = new Unit(0f, SUnit.screenHeight);
            typesHolder[3].center = new Unit(sideLabelOffset, SUnit.screenHeight);
            typesHolder[4].Hide().center = new Unit(sideLabelOffset, SUnit.screenHeight);

            // Each touch on the strip attaches its own drag handler in FingerDown.
            OnFingerDown(FingerDown);

            routine = Routine.idle;

            // Create arrows
            Atlas atlas = Atlas.Get("styling");
            arrows = new TexturedRect[2];
            arrows[0] = new TexturedRect()
                .SetSprite(atlas["type.switch.arrow"])
                .Style("top:0.125sh;center:-0.25sh;").AppendTo(this) as TexturedRect;

            arrows[1] = new TexturedRect()
                .SetSprite(atlas["type.switch.arrow"].FlopU())
                .Style("top:0.125sh;center:0.25sh;").AppendTo(this) as TexturedRect;

            RebuildLables();
        }
        #endregion
        #region Logic

        /// <summary>
        /// Sets the centred position straight from the enum value and redraws without raising
        /// onSlotChanged.
        /// </summary>
        public void ChangePartition(PaintPartition partition)
        {
            currentIndex = (int)partition;
            RebuildLables();
        }

        public event Action<int> onSlotChanged;
        /// <summary>
        /// Puts every holder back into its rest position, scale and colour, and refills the texts
        /// around currentIndex, so after a scroll the texts move by one while the holders return to
        /// place.
        /// </summary>
        private void RebuildLables()
        {
            typesHolder[0].Hide().center = new Unit(-sideLabelOffset, SUnit.screenHeight);
            typesHolder[0].firstChild.color = new Color(sideColor, sideColor, sideColor);

            typesHolder[1].center = new Unit(-sideLabelOffset, SUnit.screenHeight);
            typesHolder[1].scale = new Vector2(sideLabelScale, sideLabelScale);
            typesHolder[1].firstChild.color = new Color(sideColor, sideColor, sideColor);

            typesHolder[2].center = new Unit(0f, SUnit.screenHeight);
            typesHolder[2].scale = new Vector2(1f, 1f);
            typesHolder[2].firstChild.color = new Color(1f, 1f, 1f);



            typesHolder[3].center = new Unit(sideLabelOffset, SUnit.screenHeight);
            typesHolder[3].scale = new Vector2(sideLabelScale, sideLabelScale);
            typesHolder[3].firstChild.color = new Color(sideColor, sideColor, sideColor);

            typesHolder[4].Hide().center = new Unit(sideLabelOffset, SUnit.screenHeight);
            typesHolder[4].firstChild.color = new Color(sideColor, sideColor, sideColor);

            int count = paintNames.Length;
            for (int i = 0; i < 5; ++i)
            {
                // Texts wrap around the list, and holder i shows entry currentIndex - 2 + i. With
                // 3 names and currentIndex 0 the holders show entries 1, 2, 0, 1, 2. paintNames
                // must not be empty, because its length is the divisor.
                typesLable[i].SetText(paintNames[(currentIndex - 2 + i + count) % count]);
            }
        }

        /// <summary>
        /// Slides each arrow further out, from 0.25 to 0.29 from the centre, and fades it out over
        /// 0.1 seconds while a scroll runs.
        /// </summary>
        private void HideArrows()
        {
            arrows[0].Animate(0.1f, new Center(-0.29f), new Opacity(0f));
            arrows[1].Animate(0.1f, new Center(0.29f), new Opacity(0f));
        }

        private void ShowArrows()
        {
            arrows[0].Animate(0.1f, new Center(-0.25f), new Opacity(1f));
            arrows[1].Animate(0.1f, new Center(0.25f), new Opacity(1f));
        }

        /// <summary>
        /// Scrolling to the next slot makes the hidden right holder 4 visible so it can grow in.
        /// </summary>
        private void TurnNext()
        {
            routine = Routine.scrollNext;
            routineProgress = 0f;
            typesHolder[4].Show();
            HideArrows();
        }

        private void TurnPrev()
        {
            routine = Routine.scrollPrev;
            routineProgress = 0f;
            typesHolder[0].Show();
            HideArrows();
        }

        void FingerDown(Element sender, LanteTra.UI.Event evnt)
        {
            FingerTouchState state = evnt.addParams as FingerTouchState;
            // Lets one touch start at most one scroll, however far the finger keeps moving.
            bool releaseFinger = false;
            state.onUpdate += (FingerTouchState f) =>
            {
                if (releaseFinger) return;
                // Drag distance in screen heights: on a 1080-pixel-tall screen, moving 120 pixels
                // left gives about -0.11, which passes the -0.1 threshold and turns to the next
                // slot; moving right turns to the previous one.
                var diff = (f.position.x - f.startPosition.x) / LanteTra.UI.GUI.active.screenHeight;

                if (diff < -0.1f)
                {
                    TurnNext();
                    releaseFinger = true;
                }
                if (diff > 0.1f)
                {
                    TurnPrev();
                    releaseFinger = true;
                }
            };
        }

        public override void Update()
        {
            base.Update();
            switch (routine)
            {
                case Routine.idle:
                    break;
                case Routine.scrollNext:
                    routineProgress += Time.deltaTime * scrollAnimationSpeed;
                    if (routineProgress < 1f)
                    {
                        // Holder 1 shrinks away, holder 2 leaves the centre to the left and turns
                        // grey, holder 3 moves in and grows toward full scale and white, and
                        // holder 4 grows in from the right. At progress 0.5, holders 1 and 4 are
                        // both at scale 0.35.
                        float sin = curveSin.Evaluate(routineProgress);
                        float cos = curveCos.Evaluate(routineProgress);
                        float scale, color;

                        // Next left
                        scale = sideLabelScale * (1f - routineProgress);
                        typesHolder[1].scale = new Vector2(scale, scale);
                        typesHolder[1].center = new Unit(-sideLabelOffset * cos, SUnit.screenHeight);

                        // Current
                        scale = sideLabelScale + sideLabelDownScale * cos;
                        color = 1f - sideColor * sin;
                        typesHolder[2].scale = new Vector2(scale, scale);
                        typesHolder[2].center = new Unit(-sideLabelOffset * sin, SUnit.screenHeight);
                        typesHolder[2].firstChild.color = new Color(color, color, color);

                        // Prev right
                        scale = sideLabelScale + sideLabelDownScale * sin;
                        color = sideColorOffset + sideColor * sin;
                        typesHolder[3].scale = new Vector2(scale, scale);
                        typesHolder[3].center = new Unit(sideLabelOffset * cos, SUnit.screenHeight);
                        typesHolder[3].firstChild.color = new Color(color, color, color);

                        // Next right
                        scale = sideLabelScale * routineProgress;
                        typesHolder[4].scale = new Vector2(scale, scale);
                        typesHolder[4].center = new Unit(sideLabelOffset * sin, SUnit.screenHeight);
                    }
                    else
                    {
                        // The last frame is not drawn from the curves. Instead the index advances
                        // with wrap-around, for example from 2 to 0 with three names, and
                        // RebuildLables is queued to restore the rest layout with the new texts.
                        routine = Routine.idle;
                        currentIndex = (currentIndex + 1) % paintNames.Length;
                        LanteTra.Application.ExecuteBeforeUpdate(RebuildLables);
                        // Listeners receive the car's slot number from slotIndexes, not the
                        // carousel position.
                        if (onSlotChanged != null)
                            onSlotChanged(slotIndexes[currentIndex]);
                        ShowArrows();
                    }
                    break;
                case Routine.scrollPrev:
                    routineProgress += Time.deltaTime * scrollAnimationSpeed;
                    if (routineProgress < 1f)
                    {
                        // Mirror of the next scroll: holder 0 grows in from the left, holders 1
                        // and 2 move one place right with holder 1 brightening toward the centre,
                        // and holder 3 shrinks away.
                        float sin = curveSin.Evaluate(routineProgress);
                        float cos = curveCos.Evaluate(routineProgress);
                        float scale, color;

                        // Next left
                        scale = sideLabelScale * routineProgress;
                        typesHolder[0].scale = new Vector2(scale, scale);
                        typesHolder[0].center = new Unit(-sideLabelOffset * sin, SUnit.screenHeight);

                        // Current
                        scale = sideLabelScale + sideLabelDownScale * sin;
                        color = sideColorOffset + sideColor * sin;
                        typesHolder[1].scale = new Vector2(scale, scale);
                        typesHolder[1].center = new Unit(-sideLabelOffset * cos, SUnit.screenHeight);
                        typesHolder[1].firstChild.color = new Color(color, color, color);

                        // Prev right
                        scale = sideLabelScale + sideLabelDownScale * cos;
                        color = sideColorOffset + sideColor * cos;
                        typesHolder[2].scale = new Vector2(scale, scale);
                        typesHolder[2].center = new Unit(sideLabelOffset * sin, SUnit.screenHeight);
                        typesHolder[2].firstChild.color = new Color(color, color, color);

                        // Next right
                        scale = sideLabelScale * (1f - routineProgress);
                        typesHolder[3].scale = new Vector2(scale, scale);
                        typesHolder[3].center = new Unit(sideLabelOffset * cos, SUnit.screenHeight);
                    }
                    else
                    {
                        routine = Routine.idle;
                        // Adding the length keeps the result non-negative: from 0 with three names
                        // the index becomes 2.
                        currentIndex = (currentIndex - 1 + paintNames.Length) % paintNames.Length;
                        LanteTra.Application.ExecuteBeforeUpdate(RebuildLables);
                        if (onSlotChanged != null)
                            onSlotChanged(slotIndexes[currentIndex]);
                        ShowArrows();
                    }
                    break;
            }
        }

        public override void Remove()
        {
            base.Remove();
            // Clears the subscribers so that no listener is invoked or kept after the selector is
            // removed.
            onSlotChanged = null;
        }
        #endregion
    }
}
