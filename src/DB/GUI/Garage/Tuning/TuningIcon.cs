/*
 * Draws a circular upgrade slot in the tuning tree: a zero-size anchor holding a background, a
 * coloured border ring and a desaturated upgrade icon. SetState swaps the background sprite, the
 * ring colour and the icon's colour correction to match the upgrade's state. Select animates the
 * ring's scale and colour, adds a glow and a scaling flare, and starts a routine that Update uses
 * to ramp up the ring's spin. Unselect returns the ring to its state colour and ramps the spin
 * down, while RemoveFlare separately fades out the glow and flare.
 */
using System;
using DB.Cars;
using LanteTra;
using LanteTra.Tools.Unity;
using LanteTra.UI;
using LanteTra.UI.Animations;
using UnityEngine;
using Animations = LanteTra.UI.Animations;
using Element = LanteTra.UI.Element;
using Event = LanteTra.UI.Event;
using Rect = LanteTra.UI.Rect;
using Vector2 = UnityEngine.Vector2;
using Color = UnityEngine.Color;

namespace DB.GUI.Garage.Tuning
{
    public class TuningIcon : Rect
    {
        enum Routine
        {
            idle,
            selecting,
            unselecting
        }

        /// <summary>
        /// Scale-over-time curve played on the ring during the selection animation.
        /// </summary>
        static AnimationCurve selectScaleCurve = Common.CurveDeserealize("0:1:0.1714737:0.1714737;0.3737057:1.086382:0.009349165:0.009349165;1:1.03:0.00741535:0.00741535");

        static Color color_ring_unselect_unavailable = new Color(0.553f, 0.553f, 0.553f);
        static Color color_ring_unselect_available = new Color(0.553f, 0.821f, 0.941f);
        static Color color_ring_unselect_ready = new Color(0.929f, 0.85f, 0.25f);
        static Color color_ring_unselect_installed = new Color(0f, 1f, 0f);
        static Color color_ring_selected = new Color(0.929f, 0.729f, 0.122f);

        IconBorderRing ring;
        TexturedRect background;
        TexturedRect glow;
        Rect flare;
        /// <summary>
        /// Runs from 0 to 1 during a ramp and rises by 1.5 per second, so a ramp lasts about 0.67
        /// seconds.
        /// </summary>
        float routineProgress;
        Routine routine;

        TexturedRect icon;

        ElementState state;

        const float rotationVel = -20f;
        float currentAngularVelocity;

        public TuningIcon(Element parent, UpgradeDesc upgrade)
        {
            AppendTo(parent);


            // The anchor itself has no size; its children are centred on its position.
            width = new Unit(0f);
            height = new Unit(0f);


            Atlas atlas = MenuTuningTree.textureAtlas;
            AtlasSprite backSprite = atlas["slot.back.unavailable"];

            // Background side in pixels, made even: a sprite 0.125 screen heights wide at
            // screenHeight 1080 gives 135, trimmed to 134, so half of it is a whole pixel.
            int bgSize = (int)(backSprite.width.value * LanteTra.UI.GUI.active.screenHeight);
            if ((bgSize & 1) != 0) bgSize--;

            background = new TexturedRect()
                .SetSprite(backSprite, SpriteSetMode.textureOnly)
                .Style("center:0px;middle:0px;")
                .SetOuter(true)
                .AppendTo(this) as TexturedRect;
            background.width = new Unit(bgSize);
            background.height = new Unit(bgSize);

            // The ring and the icon are set to ignore events; the ring starts grey to match the
            // unavailable state set at the end of the constructor.
            ring = new IconBorderRing()
                .AppendTo(background)
                .SetOuter(true, parent)
                .IgnoreEvents(true) as IconBorderRing;
            ring.color = color_ring_unselect_unavailable;

            icon = new TexturedRect()
                .SetSprite(MenuTuningTree.iconsAtlas[upgrade.icon], SpriteSetMode.textureAndSize)
                .Style("center:0px;middle:0px;")
                .AppendTo(background)
                .IgnoreEvents(true) as TexturedRect;
            // Saturation 0 draws the icon in greyscale until SetState turns the correction off for
            // installed or available upgrades.
            icon.Render_Correction(RMode_Correction.saturation).saturation = 0;

            state = ElementState.unavailable;
        }

