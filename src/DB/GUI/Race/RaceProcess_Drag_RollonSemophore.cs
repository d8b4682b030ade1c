/*
 * Draws the roll-on semaphore's top holder strip above the parent, with left and right cap sprites
 * attached to its sides. It also subscribes to the race's semaphore-change and starting events.
 */
using LanteTra.UI;
using Tools = LanteTra.Tools;

namespace DB.GUI.Race
{
    public class RollonSemophore : TexturedRect
    {
        Atlas atlas;
        DB.Race.Race race;
        LanteTra.UI.Label timerLabel;
        LanteTra.UI.Label timerLabel2;
        LanteTra.UI.TexturedRect timeSplitter;

        public RollonSemophore(DB.Race.Race race, Element parent)
        {
            atlas = Atlas.Get("race");
            this.race = race;

            SetSprite(atlas["topHolder_loop"], SpriteSetMode.textureAndSize)
                .Style("top:-0.065sh;center:0px;width:0.3736sh;")
                .AppendTo(parent);

            // left:100% puts the right cap's left edge at the holder's right edge; the left cap
            // mirrors this with right:100%.
            new TexturedRect()
                .SetSprite(atlas["topHolder_right"], SpriteSetMode.textureAndSize)
                .Style("left:100%;")
                .SetOuter(true, null)
                .AppendTo(this);
            
            new TexturedRect()
                .SetSprite(atlas["topHolder_left"], SpriteSetMode.textureAndSize)
                .Style("right:100%;")
                .SetOuter(true, null)
                .AppendTo(this);

            race.onSephoreChanged += race_onSephoreChanged;
            race.onStarting += race_Starting;
        }

        public void Reset()
        {

        }

        void race_onSephoreChanged(DB.Race.SemophoreState state)
        {
            
        }

        void race_Starting(DB.Physic.Car.ShiftingState state)
        {
            // Only a best or good shifting state at the start queues work to run before the next
            // update; other states do nothing.
            if(state == DB.Physic.Car.ShiftingState.best || state == DB.Physic.Car.ShiftingState.good)
            {
                LanteTra.Application.ExecuteBeforeUpdate(() =>
                {
                });
            }
        }
    }
}
