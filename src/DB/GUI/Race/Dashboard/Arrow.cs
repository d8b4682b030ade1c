/*
 * Draws the rev-counter needle. A 1x1 pivot rect sits at the dashboard's bottom centre with the
 * needle sprite drawn outside it, and each frame the pivot is rotated from the target car's
 * current engine RPM.
 */
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using DB.Physic.Car;

namespace DB.GUI.Race.Dashboard
{
    public class Arrow : LanteTra.UI.Rect
    {
        CarPhysic targetCar;
        Atlas atlas;

        public Arrow(CarPhysic targetCar, Element parent)
        {
            this.targetCar = targetCar;
            this.atlas = Atlas.Get("race");

            Style("width:1px;height:1px;center:0px;bottom:0.036sh;z-index:15;")
                .IgnoreEvents(true)
                .AppendTo(parent);

            TexturedRect arrow = new TexturedRect()
                .SetSprite(atlas["dashboard_arrow"], SpriteSetMode.textureAndSize)
                .Style("bottom:0.083sh;center:0px;")
                .SetOuter(true)
                .AppendTo(this) as TexturedRect;
        }

        public override void Update()
        {
            base.Update();

            // Maps 0 to 10000 RPM linearly onto a 192-degree sweep: 0 gives -96, 5000 gives 0 and
            // 10000 gives 96. RPM above 10000 turns the needle past the end of the scale.
            float t = targetCar.engine.currentRPM / 10000.0f;
            rotationAngle = -96.0f + t * 192.0f;
        }

        public override void Remove()
        {
            base.Remove();
        }
    }
}