        public void SetState(ElementState state)
        {
            this.state = state;

            // Only installed, available and ready change the visuals; any other state is just
            // stored for Unselect to read.
            switch (state)
            {
                case ElementState.installed:
                    background.SetSprite(MenuTuningTree.textureAtlas["slot.back.installed"], SpriteSetMode.textureOnly);
                    ring.color = color_ring_unselect_installed;
                    icon.Render_Correction(RMode_Correction.disabled);
                    break;
                case ElementState.available:
                    background.SetSprite(MenuTuningTree.textureAtlas["slot.back.available"], SpriteSetMode.textureOnly);
                    ring.color = color_ring_unselect_available;
                    icon.Render_Correction(RMode_Correction.disabled);
                    break;
                case ElementState.ready:
                    background.SetSprite(MenuTuningTree.textureAtlas["slot.back.ready"], SpriteSetMode.textureOnly);
                    ring.color = color_ring_unselect_ready;
                    // Ready re-enables the saturation correction that installed and available
                    // switch off.
                    icon.Render_Correction(RMode_Correction.saturation);
                    break;
            }
        }

        public void Select()
        {
            // Stopping the ring's running animation first lets Select interrupt an Unselect that
            // is still in progress.
            ring
                .StopAnimation(false)
                .Animate(0.35f,
                    new Animations.ScaleCustom(selectScaleCurve),
                    new Animations.Color(color_ring_selected));

            routineProgress = 0f;
            routine = Routine.selecting;

            glow = new TexturedRect()
                .SetSprite(MenuTuningTree.textureAtlas["slot.glow"], SpriteSetMode.textureAndSize)
                .Style("color:#fff0;center:0px;middle:0px;z-index:5;")
                .AppendTo(this)
                .Animate(0.2f,
                    new Animations.Color(Color.white))
                .SetOuter(true)
                .IgnoreEvents(true) as TexturedRect;

            // Zero-size flare container that scales from 0 to 1; RemoveFlare later reverses this
            // scale before removing it.
            flare = new Rect()
                .Style("width:0px;height:0px;middle:0px;center:0px;")
                .AppendTo(this)
                .Animate(0.2f,
                    new Animations.Scale(new Vector2(0, 0), new Vector2(1, 1))) as Rect;

            flare
                .Append(new TexturedRect()
                    .SetSprite(MenuTuningTree.textureAtlas["slot.flare"], SpriteSetMode.textureAndSize)
                    .Style("color:#fffc;center:0px;middle:0px;z-index:7;")
                    .AppendTo(this)
                    .Animate(0.2f,
                        new Animations.Color(Color.white))
                    .SetOuter(parentNode));
        }

        /// <summary>
        /// glow doubles as the marker that a flare exists, so a second call does nothing.
        /// </summary>
        public void RemoveFlare()
        {
            if (glow != null)
            {
                glow.FadeRemove(0.2f);
                glow = null;
                // The flare is copied into a local so the removal callback removes this element
                // even if Select has already assigned a new flare.
                Rect ff = flare;
                flare = null;
                ff.Animate(0.2f,
                    (Action) delegate
                    {
                        ff.Remove();
                    },
                    new LanteTra.UI.Animations.Scale(new Vector2(1, 1), new Vector2(0, 0)));
                
            }
        }

        public void Unselect()
        {
            Color toColor = color_ring_unselect_unavailable;

            switch (state)
            {
                case ElementState.installed:
                    toColor = color_ring_unselect_installed;
                    break;
                case ElementState.available:
                    toColor = color_ring_unselect_available;
                    break;
                case ElementState.ready:
                    toColor = color_ring_unselect_ready;
                    break;
            }


            // Returns the ring to scale 1 in 0.2 seconds while Update ramps the spin down.
            ring.StopAnimation(false).Animate(0.2f,
                    new Animations.Scale(new Vector2(1, 1)),
                    new Animations.Color(toColor));

            routineProgress = 0f;
            routine = Routine.unselecting;
        }

        public override void Update()
        {
            base.Update();

            switch (routine)
            {
                case Routine.selecting:
                    // Spin speed grows linearly with progress: after 0.1 s progress is 0.15 and
                    // speed is -3; at progress 1 the speed locks at -20 and the routine goes idle.
                    routineProgress += Time.deltaTime * 1.5f;
                    if (routineProgress >= 1f)
                    {
                        currentAngularVelocity = rotationVel;
                        routine = Routine.idle;
                    }
                    else
                    {
                        currentAngularVelocity = routineProgress * rotationVel;
                    }
                    break;

                case Routine.unselecting:
                    // Mirrors the selecting case: speed falls from -20 toward 0 and stops at
                    // exactly 0 when progress reaches 1.
                    routineProgress += Time.deltaTime * 1.5f;
                    if (routineProgress >= 1f)
                    {
                        currentAngularVelocity = 0f;
                        routine = Routine.idle;
                    }
                    else
                    {
                        currentAngularVelocity = (1f - routineProgress) * rotationVel;
                    }
                    break;
            }

            // In idle the last speed keeps applying, so a selected ring keeps spinning at -20 and
            // an unselected one stays still.
            if (currentAngularVelocity != 0f)
            {
                ring.rotationAngle += currentAngularVelocity*Time.deltaTime;
            }
        }
    }
}
