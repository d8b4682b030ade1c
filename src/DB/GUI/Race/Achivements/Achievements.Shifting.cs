/*
 * Builds two race achievement pop-ups for a gear shift: a green one reading PERFECT / SHIFT and a
 * blue one reading GOOD / SHIFT. Both use the same layout and differ in colours, backing widths
 * and timing. Appear builds two labels, a hidden diamond backing rect with a sprite animator, and
 * two gear sprites, each in its own holder. It then starts the label slide-ins and queues two
 * delayed steps on actionSec: the first reveals the backing and gears, the second plays the sprite
 * animation and a glow pulse on the labels. Update spins the gear holders from an accumulated time
 * each frame, and Disappear fades everything out, sliding the labels apart after a short timer.
 */
using UnityEngine;

using LanteTra.UI;
using Rect = LanteTra.UI.Rect;
using Animations = LanteTra.UI.Animations;
using Left = LanteTra.UI.Animations.Left;
using Top = LanteTra.UI.Animations.Top;

namespace DB.GUI.Race.Achivements
{
    /// <summary>
    /// Green PERFECT SHIFT variant. Its fields are filled only in Appear and stay null if Appear
    /// returns early, and both Disappear and Update check for that.
    /// </summary>
    public class Shifting_Best : Acivement
    {
        Label          labelTop;
        Label          labelBottom;
        TexturedRect   rombBack;
        TexturedRect   gearBig;
        TexturedRect   gearSmall;
        /// <summary>
        /// Stays false until the small gear holder finishes its move-in animation in the first
        /// queued step; Update rotates the small gear only once it is true.
        /// </summary>
        bool           rotateSmall;
        /// <summary>
        /// Sum of Time.deltaTime since the gears were built. Both gear angles are computed from it,
        /// so they are absolute values set each frame, not increments.
        /// </summary>
        float          time;

        public Shifting_Best():base()
        {
            
        }

