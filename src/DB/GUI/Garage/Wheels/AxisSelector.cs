/*
 * Builds two stacked tap targets for choosing the front or rear wheel axis, each holding a slot
 * icon, a direction arrow and a hidden flag. SetAxis recolours the first two children of the
 * chosen button, clears the previously chosen one, and fires onChange only when asked to; taps
 * always ask. UpdateSlotChanging shows or hides each button's flag based on the car's pending
 * wheel model fields, where -1 means none.
 */
using System;
using DB.Cars;
using LanteTra;
using LanteTra.UI;
using Event = LanteTra.UI.Event;

namespace DB.GUI.Garage.Wheels
{
    public class AxisSelector : Rect
    {
        Element[] axis;
        Atlas    atlas;
        Car      car;
        /// <summary>
        /// -1 means no axis has been chosen yet, so the first SetAxis has nothing to clear.
        /// </summary>
        int      selectedAxis = -1;

        public AxisSelector(Car car)
        {
            this.car = car;
            style    = "width:0.2sh;height:0.26sh;top:0.28sh;";
            atlas    = Atlas.Get("wheels");
            axis     = new Element[2];
            for (int i = 0; i < 2; i++)
            {
                // Copy of the loop index, so each tap handler keeps its own axis number.
                int j = i;
                Element button = new Rect()
                    .Style("width:100%;height:0.125sh;color:#fff1;")
                    .OnTap((Element s, Event e) => { SetAxis(j, true); })
                    .AppendTo(this);

                Element i_tmp = new TexturedRect()
                    .SetSprite(atlas["slot.icon"], SpriteSetMode.textureAndSize)
                    .Style("center:0px;middle:0px;")
                    .AppendTo(button);

                TexturedRect i_axis = new TexturedRect()
                    .Style("middle:0px;")
                    .AppendTo(button) as TexturedRect;

                TexturedRect i_flag = new TexturedRect()
                    .Style("right:0px;top:0px;width:0.03sh;height:0.03sh;")
                    .AppendTo(button)
                    .Hide() as TexturedRect;

                // The second button is pinned to the bottom, and its arrow is flipped and anchored
                // on the right.
                if (i == 1)
                {
                    button.bottom = new LanteTra.UI.Unit(0);
                    i_axis.SetSprite(atlas["slot.arrow"].FlopU(), SpriteSetMode.textureAndSize).right = new Unit(0.0302f, SUnit.screenHeight);
                }
                else
                {
                    i_axis.SetSprite(atlas["slot.arrow"], SpriteSetMode.textureAndSize).left = new Unit(0.0302f, SUnit.screenHeight);
                }

                axis[i] = button;
            }
        }

        public event Action<int> onChange;

        /// <summary>
        /// Choosing the current axis again returns early without firing onChange; axis must be 0 or
        /// 1 to index the array.
        /// </summary>
        public void SetAxis(int axis, bool raceEvent = false)
        {
            if (selectedAxis == axis) return;
            if (selectedAxis != -1)
            {
                this.axis[selectedAxis].firstChild.Style("color:#fff;").nextElement.Style("color:#fff;"); // снимаем выделение с выбранной оси
            }
            this.axis[axis].firstChild.Style("color:#faa;").nextElement.Style("color:#faa;");             // устанавливаем выделение на выбранную ось
            selectedAxis = axis;
            // Calls from code default to no event; taps pass true.
            if (raceEvent && onChange != null) onChange(axis);
        }

        public void UpdateSlotChanging()
        {
            // The third child of each button is its flag; button 0 follows wheel2_model_tmp and
            // button 1 follows wheel_model_tmp.
            if (car.wheel2_model_tmp == -1)
            {
                axis[0].firstChild.nextElement.nextElement.Hide();
            }
            else
            {
                axis[0].firstChild.nextElement.nextElement.Show();
            }

            if (car.wheel_model_tmp == -1)
            {
                axis[1].firstChild.nextElement.nextElement.Hide();
            }
            else
            {
                axis[1].firstChild.nextElement.nextElement.Show();
            }
        }
    }
}
