/*
 * Builds and plays a race achievement badge for a late shift. Two labels reading LATE and SHIFT
 * slide in first. Then a rhombus backdrop and two gear sprites appear, and the labels flash with
 * an overglow. Appear creates every element and queues the later stages on the ActionSequence kept
 * in actionSec; each stage returns early if the badge has already disappeared. Update spins both
 * gear holders every frame from accumulated time, and rotateSmall changes the small gear's speed.
 * Disappear fades the gears and rhombus, then slides the labels out after a short Timer.
 */
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using Rect = LanteTra.UI.Rect;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI.Race.Achivements
{
    public class Shifting_Late : Acivement
    {
        private Label labelTop;
        private Label labelBottom;
        private TexturedRect rombBack;
        private TexturedRect gearBig;
        private TexturedRect gearSmall;

        /// <summary>
        /// Set by the callback passed with the small gear holder's first move; after that, Update
        /// turns the small gear at -time*80 instead of -time*45.
        /// </summary>
        private bool rotateSmall;
        /// <summary>
        /// Seconds summed in Update, from which both gear angles are computed. For example, at 2 s
        /// the big gear holder sits at 160.
        /// </summary>
        private float time;


        public Shifting_Late()
        {
        }

        protected override void Appear()
        {
            // The base runs first; if the badge is already disappeared, nothing is built and the
            // gear fields stay null, which Disappear and Update both test for.
            base.Appear();
            if (disapeared)
                return;

            Atlas atlas = Atlas.Get("raceAchiv");

            // Both labels share the same stroke and the same morph matrix as the rhombus, so all
            // three are distorted the same way; later Left animations move them from these start
            // positions.
            labelTop = new Label(new Unit(0.08f, SUnit.screenHeight), TextAlign.left, TextVAlign.top)
                .SetText("LATE", false)
                .SDF_Effect_Stroke(new Color(1, 1, 0), 0.18f, 0.28f)
                .Render_VertexProcessing(RMode_VetrexProcess.morphMatrix)
                .SetMatrixMeshModif(new Vector4(0, 0, -0.23f, 0))
                .Style("top:-0.005sh;left:0.05sh;color:#ff000000;scale:1.2,1;width:0.16sh;height:0.1sh;")
                .SetOuter(true)
                .AppendTo(this) as Label;

            labelBottom = new Label(new Unit(0.08f, SUnit.screenHeight), TextAlign.left, TextVAlign.top)
                .SetText("SHIFT", false)
                .SDF_Effect_Stroke(new Color(1, 1, 0), 0.18f, 0.28f)
                .Render_VertexProcessing(RMode_VetrexProcess.morphMatrix)
                .SetMatrixMeshModif(new Vector4(0, 0, -0.23f, 0))
                .Style("top:0.075sh;left:0.321sh;color:#ff000000;scale:1.2,1;width:0.16sh;height:0.1sh;")
                .SetOuter(true)
                .AppendTo(this) as Label;

            // Hidden until the first stage shows it. It starts at scale 0.65 and is animated to
            // scale 1 there.
            Element rombHolder = new Rect()
                .Style("left:0.1sh;top:0.086sh;")
                .AppendTo(this)
                .Hide();

            rombBack = new TexturedRect()
                .Style("color:#7f7;center:0px;middle:0px;width:0.1289sh;height:0.153sh;color:#fff2;")
                .Render_VertexProcessing(RMode_VetrexProcess.morphMatrix)
                .SetMatrixMeshModif(new Vector4(0, 0, -0.23f, 0))
                .AppendTo(rombHolder)
                .SetOuter(true) as TexturedRect;
            rombHolder.scale = new Vector2(0.65f, 0.65f);

            // Each gear sits centered in a 1px holder, and Update rotates the holder, so the gear
            // turns about its own center.
            Element gearHolder = new Rect()
                .Style("width:1px;height:1px;left:0.07sh;top:0.05sh;")
                .AppendTo(this);
            gearBig = new TexturedRect()
                .SetSprite(atlas["shifting.gear"])
                .Style("z-index:10;center:0px;middle:0px;color:#fff0;")
                .AppendTo(gearHolder)
                .SetOuter(true) as TexturedRect;

            // The variable is reused; this second holder becomes gearSmall.parentNode, which the
            // first stage moves and Update rotates.
            gearHolder = new Rect()
                .Style("width:1px;height:1px;left:0.14sh;top:0.135sh;")
                .AppendTo(this);
            gearSmall = new TexturedRect()
                .SetSprite(atlas["shifting.gear"])
                .Style("z-index:10;center:0px;middle:0px;color:#fff0;")
                .AppendTo(gearHolder)
                .SetOuter(true) as TexturedRect;
            gearHolder.scale = new Vector2(0.8f, 0.8f);


            // The rhombus uses the shared red clip, ping-ponged twice. Sample shows the first
            // frame now, and Play is called only in the second stage.
            SpriteAnimator anim = rombBack.PrepareAnimator();
            anim.clip = Acivement.redClip;
            anim.loopMode = SpriteAnimatorLoopMode.pingPong;
            anim.loopCount = 2;
            anim.Sample();

            // All durations scale from this value. For example, the labels slide in over 0.25*0.66
            // = 0.165 s, and the stages are queued with delays of 0.075 s and 0.09 s.
            float timing = 0.25f;

            actionSec = new ActionSequence(5, true);

            labelTop.Animate(timing * 0.66f,
                new Animations.Left(0.17f),
                new Animations.Color(1, 0, 0, 0.5f)
                );
            labelBottom.Animate(timing * 0.66f,
                new Animations.Left(0.211f),
                new Animations.Color(1, 0, 0, 0.5f)
                );

            // These backdrop plates become the first child of each label; the second stage and
            // Disappear reach them through firstChild.
            new TexturedRect()
                .SetSprite(atlas["text.back"])
                .Style("z-index:-1;middle:0px;center:0px;height:0.075sh;width:0.30sh;color:#fdd3;")
                .SetOuter(root)
                .AppendTo(labelTop)
                .Animate(0.6f * timing,
                    new Animations.Color(1f, 0.8f, 0.6f, 0.8f));

            new TexturedRect()
                .SetSprite(atlas["text.back"])
                .Style("z-index:-1;middle:0px;center:0px;height:0.075sh;width:0.30sh;color:#fdd3;")
                .SetOuter(root)
                .AppendTo(labelBottom)
                .Animate(0.6f * timing,
                    new Animations.Color(1f, 0.8f, 0.6f, 0.8f));

            // Every queued action rechecks disapeared, because the badge may be dismissed before
            // the delay runs out.
            actionSec.Add(timing * 0.3f, () =>
            {
                if (disapeared)
                    return;
                rombHolder.Show();
                rombHolder.Animate(timing * 0.4f, new Animations.Scale(Vector2.one));
                rombBack.Animate(timing * 0.3f, new Animations.Color(Color.white));
                gearBig.Animate(timing * 0.3f, new Animations.Color(Color.white));
                gearSmall.Animate(timing * 0.3f, new Animations.Color(Color.white));
                // The small gear's holder moves in two chained steps. The callback given with the
                // first step sets rotateSmall.
                gearSmall.parentNode.Animate(timing * 0.35f, () => rotateSmall = true,
                    new Animations.Left(0.11f), new Animations.Top(0.125f))
                    .Animate(timing * 0.35f,
                        new Animations.Left(0.12f), new Animations.Top(0.13f));
            }).Add(timing * 0.36f, () =>
            {
                if (disapeared)
                    return;
                anim.Play();
                // Each label gets two chained moves: the overglow ramps in, then back out. The top
                // label steps right (0.19, then 0.2) while the bottom one steps left (0.191, then
                // 0.181).
                labelTop.Animate(timing * 0.12f,
                    new Animations.Left(0.19f),
                    new Animations.Label.Overglow(new Color(0.3f, 0.3f, 0.3f), 0.24f, 0.5f,
                        new Color(1, 0.9f, 0.3f), 0.24f, 0.5f));
                // The callback of the second move re-applies the stroke effect and sets the label
                // color to opaque red.
                labelTop.Animate(timing * 0.12f, () => labelTop.SDF_Effect_Stroke(new Color(1, 1, 0), 0.18f, 0.28f).color = new Color(1, 0, 0, 1),
                    new Animations.Left(0.2f),
                    new Animations.Label.Overglow(new Color(1, 0.9f, 0.3f), 0.24f, 0.5f,
                        new Color(0.3f, 0.3f, 0.3f), 0.24f, 0.5f));
                labelBottom.Animate(timing * 0.12f,
                    new Animations.Left(0.191f),
                    new Animations.Label.Overglow(new Color(0.3f, 0.3f, 0.3f), 0.24f, 0.5f,
                        new Color(1, 0.9f, 0.3f), 0.24f, 0.5f));
                labelBottom.Animate(timing * 0.12f, () =>
                labelBottom.SDF_Effect_Stroke(new Color(1, 1, 0), 0.18f, 0.28f).color = new Color(1, 0, 0, 1),
                    new Animations.Left(0.181f),
                    new Animations.Label.Overglow(new Color(1, 0.9f, 0.3f), 0.24f, 0.5f,
                        new Color(0.3f, 0.3f, 0.3f), 0.24f, 0.5f));
                // The plates flash to alpha 2, then settle to alpha 0.5.
                labelTop.firstChild.Animate(timing * 0.12f,
                    new Animations.Color(1, 0.8f, 0.3f, 2f))
                    .Animate(timing * 0.50f, new Animations.Color(1, 0.8f, 0.6f, 0.5f));
                labelBottom.firstChild.Animate(timing * 0.12f,
                    new Animations.Color(1, 0.8f, 0.3f, 2f))
                    .Animate(timing * 0.50f, new Animations.Color(1, 0.8f, 0.6f, 0.5f));
            });
        }

        protected override void Disappear()
        {
            // Checked before base.Disappear, so a repeated call returns at once.
            if (disapeared)
                return;
            base.Disappear();
            float timing = 0.5f;
            // A null gear means Appear returned before building anything, so there is nothing to
            // animate.
            if (gearSmall == null)
                return;
            gearSmall.FadeOut(timing * 0.3f);
            gearBig.FadeOut(timing * 0.3f);
            // The rhombus fades to alpha 0 while its holder shrinks to 0.6, both over 0.2 s.
            rombBack.Animate(timing * 0.4f,
                new Animations.Color(1, 1, 1, 0)).parentNode.Animate(timing * 0.4f,
                    new Animations.Scale(new Vector2(0.6f, 0.6f)));

            // The labels start leaving 0.075 s later (0.5*0.15): top slides to 0.38 and bottom to
            // 0.0, while text and plates fade over 0.1 s.
            new Timer(timing * 0.15f, () =>
            {
                labelTop.Animate(timing * 0.2f,
                    new Animations.Left(0.38f),
                    new Animations.Color(0.84f, 0.84f, 0.84f, 0))
                    .firstChild.Animate(timing * 0.2f,
                        new Animations.Color(1, 1, 1, 0));

                labelBottom.Animate(timing * 0.2f,
                    new Animations.Left(0.0f),
                    new Animations.Color(0.84f, 0.84f, 0.84f, 0))
                    .firstChild.Animate(timing * 0.2f,
                        new Animations.Color(1, 1, 1, 0));
            }, "Shifting_Late.Disappear");
        }

        public override void Update()
        {
            base.Update();
            // Skips spinning when Appear built nothing or the element has been removed.
            if (gearBig == null || removed)
                return;

            time += Time.deltaTime;

            // The gears turn in opposite directions. Because the angle is recomputed from total
            // time, changing the small gear's rate also changes its current angle; for example, at
            // time 0.2 it goes from -9 to -16.
            gearBig.parentNode.rotationAngle = time * 80;
            if (rotateSmall)
                gearSmall.parentNode.rotationAngle = -time * 80;
            else
                gearSmall.parentNode.rotationAngle = -time * 45;
        }
    }
}