        protected override void Appear()
        {
            base.Appear();
            // base.Appear runs first. If disapeared is already set, nothing is built and every
            // field below stays null.
            if(disapeared) return;

            Atlas atlas = Atlas.Get("raceAchiv");
            // #00d70000 is RGB (0, 215, 0) at alpha 0, so the label starts invisible. 215/255 =
            // 0.8431 is the green used by the later colour animations, which only raise the alpha
            // to 0.5 and then 1.
            labelTop = new Label(new Unit(0.08f, SUnit.screenHeight))
                .SetText("PERFECT")
                .SDF_Effect_Stroke(new Color(0.04f, 0.10f, 0.05f), 0.18f, 0.28f)
                .Render_VertexProcessing(RMode_VetrexProcess.morphMatrix)
                .SetMatrixMeshModif(new Vector4(0.00f, 0.00f, -0.23f, 0.00f))
                .Style("top:-0.005sh;left:0.05sh;" +
                       "color:#00d70000;scale:1.2,1;width:0.27sh;height:0.1sh;")
                .SetOuter()
                .AppendTo(this)
            as Label;
            labelBottom = new Label(new Unit(0.08f, SUnit.screenHeight))
                .SetText("SHIFT")
                .SDF_Effect_Stroke(new Color(0.04f, 0.10f, 0.05f), 0.18f, 0.28f)
                .Render_VertexProcessing(RMode_VetrexProcess.morphMatrix)
                .SetMatrixMeshModif(new Vector4(0.00f, 0.00f, -0.23f, 0.00f))
                .Style("top:0.075sh;left:0.321sh;" +
                       "color:#00d70000;scale:1.2,1;width:0.16sh;height:0.1sh;")
                .SetOuter()
                .AppendTo(this)
            as Label;
            // The backing's holder starts hidden at scale 0.65. The first queued step shows it and
            // scales it to 1, and Disappear shrinks it back to 0.6.
            Element rombHolder = new Rect()
                .Style("left:0.1sh;top:0.086sh;")
                .AppendTo(this)
                .Hide();
            // Centred in its holder. Disappear reaches the holder through this rect's parentNode.
            rombBack = new TexturedRect()
                .Style("color:#7f7;center:0px;middle:0px;width:0.1289sh;height:0.153sh;color:#fff2;")
                .Render_VertexProcessing(RMode_VetrexProcess.morphMatrix)
                .SetMatrixMeshModif(new Vector4(0.00f, 0.00f, -0.23f, 0.00f))
                .AppendTo(rombHolder)
                .SetOuter()
                as TexturedRect;

            rombHolder.scale = new Vector2(0.65f, 0.65f);

            // Each gear is centred in a 1px holder, and rotation is applied to the holder, so the
            // gear turns about the holder's position.
            Element gearHolder = new Rect()
                .Style("width:1px;height:1px;left:0.07sh;top:0.05sh;")
                .AppendTo(this);
            gearBig = new TexturedRect()
                .SetSprite(atlas["shifting.gear"])
                .Style("z-index:10;center:0px;middle:0px;color:#fff0;")
                .AppendTo(gearHolder)
                .SetOuter()
                as TexturedRect;
            // gearHolder is reassigned to a second holder for the small gear, so the 0.8 scale
            // below applies only to the small gear's holder.
            gearHolder = new Rect()
                .Style("width:1px;height:1px;left:0.14sh;top:0.135sh;")
                .AppendTo(this);
            gearSmall = new TexturedRect()
                .SetSprite(atlas["shifting.gear"])
                .Style("z-index:10;center:0px;middle:0px;color:#fff0;")
                .AppendTo(gearHolder)
                .SetOuter()
                as TexturedRect;
            gearHolder.scale = new Vector2(0.8f, 0.8f);

            // The backing's sprite animator is configured and sampled now but played only in the
            // second queued step. It runs the clip in ping-pong mode with a loop count of 2.
            SpriteAnimator anim = rombBack.PrepareAnimator();
            anim.clip = greenClip;
            anim.loopMode = SpriteAnimatorLoopMode.pingPong;
            anim.loopCount = 2;
            anim.Sample();

            // Every duration and delay in Appear scales with this value. For example, the label
            // slide-in takes 0.3 × 0.66 = 0.198, the first step waits 0.3 × 0.25 = 0.075, and the
            // second waits 0.3 × 0.36 = 0.108.
            float timing = 0.3f;

            actionSec = new LanteTra.ActionSequence(5, true);

            // The labels slide in while fading to alpha 0.5: the top to left 0.17 and the bottom
            // to 0.211. The second step moves them on to 0.20 and 0.181, so they converge.
            labelTop.Animate(timing * 0.66f,
                new Left(0.17f),
                new Animations.Color(0, 0.8431f, 0, 0.5f));
            labelBottom.Animate(timing * 0.66f,
                new Left(0.211f),
                new Animations.Color(0, 0.8431f, 0, 0.5f));
            // A dim text.back backing is appended to each label. The second step animates each
            // label's firstChild, and this rect is the only child appended to the label here.
            new TexturedRect()
                .SetSprite(atlas["text.back"])
                .Style("z-index:-1;middle:0px;center:0px;height:0.075sh;width:0.4sh;color:#fff3;")
                .SetOuter(root)
                .AppendTo(labelTop)
                .Animate(0.6f * timing, new Animations.Color(1, 1, 1, 0.8f));
            new TexturedRect()
                .SetSprite(atlas["text.back"])
                .Style("z-index:-1;middle:0px;center:0px;height:0.075sh;width:0.30sh;color:#fff3;")
                .SetOuter(root)
                .AppendTo(labelBottom)
                .Animate(0.6f * timing, new Animations.Color(1, 1, 1, 0.8f));
            // Both delayed steps re-check disapeared, because Disappear can run before their
            // delays end.
            actionSec
            .Add(timing * 0.25f, delegate ()
            {
                if(disapeared) return;
                rombHolder.Show();
                rombHolder.Animate(timing * 0.40f, new Animations.Scale(Vector2.one));

                rombBack.Animate(timing * 0.30f, new Animations.Color(Color.white));
                gearBig.Animate(timing * 0.30f, new Animations.Color(Color.white));
                gearSmall.Animate(timing * 0.30f, new Animations.Color(Color.white));
                // Moves the small gear holder from (0.14, 0.135) to (0.11, 0.125), then the
                // callback turns on its rotation.
                gearSmall.parentNode.Animate(timing * 0.35f,
                    delegate ()
                    {
                        rotateSmall = true;
                    },
                    new Left(0.11f),
                    new Top(0.125f));
            })
            .Add(timing * 0.36f, delegate ()
            {
                if(disapeared) return;

                anim.Play();

                // Each label gets two Overglow animations with mirrored colour pairs, grey to
                // white and then white to grey. The second one's callback re-applies the stroke
                // and sets the full-alpha green (0, 0.8431, 0, 1).
                labelTop.Animate(timing * 0.12f,
                    new Left(0.19f), new Animations.Label.Overglow(new Color(0.3f, 0.3f, 0.3f), 0.24f, 0.5f,
                                                                   new Color(1f, 1f, 1f), 0.24f, 0.5f));
                labelTop.Animate(timing * 0.12f, delegate ()
                {
                    labelTop.SDF_Effect_Stroke(new Color(0.04f, 0.10f, 0.05f), 0.18f, 0.28f);
                    labelTop.color = new Color(0, 0.8431f, 0, 1);
                }, new Left(0.20f), new Animations.Label.Overglow(new Color(1f, 1f, 1f), 0.24f, 0.5f,
                                                                  new Color(0.3f, 0.3f, 0.3f), 0.24f, 0.5f));
                labelBottom.Animate(timing * 0.12f, 
                    new Left(0.191f), new Animations.Label.Overglow(new Color(0.3f, 0.3f, 0.3f), 0.24f, 0.5f,
                                                                    new Color(1f, 1f, 1f), 0.24f, 0.5f));
                labelBottom.Animate(timing * 0.12f, delegate ()
                {
                    labelBottom.SDF_Effect_Stroke(new Color(0.04f, 0.10f, 0.05f), 0.18f, 0.28f);
                    labelBottom.color = new Color(0, 0.8431f, 0, 1);
                }, new Left(0.181f), new Animations.Label.Overglow(new Color(1f, 1f, 1f), 0.24f, 0.5f,
                                                                   new Color(0.3f, 0.3f, 0.3f), 0.24f, 0.5f));
                // Pulses each backing: animated toward alpha 2 over 0.3 × 0.12 = 0.036, and toward
                // alpha 0.5 over 0.3 × 0.5 = 0.15.
                labelTop.firstChild
                    .Animate(timing * 0.12f, new Animations.Color(1, 1, 1, 2));
                labelTop.firstChild
                    .Animate(timing * 0.5f, new Animations.Color(1, 1, 1, 0.5f));
                labelBottom.firstChild
                    .Animate(timing * 0.12f, new Animations.Color(1, 1, 1, 2));
                labelBottom.firstChild
                    .Animate(timing *0.5f, new Animations.Color(1, 1, 1, 0.5f));
            });
            
        }

