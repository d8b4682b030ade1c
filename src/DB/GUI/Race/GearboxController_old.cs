/*
 * A vertical drag lever for shifting gears, plus arrow sprites that flash trails of ghost copies.
 * The finger callbacks and Update share handlerOffset and handlerState. A touch locks the handle,
 * and dragging past 0.05 screen heights shifts down or up, then switches to returning. Update
 * moves the handle to follow the offset and eases it back to zero before the lever accepts a new
 * touch.
 */
using DB.Physic.Car;
using LanteTra;
using LanteTra.UI;
using UnityEngine;

namespace DB.GUI.Race
{
    public class GearboxController_old : LanteTra.UI.Rect
    {
        /// <summary>
        /// indle accepts a new touch, locked follows the finger, and returning eases the handle
        /// back to rest.
        /// </summary>
        private enum HandlerState
        {
            indle, locked, returning
        }

        TexturedRect handler;
        TexturedRect arrowUp;
        TexturedRect arrowDown;
        float handlerOffset;

        HandlerState handlerState;
        Atlas atlas;
        Material ghostMaterial;

        public GearboxController_old(CarPhysic targetCar, Element parent)
        {
            Style("height:100%;width:0.25sh;right:0.3421sh").SetName("gearbox_controller").AppendTo(parent);
            atlas = Atlas.Get("race");
            // One material shared by every ghost arrow; Remove destroys it after the element is
            // removed.
            ghostMaterial = new Material(Element.shaderNormal);

            //handleer
            handler = new TexturedRect()
                .SetSprite(atlas["controll_gear_handler"], SpriteSetMode.textureAndSize)
                .Style("top:0.5789sh;right:0px;").AppendTo(this) as TexturedRect;

            //arrows
            arrowUp = new TexturedRect()
                .SetSprite(atlas["controll_gear_up"], SpriteSetMode.textureAndSize)
                .Style("top:0.525sh;right:0.033sh;").AppendTo(this) as TexturedRect;

            arrowDown = new TexturedRect()
                .SetSprite(atlas["controll_gear_down"], SpriteSetMode.textureAndSize)
                .Style("top:0.742sh;right:0.033sh;").AppendTo(this) as TexturedRect;

            handlerOffset = 0;
            this.OnFingerDown((s, e) =>
            {
                // A touch is accepted only when idle, so presses during a drag or the return
                // animation are ignored.
                if (handlerState != HandlerState.indle) return;

                var finger = e.addParams as FingerTouchState;
                float offsetMargin = 0.05f;

                handlerState = HandlerState.locked;
                // Reaching here still locked means no shift fired; a handle that is off rest eases
                // back, otherwise the lever is idle again.
                finger.onEnded += (f) =>
                {
                    if (handlerState != HandlerState.locked) return;
                    if (handlerOffset != 0) handlerState = HandlerState.returning;
                    else handlerState = HandlerState.indle;
                };

                finger.onUpdate += (f) =>
                {
                    if (handlerState != HandlerState.locked) return;
                    var delta = finger.position - finger.startPosition;
                    // Offset is the vertical drag in screen heights, e.g. 60 px on a 1080 px
                    // screen gives about 0.056, past the 0.05 margin.
                    handlerOffset = delta.y / LanteTra.UI.GUI.active.screenHeight;
                    // A positive offset shifts down; ReleaseHandler leaves locked, so later
                    // updates in this touch return early and only one shift fires per touch.
                    if (handlerOffset >= offsetMargin)
                    {
                        handlerOffset = offsetMargin;
                        SwitchDown();
                        ReleaseHandler();
                        targetCar.gearBox.ChangeDown();
                    }
                    // This check runs even after the first one fires, but an offset clamped to
                    // +0.05 can never be ≤ -0.05, so only one branch shifts.
                    if (handlerOffset <= -offsetMargin)
                    {
                        handlerOffset = -offsetMargin;
                        SwitchUp();
                        ReleaseHandler();
                        targetCar.gearBox.ChangeUp(false);
                    }
                };
            });            
        }

        public void Enable()
        {
            // Enable and Desable only toggle event handling with IgnoreEvents; a drag already in
            // progress keeps its finger callbacks.
            IgnoreEvents(false);
        }

        public void Desable()
        {
            IgnoreEvents(true);
        }

        public override void Remove()
        {
            base.Remove();
            UnityEngine.Object.Destroy(ghostMaterial);
        }

        

