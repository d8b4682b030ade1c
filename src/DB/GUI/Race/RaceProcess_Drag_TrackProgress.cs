/*
 * Draws a vertical track strip along the left of its parent with two rails. A pin and a trail for
 * the player sit on the right rail, and those for the opponent on the left rail. Each frame,
 * Update moves both pins upward in proportion to how far each car has travelled along the race
 * distance.
 */
using DB.Race;
using DB.Physic.Car;
using LanteTra.UI;
using UnityEngine;

namespace DB.GUI.Race
{
    public class TrackProgress : TexturedRect
    {
        Atlas atlas;
        TexturedRect[] carIcons;
        TexturedRect[] carTrails;
        DB.Race.Race race;
        float raceDistance;

        public TrackProgress(DB.Race.Race race, Element parent)
        {
            // Fallback length for races that are not Drag_Base.
            raceDistance = 100f;

            if(race is DB.Race.Drag.Drag_Base)
            {
                raceDistance = (race as DB.Race.Drag.Drag_Base).raceDistance;
            }

            atlas = Atlas.Get("race");

            SetSprite(atlas["track_back_loop"], SpriteSetMode.textureAndSize)
                .Style("middle:0px;left:0px;height:100%;")
                .SetName("race_Track")
                .AppendTo(parent);

            Element railLeft = new StretchVertical(new Unit(0.0052f, SUnit.screenHeight))
                .SetSprite(atlas["track_rail"], new Unit(4f))
                .Style("left:0.014sh;height:100%;pixel-correction:0.04,0.0#sh;")
                .SetName("rail_left")
                .AppendTo(this);

            Element railRight = new StretchVertical(new Unit(0.0052f, SUnit.screenHeight))
                .SetSprite(atlas["track_rail"], new Unit(4f))
                .Style("right:0.014sh;height:100%;pixel-correction:0.04,0.0#sh;")
                .SetName("rail_left")
                .AppendTo(this);


            // Slot 0 uses the player pin and slot 1 the opponent pin, matching the race.members
            // indices read in Update. The starting bottom values here are overwritten on the first
            // Update.
            carIcons = new TexturedRect[2];
            carIcons[0] = new TexturedRect()
                .SetSprite(atlas["track_pin_player"], SpriteSetMode.textureAndSize)
                .Style("center:0px;bottom:0.2sh;z-index:10;")
                .SetOuter(true, null)
                .AppendTo(railRight) as TexturedRect;

            carIcons[1] = new TexturedRect()
                .SetSprite(atlas["track_pin_opponent"], SpriteSetMode.textureAndSize)
                .Style("center:0px;bottom:0.1sh;z-index:10;")
                .SetOuter(true, null)
                .AppendTo(railLeft) as TexturedRect;

            carTrails = new TexturedRect[2];
            carTrails[0] = new TexturedRect()
                .SetSprite(atlas["track_trail"], SpriteSetMode.textureAndSize)
                .Style("center:0px;bottom:0.2sh;z-index:5;")
                .AppendTo(railRight) as TexturedRect;

            carTrails[1] = new TexturedRect()
                .SetSprite(atlas["track_trail"], SpriteSetMode.textureAndSize)
                .Style("center:0px;bottom:0.1sh;z-index:5;")
                .AppendTo(railLeft) as TexturedRect;

            this.race = race;
        }

        public override void Update()
        {
            base.Update();
            
            {
                // Only two slots, as carIcons and carTrails hold two entries each; a null member,
                // such as a missing opponent, leaves its pin where it was.
                for(int i = 0; i < 2; i++)
                {
                    RaceMember member = race.members[i];
                    if(member == null)
                    {
                        continue;
                    }

                    // Maps distance travelled to a height in screen heights. With raceDistance 400
                    // and z 200, 0.884*0.5-0.014 gives 0.428; z 0 gives -0.014 and z equal to
                    // raceDistance gives 0.87. The value is not clamped, so a car past the finish
                    // keeps rising.
                    float heightFactor = 0.884f * (race.members[i].physic.position.z / raceDistance) - 0.014f;

                    carIcons[i].bottom = new Unit(heightFactor, SUnit.screenHeight);
                    // The trail sits 0.145 screen heights below its pin, which is 0.283 in the
                    // example above.
                    carTrails[i].bottom = new Unit(heightFactor - 0.145f, SUnit.screenHeight);
                }
            }
        }
    }
}