        protected override void Disappear()
        {
            // Returns before base.Disappear when disapeared is already set, so a repeated call
            // does not restart the exit animations.
            if(disapeared) return;
            base.Disappear();
            
            // Exit timing: the gears fade over 0.15, and the backing fades while its holder
            // shrinks to 0.6 over 0.2. The labels start after 0.075 and take 0.1.
            float timing = 0.5f;
            // gearSmall is null when Appear returned early, so in that case only the base call
            // runs.
            if(gearSmall == null) return;
            gearSmall.FadeOut(timing * 0.3f);
            gearBig.FadeOut(timing * 0.3f);
            rombBack.Animate(timing * 0.4f, new Animations.Color(1, 1, 1, 0)).parentNode
                .Animate(timing * 0.4f, new Animations.Scale(new Vector2(0.6f, 0.6f)));

            // After the delay, the top label slides right to 0.38 and the bottom one left to 0,
            // both fading to alpha 0 along with their backings. Any exception from these calls is
            // caught and discarded.
            new LanteTra.Timer(timing * 0.15f,
                             delegate ()
                             {
                                    try
                                    {
                                        labelTop.Animate(timing * 0.2f,
                                           new Left(0.38f),
                                           new Animations.Color(0.84f, 0.84f, 0.84f, 0f))
                                           .firstChild
                                           .Animate(timing * 0.2f,
                                                new Animations.Color(1f, 1f, 1f, 0f));

                                        labelBottom.Animate(timing * 0.2f,
                                           new Left(0f),
                                           new Animations.Color(0.84f, 0.84f, 0.84f, 0f))
                                           .firstChild
                                           .Animate(timing * 0.2f,
                                                new Animations.Color(1f, 1f, 1f, 0f));
                                    }
                                    catch { }
                             },
                             "Shifting_Best.Disappear",
                             false);
            
        }

