/*
 * Plays a reveal for a newly opened map region: a glow, two brackets sliding apart, a scaled-in
 * region map and a caption, then it waits for a tap. Execute locks the region atlas, builds the
 * elements on the parent, deserializes the curves, draws frame zero with Update(0), subscribes to
 * the parent's taps and calls Activty.Region.OpenRegion. Update runs initFade for 1.2 units of dT
 * and then sits in idle. A tap in idle starts outFade, whose 0.4 fades end in Remove, which
 * removes the elements, unlocks the atlas and reports completion.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using LanteTra.UI;
using DB.Activty;
using DB.Progress;

namespace DB.GUI.Race.RaceEnded
{
    public class RegionOpened : RewardAction
    {
        /// <summary>
        /// Static, so it is shared by all instances; it holds the atlas locked in Execute until
        /// Remove unlocks it.
        /// </summary>
        public static Atlas atlas;
        TexturedRect backGlow;
        TexturedRect leftBracket;
        TexturedRect rightBracket;
        TexturedRect map;
        TexturedRect labelBack;
        LanteTra.UpdatableObject upObject;
        Routine currentRoutine;
        AnimationCurve backgroundFade;
        AnimationCurve bracketFade;
        AnimationCurve bracketMove;
        AnimationCurve holderScale;
        AnimationCurve mapFade;
        AnimationCurve mapOffset;
        AnimationCurve branchRotation;
        AnimationCurve featherRotation;
        AnimationCurve featherFade;
        AnimationCurve flagFade;
        AnimationCurve flagRotation;
        AnimationCurve labelBackFade;
        AnimationCurve labelFade;
        AnimationCurve rewardFade;
        AnimationCurve rewardOffset;
        Element mainHolder;
        Label textLabel;
        Label continueLabel;
        int region;
        /// <summary>
        /// Time summed from dT since the current routine began; the tap handler resets it for
        /// outFade.
        /// </summary>
        float routineProgress;
        enum Routine
        {
            idle,
            initFade,
            outFade
        }
        public RegionOpened(int region)
        {
            this.region = region;
        }

        protected override void Execute(Action onComplited, Element parentElement)
        {
            base.Execute(onComplited, parentElement);

            atlas = Atlas.LockTemporary("texture/gui/atlas/regionOpened/", "regionOpened");


            backGlow = new TexturedRect().SetSprite(atlas["backGlow"], SpriteSetMode.textureOnly).Style(
                "width:1.0197sh;" +
                "height:0.5894sh;" +
                "center:0px;" +
                "middle:-0.0776sh;"
                ).AppendTo(parentElement) as TexturedRect;


            leftBracket = new TexturedRect().SetSprite(atlas["bracket"], SpriteSetMode.textureAndSize).Style(
                "middle:-0.12sh;" +
                "z-index:10;"
                ).AppendTo(parentElement) as TexturedRect;

            // Same bracket sprite mirrored with FlopU so the right bracket faces the left one.
            rightBracket = new TexturedRect().SetSprite(atlas["bracket"].FlopU(), SpriteSetMode.textureAndSize).Style(
                "middle:-0.12sh;" +
                "z-index:10;"
                ).AppendTo(parentElement) as TexturedRect;

            // The map hangs under this holder, so the single scale set on it in Update scales the
            // map too.
            mainHolder = new LanteTra.UI.Rect().Style(
                "center:0px;" +
                "middle:-0.1sh;" +
                "z-index:10;"
                ).AppendTo(parentElement);

            float height = parentElement.owner.screenHeight;
            // The sprite name comes from the region number; region 3, for example, uses
            // "region_3".
            map = new TexturedRect().SetSprite(atlas["region_" + region], SpriteSetMode.textureAndSize).Style(
                "center:0px;"
                ).SetOuter(true).AppendTo(mainHolder) as TexturedRect;

            labelBack = new TexturedRect().SetSprite(atlas["textBack"].FlopU(), SpriteSetMode.textureAndSize).Style(
                "width:100%;" +
                "bottom:0.27sh;" +
                "z-index:10;"
                ).AppendTo(parentElement) as TexturedRect;


            // A child of labelBack, so labelBack's recursive fade-out covers it.
            textLabel = new Label(0.1f.sh(), TextAlign.center, TextVAlign.top, null).SetText(LanteTra.Localization.GetString("race.ending.regionOpened"), false).Style(
                "width:100%;" +
                "height:0.0828sh;" +
                "top:-0.014sh;" +
                "color:#6dcff6;" +
                ""
                ).AppendTo(labelBack) as Label;

            // Hidden until initFade ends, when Update fades it in as the tap prompt.
            continueLabel = new Label(0.05f.sh(), TextAlign.center, TextVAlign.top, null).SetText(LanteTra.Localization.GetString("race.ending.tapToContinue"), false).Style(
                "width:100%;" +
                "height:0.06sh;" +
                "bottom:0.02sh;" +
                "color:#777;" +
                "z-index:10;"
                ).Hide().AppendTo(parentElement) as Label;

            float parentHeight = parentElement.owner.screenHeight;
            float parentCenter = 0.16f * parentHeight;

            upObject = new LanteTra.UpdatableObject(Update);
            upObject.Enable();
            currentRoutine = Routine.initFade;
            backgroundFade = LanteTra.Tools.Unity.Common.CurveDeserealize("0:0:14.03215:14.03215;0.167:1:0.03061099:0.03061099;0.75:0:0.0286694:0.0286694");
            bracketFade = LanteTra.Tools.Unity.Common.CurveDeserealize("0:0:2.382092:2.382092;0.5:1:0.5147092:0.5147092");
            bracketMove = LanteTra.Tools.Unity.Common.CurveDeserealize("0:0:1.619823:1.619823;1:1:0.1322295:0.1322295");
            holderScale = LanteTra.Tools.Unity.Common.CurveDeserealize("0:0.65:0.1445784:0.1445784;1:1:0.3660065:0.3660065");
            mapFade = LanteTra.Tools.Unity.Common.CurveDeserealize("0:0:0:0;1:1:0.386245:0.386245");
            mapOffset = LanteTra.Tools.Unity.Common.CurveDeserealize("0.09722222:-0.0001858736:0.004187979:0.004187979;1:-0.09:-0.003814205:-0.003814205");
            branchRotation = LanteTra.Tools.Unity.Common.CurveDeserealize("-0.001316209:60.06721:48.59604:48.59604;0.5923995:89.52569:1:1");
            flagFade = LanteTra.Tools.Unity.Common.CurveDeserealize("0.25:0:1:1;0.565:1:7.079188:7.079188");
            flagRotation = LanteTra.Tools.Unity.Common.CurveDeserealize("0.25:44.87406:-152.1636:-152.1636;0.55:0:-34.39232:-34.39232");
            featherRotation = LanteTra.Tools.Unity.Common.CurveDeserealize("0.333:-10:166.0991:166.0991;0.666:30:1:1");
            featherFade = LanteTra.Tools.Unity.Common.CurveDeserealize("0.33:0:0.0814249:0.0814249;0.66:1:4.90855:4.90855");
                        
            labelBackFade = LanteTra.Tools.Unity.Common.CurveDeserealize("0.5:0:5:5;0.7:1:5:5");
            labelFade = LanteTra.Tools.Unity.Common.CurveDeserealize("0.8:0:1:4.999999;1:1:4.999999:1");
            rewardFade = LanteTra.Tools.Unity.Common.CurveDeserealize("0.45:0:2.016691:2.016691;0.6:1:17.69769:17.69769");//кривая проявления наград
            rewardOffset = LanteTra.Tools.Unity.Common.CurveDeserealize("0.45:0.09:0.5638691:0.5638691;0.615:0.13:0.02480083:0.02480083");//кривая смещения наград
            // Applies the progress-0 state of every animated element at once, so nothing shows its
            // final look before the first tick.
            Update(0);

            parentElement.onTap += ParentFingerTap;
            Activty.Region.OpenRegion(region);
        }

        /// <summary>
        /// Acts only in idle, reached when initFade ends. It unsubscribes at once so a second tap
        /// cannot restart outFade.
        /// </summary>
        private void ParentFingerTap(Element pSender, LanteTra.UI.Event pEvent)
        {
            if (currentRoutine == Routine.idle)
            {
                pSender.onTap -= ParentFingerTap;
                currentRoutine = Routine.outFade;
                // Restarts the clock so outFade can wait out its 0.4 fades.
                routineProgress = 0;
                leftBracket.FadeOut(0.4f);
                rightBracket.FadeOut(0.4f);
                mainHolder.FadeOutRecursively(0.4f);
                labelBack.FadeOutRecursively(0.4f);
                continueLabel.FadeOut(0.4f);
            }
        }

        public void Update(float dT)
        {
            // Progress grows in every state, including idle; only the two handled states read it.
            routineProgress += dT;
            switch (currentRoutine)
            {
                case Routine.initFade:
                    {
                        float relativeTime;
                        // The intro spans 1.2 units of progress: 0.6, for example, gives a
                        // relative time of 0.5, and every curve below is read at that one value.
                        relativeTime = routineProgress / 1.2f;
                        // At the end the time is clamped so this frame draws the final state; then
                        // the routine becomes idle and the tap prompt fades in.
                        if (relativeTime >= 1)
                        {
                            relativeTime = 1;
                            currentRoutine = Routine.idle;
                            continueLabel.FadeIn(0.2f);
                        }
                        float opacity = backgroundFade.Evaluate(relativeTime);
                        backGlow.color = new Color(1, 1, 1, opacity);

                        Color hlColor = new Color(1, 1, 1, bracketFade.Evaluate(relativeTime));
                        leftBracket.color = hlColor;
                        rightBracket.color = hlColor;
                        // Brackets sit at plus and minus the curve value times 0.38 screen
                        // heights, for example ±0.19 for a curve value of 0.5.
                        float hlOffset = bracketMove.Evaluate(relativeTime) * 0.38f;
                        leftBracket.center = new Unit(-hlOffset, SUnit.screenHeight);
                        rightBracket.center = new Unit(hlOffset, SUnit.screenHeight);

                        float mapScale = holderScale.Evaluate(relativeTime);
                        mainHolder.scale = new Vector2(mapScale, mapScale);

                        hlColor = new Color(1, 1, 1, mapFade.Evaluate(relativeTime));
                        map.color = hlColor;
                        map.middle = new Unit(mapOffset.Evaluate(relativeTime), SUnit.screenHeight);

                        labelBack.color = new Color(1, 1, 1, labelBackFade.Evaluate(relativeTime));
                        // The RGB matches the caption's #6dcff6 style (0x6d/255 ≈ 0.427, 0xcf/255
                        // ≈ 0.811, 0xf6/255 ≈ 0.964), so only alpha animates.
                        textLabel.color = new Color(0.427f, 0.811f, 0.964f, labelFade.Evaluate(relativeTime));

                        break;
                    }
                case Routine.outFade:
                    // Waits the same 0.4 used by the fades started in ParentFingerTap before
                    // removing everything.
                    if (routineProgress >= 0.4f)
                        Remove();
                    break;
            }
        }

        /// <summary>
        /// Stops updates, unlocks the atlas by the name used in Execute, removes the elements added
        /// to the parent and calls the base Complited; map and textLabel hang under mainHolder and
        /// labelBack.
        /// </summary>
        public void Remove()
        {
            upObject.Disable();
            Atlas.UnlockTemporary("regionOpened");
            mainHolder.Remove();
            leftBracket.Remove();
            rightBracket.Remove();
            backGlow.Remove();
            labelBack.Remove();
            continueLabel.Remove();

            Complited();
        }
    }
}
