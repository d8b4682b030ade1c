/*
 * Shows the gap between race members 0 and 1 along the z axis, with a plus or minus icon and
 * coloured text. It fades in one second after the race enters inProgress. The text comes from a
 * table of strings built once in the constructor, so a frame needs no formatting. The label
 * changes only when the rounded index changes.
 */
using LanteTra;
using LanteTra.UI;

using UnityEngine;

using Animations = LanteTra.UI.Animations;
using Event = LanteTra.UI.Event;
using Rect = LanteTra.UI.Rect;

using DB.Race;

namespace DB.GUI.Race
{
    public class ProgressDefference: Rect
    {
        /// <summary>
        /// Slots 0-99 hold hundredths below one metre, 100-199 hold tenths below ten metres, and
        /// 200-299 hold whole metres.
        /// </summary>
        string[] cash;

        DB.Race.Race race;
        TexturedRect icon;
        Label text;
        Atlas atlas;

        bool ready;

        /// <summary>
        /// Starts as plus, matching the plus sprite and green colour the constructor sets.
        /// </summary>
        bool lastPlus = true;
        /// <summary>
        /// -1 matches no index, so the first ready Update always sets the text.
        /// </summary>
        int lastIndex = -1;

        public ProgressDefference(DB.Race.Race race, Element parent)
        {
            atlas = Atlas.Get("race");

            Style("center:0px;top:0.075sh;width:0.263sh;height:0.052sh;")
                .AppendTo(parent)
                .SetName("distanceDiff");

            cash = new string[301];

            for (int i = 0; i < 100; ++i)
                cash[i] = string.Format("0.{0:00}м", i);

            for (int i = 0; i < 100; ++i)
                cash[i + 100] = string.Format("{0}.{1}м", i / 10, i % 10);

            for (int i = 0; i < 100; ++i)
                cash[i + 200] = string.Format("{0}м", i);

            icon = new TexturedRect().SetSprite(atlas["distance_plus"], SpriteSetMode.textureAndSize)
                .AppendTo(this)
                .Hide() as TexturedRect;

            text = new Label(new Unit(0.05f, SUnit.screenHeight), TextAlign.left, TextVAlign.top, null)
                .SDF_Effect_Stroke(Color.black, 0.15f, 0.1f)
                .SetText("00")
                .Style("width:0.15sh;height:0.05sh;left:0.127sh;top:-0.01sh;color:#92d931;")
                .AppendTo(this)
                .Hide() as Label;

            this.race = race;
            race.onStateChanged += race_onStateChanged;

        }




        void race_onStateChanged(RaceState pastState, RaceState newState, bool handled)
        {
            if (newState == RaceState.inProgress)
            {
                new Timer(1f, () =>
                    {
                        icon.FadeIn(0.5f);
                        text.FadeIn(0.5f);
                    }, "ProgressDefference.race_onStateChanged");
                // ready is set at once, so the text updates during the one-second wait before the
                // fade-in.
                ready = true;
            }
        }

        /// <summary>
        /// Hides the display and forces a text refresh. lastPlus is kept, so the icon and colour
        /// stay on the last sign.
        /// </summary>
        public void Reset()
        {
            lastIndex = -1;
            ready = false;
            icon.Hide();
            text.Hide();

        }

        public override void Update()
        {
            base.Update();

            if (!ready) return;
            // Positive means member 0 is ahead along z. Both members 0 and 1 must exist.
            float dist = race.members[0].physic.position.z - race.members[1].physic.position.z;
            bool curPlus = dist > 0;

            if (curPlus != lastPlus)
            {
                lastPlus = curPlus;
                if (curPlus)
                {
                    icon.SetSprite(atlas["distance_plus"], SpriteSetMode.textureAndSize);
                    text.color = new Color(146f / 255f, 217f / 255f, 49f / 255f);
                }
                else
                {
                    icon.SetSprite(atlas["distance_minus"], SpriteSetMode.textureAndSize);
                    text.color = new Color(237f / 255f, 28f / 255f, 36f / 255f);
                }
            }

            // For example, 0.37 gives index 37, "0.37". 4.56 gives 45 + 100 = 145, "4.5". 57.8
            // gives 257, "57". Any gap of 99 or more shows index 299.
            int curIndex = 0;

            if (dist < 0)
                dist = -dist;

            if (dist < 1)
            {
                curIndex = (int)((dist) * 100 + 0);
            }
            else if (dist < 10)
            {
                curIndex = (int)((dist) * 10 + 100);
            }
            else
            {
                curIndex = (int)Mathf.Min(dist + 200, 299);
            }

            if (lastIndex != curIndex)
            {
                lastIndex = curIndex;
                text.SetText(cash[lastIndex]);
            }
        }



    }
}