        public override void Update()
        {
            base.Update();
            // Does nothing until Appear has built the gears, and stops once the element is
            // removed.
            if(gearBig == null || removed) return;

            time += Time.deltaTime;

            // Example: at time 1.5 the big holder is at 120 and the small one at -150. Because the
            // small angle uses the same accumulated time, it starts at -time × 100 rather than 0
            // when rotateSmall becomes true.
            gearBig.parentNode.rotationAngle = time * 80f;
            if(rotateSmall)
                gearSmall.parentNode.rotationAngle = -time * 100f;
        }
    }
    
    /// <summary>
    /// Blue GOOD SHIFT variant with the same structure and state as Shifting_Best. It differs in
    /// colours, a 0.25 timing base, equal 0.30 backing widths, a 0.1 exit timer delay and no
    /// try/catch in the exit timer.
    /// </summary>
    public class Shifting_Good : Acivement
    {
        Label          labelTop;
        Label          labelBottom;
        TexturedRect   rombBack;
        TexturedRect   gearBig;
        TexturedRect   gearSmall;
        /// <summary>
        /// Set by the small gear's move-in callback; Update rotates the small gear only once it is
        /// true.
        /// </summary>
        bool           rotateSmall;
        /// <summary>
        /// Accumulated Time.deltaTime that both gear angles are computed from each frame.
        /// </summary>
        float          time;

        public Shifting_Good() : base()
        {
            
        }

