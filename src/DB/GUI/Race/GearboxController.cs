/*
 * An on-screen upshift button. A tap on this element, when enabled and with the gearbox not
 * already switching, plays a handle animation and calls ChangeUp(false). Enable and Desable only
 * toggle a flag checked in the tap handler.
 */
using DB.Physic.Car;
using LanteTra;
using LanteTra.UI;
using UnityEngine;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI.Race
{
    public class GearboxController : LanteTra.UI.Rect
    {
        TexturedRect handler;
        TexturedRect glow;

        float handlerOffset;
        Atlas atlas;

        public GearboxController(CarPhysic targetCar, Element parent)
        {
            Style("height:0.33sh;width:0.33sh;bottom:0.04sh;right:0.25sh").SetName("gearbox_controller").AppendTo(parent);

            atlas = Atlas.Get("race");
            handler = new TexturedRect()
                .SetSprite(atlas["controller.gear.base"], SpriteSetMode.textureAndSize)
                .Style("center:0px;middle:0.0sh;")
                .AppendTo(this).SetOuter() as TexturedRect;

            // The glow is a child of the handle, so it moves with the handle's animation.
            glow = new TexturedRect()
                .SetSprite(atlas["controller.gear.glow"], SpriteSetMode.textureAndSize)
                .Hide()
                .AppendTo(handler) as TexturedRect;

            handlerOffset = 0;
            this.OnFingerDown((s, e) =>
            {
                if (!enabled) return;
                // Taps during a gear switch are dropped, so one shift cannot stack on another.
                if (targetCar.gearBox.switching) return;                
                SwitchUp();
                targetCar.gearBox.ChangeUp(false);
            });            
        }

        /// <summary>
        /// Defaults to false, so taps are ignored until Enable is called.
        /// </summary>
        bool enabled;
        public void Desable()
        {
            enabled = false;
        }

        public void Enable()
        {
            enabled = true;
        }

        public override void Remove()
        {
            base.Remove();
        }

        void SwitchUp()
        {
            // The glow fades in 0.1 s, holds 0.1 s, fades out 0.1 s; the handle moves to -0.075
            // over 0.15 s and back to 0.
            glow.FadeIn(0.1f).Animate(0.1f, new Animations.Delay()).FadeOut(0.1f);
            handler.Animate(0.15f, new Animations.Middle(-0.075f)).Animate(0.15f, new Animations.Middle(0f));
        }

        void SwitchDown()
        {

        }
    }
}