        void SwitchUp()
        {
            arrowUp.color = new Color(0, 1, 0);
            var sprite = atlas["controll_gear_up"];

            // Ghosts sit 0.015 sh apart above the arrow's 0.525 sh top, at 0.51, 0.495, 0.48,
            // 0.465 and 0.45.
            float step = 0.015f;
            TexturedRect ghost_1 = new TexturedRect(ghostMaterial)
                .SetSprite(sprite, SpriteSetMode.textureAndSize)
                .Style($"top:{0.525f - (1 * step)}sh;right:0.033sh;color:#5f0;")
                .Hide()
                .AppendTo(this) as TexturedRect;

            TexturedRect ghost_2 = new TexturedRect(ghostMaterial)
                .SetSprite(sprite, SpriteSetMode.textureAndSize)
                .Style($"top:{0.525f - (2 * step)}sh;right:0.033sh;color:#5f0;")
                .Hide()
                .AppendTo(this) as TexturedRect;

            TexturedRect ghost_3 = new TexturedRect(ghostMaterial)
                .SetSprite(sprite, SpriteSetMode.textureAndSize)
                .Style($"top:{0.525f - (3 * step)}sh;right:0.033sh;color:#5f0;")
                .Hide()
                .AppendTo(this) as TexturedRect;

            TexturedRect ghost_4 = new TexturedRect(ghostMaterial)
                .SetSprite(sprite, SpriteSetMode.textureAndSize)
                .Style($"top:{0.525f - (4 * step)}sh;right:0.033sh;color:#5f0;")
                .Hide()
                .AppendTo(this) as TexturedRect;

            TexturedRect ghost_5 = new TexturedRect(ghostMaterial)
                .SetSprite(sprite, SpriteSetMode.textureAndSize)
                .Style($"top:{0.525f - (5 * step)}sh;right:0.033sh;color:#5f0;")
                .Hide()
                .AppendTo(this) as TexturedRect;

            // Ten steps of 0.03 each show the ghosts one by one, reset the arrow to white with the
            // fifth, then remove them in the same order.
            new ActionSequence(10, true)
                .Add(0.03f, () => ghost_1.Show())
                .Add(0.03f, () => ghost_2.Show())
                .Add(0.03f, () => ghost_3.Show())
                .Add(0.03f, () => ghost_4.Show())
                .Add(0.03f, () => { ghost_5.Show(); arrowUp.color = Color.white; })

                .Add(0.03f, () => ghost_1.Remove())
                .Add(0.03f, () => ghost_2.Remove())
                .Add(0.03f, () => ghost_3.Remove())
                .Add(0.03f, () => ghost_4.Remove())
                .Add(0.03f, () => ghost_5.Remove());
        }

        void SwitchDown()
        {
            // Mirrors SwitchUp with red ghosts stacked downward from 0.742 sh, at 0.757 to 0.817.
            arrowDown.color = new Color(1, 0, 0);
            var sprite = atlas["controll_gear_down"];

            float step = 0.015f;
            TexturedRect ghost_1 = new TexturedRect(ghostMaterial)
                .SetSprite(sprite, SpriteSetMode.textureAndSize)
                .Style($"top:{0.742f + (1 * step)}sh;right:0.033sh;color:#f00;")
                .Hide()
                .AppendTo(this) as TexturedRect;

            TexturedRect ghost_2 = new TexturedRect(ghostMaterial)
                .SetSprite(sprite, SpriteSetMode.textureAndSize)
                .Style($"top:{0.742f + (2 * step)}sh;right:0.033sh;color:#f00;")
                .Hide()
                .AppendTo(this) as TexturedRect;

            TexturedRect ghost_3 = new TexturedRect(ghostMaterial)
                .SetSprite(sprite, SpriteSetMode.textureAndSize)
                .Style($"top:{0.742f + (3 * step)}sh;right:0.033sh;color:#f00;")
                .Hide()
                .AppendTo(this) as TexturedRect;

            TexturedRect ghost_4 = new TexturedRect(ghostMaterial)
                .SetSprite(sprite, SpriteSetMode.textureAndSize)
                .Style($"top:{0.742f + (4 * step)}sh;right:0.033sh;color:#f00;")
                .Hide()
                .AppendTo(this) as TexturedRect;

            TexturedRect ghost_5 = new TexturedRect(ghostMaterial)
                .SetSprite(sprite, SpriteSetMode.textureAndSize)
                .Style($"top:{0.742f + (5 * step)}sh;right:0.033sh;color:#f00;")
                .Hide()
                .AppendTo(this) as TexturedRect;

            new ActionSequence(10, true)
                .Add(0.03f, () => ghost_1.Show())
                .Add(0.03f, () => ghost_2.Show())
                .Add(0.03f, () => ghost_3.Show())
                .Add(0.03f, () => ghost_4.Show())
                .Add(0.03f, () => { ghost_5.Show(); arrowDown.color = Color.white; })

                .Add(0.03f, () => ghost_1.Remove())
                .Add(0.03f, () => ghost_2.Remove())
                .Add(0.03f, () => ghost_3.Remove())
                .Add(0.03f, () => ghost_4.Remove())
                .Add(0.03f, () => ghost_5.Remove());
        }

        void ReleaseHandler()
        {
            handlerState = HandlerState.returning;
        }

        public override void Update()
        {
            base.Update();

            // The handle's top is 0.5789 sh plus the offset in both the locked and returning
            // states; idle leaves it where it was.
            switch (handlerState)
            {
                case HandlerState.indle:
                    break;

                case HandlerState.locked:
                    handler.top = new Unit(0.5789f + handlerOffset, LanteTra.UI.SUnit.screenHeight);
                    break;

                case HandlerState.returning:
                    // The position is written before the offset moves, so the frame that finds the
                    // offset at zero still draws the handle at rest.
                    handler.top = new Unit(0.5789f + handlerOffset, LanteTra.UI.SUnit.screenHeight);
                    if (handlerOffset > 0)
                    {
                        // The return speed is 0.5 sh per second, so a full 0.05 offset takes about
                        // 0.1 s; clamping to 0 stops overshoot past rest.
                        handlerOffset -= Time.deltaTime * 0.5f;
                        if (handlerOffset <= 0)
                        {
                            handlerOffset = 0;
                        }
                    }
                    else if (handlerOffset < 0)
                    {
                        handlerOffset += Time.deltaTime * 0.5f;
                        if (handlerOffset >= 0)
                        {
                            handlerOffset = 0;
                        }
                    }
                    else
                    {
                        // Only a frame that starts with the offset exactly at zero goes idle, one
                        // frame after the clamp.
                        handlerState = HandlerState.indle;
                    }
                    break;
            }
        }
    }
}