        protected override void Appear()
        {
            base.Appear();
            // If disapeared is already set after base.Appear, nothing is built and the fields stay
            // null.
            if(disapeared) return;

            Atlas atlas = Atlas.Get("raceAchiv");
            // #11b9e900 is RGB (17, 185, 233) at alpha 0. 17/255 ≈ 0.066, 185/255 ≈ 0.725 and
            // 233/255 ≈ 0.913, which are the 66/1000, 725/1000 and 913/1000 components used by the
            // later animations.
            labelTop = new Label(new Unit(0.08f, SUnit.screenHeight))
                .SetText("GOOD")
                .SDF_Effect_Stroke(new Color(0.04f, 0.10f, 0.05f), 0.18f, 0.28f)
                .Render_VertexProcessing(RMode_VetrexProcess.morphMatrix)
                .SetMatrixMeshModif(new Vector4(0.00f, 0.00f, -0.23f, 0.00f))
                .Style("top:-0.005sh;left:0.05sh;" +
                       "color:#11b9e900;scale:1.2,1;width:0.16sh;height:0.1sh;")
                .SetOuter()
                .AppendTo(this)
            as Label;
            labelBottom = new Label(new Unit(0.08f, SUnit.screenHeight))
                .SetText("SHIFT")
                .SDF_Effect_Stroke(new Color(0.04f, 0.10f, 0.05f), 0.18f, 0.28f)
                .Render_VertexProcessing(RMode_VetrexProcess.morphMatrix)
                .SetMatrixMeshModif(new Vector4(0.00f, 0.00f, -0.23f, 0.00f))
                .Style("top:0.075sh;left:0.321sh;" +
                       "color:#11b9e900;scale:1.2,1;width:0.16sh;height:0.1sh;")
                .SetOuter()
                .AppendTo(this)
            as Label;
            Element rombHolder = new Rect()
                .Style("left:0.1sh;top:0.086sh;")
                .AppendTo(this)
                .Hide();
            rombBack = new TexturedRect()
                .Style("color:#7f7;center:0px;middle:0px;width:0.1289sh;height:0.153sh;color:#fff2;")
                .Render_VertexProcessing(RMode_VetrexProcess.morphMatrix)
                .SetMatrixMeshModif(new Vector4(0.00f, 0.00f, -0.23f, 0.00f))
                .AppendTo(rombHolder)
                .SetOuter()
                as TexturedRect;

            rombHolder.scale = new Vector2(0.65f, 0.65f);

            Element gearHolder = new Rect()
                .Style("width:1px;height:1px;left:0.07sh;top:0.05sh;")
                .AppendTo(this);
            gearBig = new TexturedRect()
                .SetSprite(atlas["shifting.gear"])
                .Style("z-index:10;center:0px;middle:0px;color:#fff0;")
                .AppendTo(gearHolder)
                .SetOuter()
                as TexturedRect;
            // Second holder, for the small gear. The 0.8 scale below affects only this holder.
            gearHolder = new Rect()
                .Style("width:1px;height:1px;left:0.14sh;top:0.135sh;")
                .AppendTo(this);
            gearSmall = new TexturedRect()
                .SetSprite(atlas["shifting.gear"])
                .Style("z-index:10;center:0px;middle:0px;color:#fff0;")
                .AppendTo(gearHolder)
                .SetOuter()
                as TexturedRect;
            gearHolder.scale = new Vector2(0.8f, 0.8f);

            // Uses blueClip, sampled now and played in the second queued step.
            SpriteAnimator anim = rombBack.PrepareAnimator();
            anim.clip = blueClip;
            anim.loopMode = SpriteAnimatorLoopMode.pingPong;
            anim.loopCount = 2;
            anim.Sample();

            // With 0.25, the label slide-in takes 0.165, the first step waits 0.075 and the second
            // waits 0.09.
            float timing = 0.25f;

            actionSec = new LanteTra.ActionSequence(5, true);

            labelTop.Animate(timing * 0.66f,
                new Left(0.17f),
                new Animations.Color(66.0f / 1000f, 725.0f / 1000f, 913.0f / 1000f, 0.5f));
            labelBottom.Animate(timing * 0.66f,
                new Left(0.211f),
                new Animations.Color(66.0f / 1000f, 725.0f / 1000f, 913.0f / 1000f, 0.5f));
            // The backings start tinted #dff3 and animate to (0.8, 1, 1, 0.8).
            new TexturedRect()
                .SetSprite(atlas["text.back"])
                .Style("z-index:-1;middle:0px;center:0px;height:0.075sh;width:0.30sh;color:#dff3;")
                .SetOuter(root)
                .AppendTo(labelTop)
                .Animate(0.6f * timing, new Animations.Color(0.8f, 1, 1, 0.8f));
            new TexturedRect()
                .SetSprite(atlas["text.back"])
                .Style("z-index:-1;middle:0px;center:0px;height:0.075sh;width:0.30sh;color:#dff3;")
                .SetOuter(root)
                .AppendTo(labelBottom)
                .Animate(0.6f * timing, new Animations.Color(0.8f, 1, 1, 0.8f));
            // Each delayed step re-checks disapeared, since Disappear may have run during the
            // wait.
            actionSec
            .Add(timing * 0.3f, delegate ()
            {
                if(disapeared) return;
                rombHolder.Show();
                rombHolder.Animate(timing * 0.40f, new Animations.Scale(Vector2.one));

                rombBack.Animate(timing * 0.30f, new Animations.Color(Color.white));
                gearBig.Animate(timing * 0.30f, new Animations.Color(Color.white));
                gearSmall.Animate(timing * 0.30f, new Animations.Color(Color.white));
                gearSmall.parentNode.Animate(timing * 0.35f,
                    delegate ()
                    {
                        rotateSmall = true;
                    },
                    new Left(0.11f),
                    new Top(0.125f));
            })
            .Add(timing * 0.36f, delegate ()
            {
                if(disapeared) return;

                anim.Play();

                // Same mirrored Overglow pair as the green variant, but with a green highlight
                // (0.15, 1, 0.15) instead of white. The callback sets the full-alpha blue.
                labelTop.Animate(timing * 0.12f,
                    new Left(0.19f), new Animations.Label.Overglow(new Color(0.3f, 0.3f, 0.3f), 0.24f, 0.5f,
                                                                   new Color(0.15f, 1, 0.15f), 0.24f, 0.5f));
                labelTop.Animate(timing * 0.12f, delegate ()
                {
                    labelTop.SDF_Effect_Stroke(new Color(0.04f, 0.10f, 0.05f), 0.18f, 0.28f);
                    labelTop.color = new Color(66.0f / 1000f, 725.0f / 1000f, 913.0f / 1000f, 1);
                }, new Left(0.20f), new Animations.Label.Overglow(new Color(0.15f, 1, 0.15f), 0.24f, 0.5f,
                                                                  new Color(0.3f, 0.3f, 0.3f), 0.24f, 0.5f));
                labelBottom.Animate(timing * 0.12f, 
                    new Left(0.191f), new Animations.Label.Overglow(new Color(0.3f, 0.3f, 0.3f), 0.24f, 0.5f,
                                                                    new Color(0.15f, 1, 0.15f), 0.24f, 0.5f));
                labelBottom.Animate(timing * 0.12f, delegate ()
                {
                    labelBottom.SDF_Effect_Stroke(new Color(0.04f, 0.10f, 0.05f), 0.18f, 0.28f);
                    labelBottom.color = new Color(66.0f / 1000f, 725.0f / 1000f, 913.0f / 1000f, 1);
                }, new Left(0.181f), new Animations.Label.Overglow(new Color(0.15f, 1, 0.15f), 0.24f, 0.5f,
                                                                   new Color(0.3f, 0.3f, 0.3f), 0.24f, 0.5f));
                // The backing pulse drops the red channel to 0.5 at its peak and returns it to
                // 0.8.
                labelTop.firstChild
                    .Animate(timing * 0.12f, new Animations.Color(0.5f, 1, 1, 2));
                labelTop.firstChild
                    .Animate(timing * 0.5f, new Animations.Color(0.8f, 1, 1, 0.5f));
                labelBottom.firstChild
                    .Animate(timing * 0.12f, new Animations.Color(0.5f, 1, 1, 2));
                labelBottom.firstChild
                    .Animate(timing * 0.5f, new Animations.Color(0.8f, 1, 1, 0.5f));
            });
        }

        protected override void Disappear()
        {
            // Returns before base.Disappear when disapeared is already set.
            if(disapeared) return;
            base.Disappear();

            float timing = 0.5f;
            // Null when Appear returned early; only the base call runs then.
            if(gearSmall == null) return;
            gearSmall.FadeOut(timing * 0.3f);
            gearBig.FadeOut(timing * 0.3f);
            rombBack.Animate(timing * 0.4f, new Animations.Color(1, 1, 1, 0)).parentNode
                .Animate(timing * 0.4f, new Animations.Scale(new Vector2(0.6f, 0.6f)));
            // The labels start after 0.5 × 0.2 = 0.1 and slide apart over 0.1 while they and their
            // backings fade to alpha 0.
            new LanteTra.Timer(timing * 0.2f,
                             delegate ()
                             {
                                 labelTop.Animate(timing * 0.2f,
                                    new Left(0.38f),
                                    new Animations.Color(0.84f, 0.84f, 0.84f, 0f))
                                    .firstChild
                                    .Animate(timing * 0.2f,
                                         new Animations.Color(1f, 1f, 1f, 0f));

                                 labelBottom.Animate(timing * 0.2f,
                                    new Left(0f),
                                    new Animations.Color(0.84f, 0.84f, 0.84f, 0f))
                                    .firstChild
                                    .Animate(timing * 0.2f,
                                         new Animations.Color(1f, 1f, 1f, 0f));
                             },
                             "Shifting_Good.Disappear",
                             false);
        }
        public override void Update()
        {
            base.Update();
            // Skips rotation until the gears exist and once the element is removed.
            if(gearBig == null || removed) return;

            time += Time.deltaTime;

            // The big gear turns at 80 per unit of time, and the small one turns the other way at
            // 100 once enabled.
            gearBig.parentNode.rotationAngle = time * 80f;
            if(rotateSmall)
                gearSmall.parentNode.rotationAngle = -time * 100f;
        }
    }
}
