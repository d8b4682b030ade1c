/*
 * Plays a timed chest-upgraded banner as one reward step and waits for a tap before finishing.
 * Execute builds a glow, two brackets, a scaled holder with the chest icon, a text strip and a
 * hidden continue label. It then starts an UpdatableObject that calls Update each tick. Update
 * runs a small state machine on currentRoutine: initFade drives alpha, position and scale from
 * animation curves over 1.2 seconds, idle waits for a tap, and outFade waits 0.4 seconds while the
 * elements fade out. Remove then stops updates, releases the atlas, detaches the elements and
 * calls Complited.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LanteTra;
using LanteTra.UI;
using LanteTra.Tools.Unity;
using DB;
using DB.GUI.Race.RaceEnded;
using DB.GUI.Race.RaceEnded.Results;
using DB.GUI;
using DB.Activty;
using DB.Cards;

namespace DB.GUI.Race.RaceEnded
{
    public class ChestsUpgrade : RewardAction
    {
        /// <summary>
        /// Phases of the banner. Update moves initFade to idle, and a tap in idle moves it to
        /// outFade. idle is also the default value before Execute runs.
        /// </summary>
        enum Routine
        {
            idle,
            initFade,
            outFade,

        }

        /// <summary>
        /// This field is static, so the atlas locked most recently is shared by all instances.
        /// Sprites are read from it during Execute.
        /// </summary>
        public static Atlas atlas;
        TexturedRect backGlow, leftBracket, rightBracket, map, labelBack;
        UpdatableObject upObject;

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
        int tier;

        /// <summary>
        /// Seconds spent in the current routine. It accumulates the dT passed to Update and is
        /// reset to 0 when the out fade starts.
        /// </summary>
        float routineProgress;

        public ChestsUpgrade(Element parent, int tier)
        {
            this.parentElement = parent;
            this.tier = tier;
        }

        protected override void Execute(Action onComplited, Element parentElement)
        {
            base.Execute(onComplited, parentElement);

            atlas = Atlas.LockTemporary("texture/gui/atlas/chestUpgraded/", "chestUpgraded");

            this.backGlow = new TexturedRect().SetSprite(atlas["backGlow"], SpriteSetMode.textureOnly)
                .Style("width:1.0197sh;height:0.5894sh;center:0px;middle:-0.0776sh;")
                .AppendTo(this.parentElement) as TexturedRect;

            this.leftBracket = new TexturedRect().SetSprite(atlas["bracket"], SpriteSetMode.textureAndSize)
                .Style("middle:-0.12sh;z-index:10;")
                .AppendTo(this.parentElement) as TexturedRect;

            // Uses the same sprite as the left bracket, taken through FlopU. Update places the two
            // brackets at mirrored offsets.
            this.rightBracket = new TexturedRect().SetSprite(atlas["bracket"].FlopU(), SpriteSetMode.textureAndSize)
                .Style("middle:-0.12sh;z-index:10;")
                .AppendTo(this.parentElement) as TexturedRect;

            this.mainHolder = new LanteTra.UI.Rect()
                .Style("center:0px;middle:-0.1sh;z-index:10;")
                .AppendTo(this.parentElement);

            var parentHeight = this.parentElement.owner.screenHeight;


            // The icon is a child of mainHolder, so the holder's animated scale also scales it.
            this.map = new TexturedRect().SetSprite(atlas["chestIcon"], SpriteSetMode.textureAndSize)
                .Style("center:0px;")
                .SetOuter(true)
                .AppendTo(this.mainHolder) as TexturedRect;

            this.labelBack = new TexturedRect().SetSprite(atlas["textBack"].FlopU(), SpriteSetMode.textureAndSize)
                .Style("width:100%;bottom:0.27sh;z-index:10;")
                .AppendTo(this.parentElement) as TexturedRect;

            this.textLabel = new Label(new Unit(0.1f, SUnit.screenHeight), TextAlign.center)
                .SetText(Localization.GetString("race.ending.chestUpgraded"))
                .Style("width:100%;height:0.0828sh;top:-0.014sh;color:#6dcff6;")
                .AppendTo(this.labelBack) as Label;

            this.continueLabel = new Label(new Unit(0.05f, SUnit.screenHeight), TextAlign.center)
                .SetText(Localization.GetString("race.ending.tapToContinue"))
                .Style("width:100%;height:0.06sh;bottom:0.02sh;color:#777;z-index:10;").Hide()
                .AppendTo(this.parentElement) as Label;
            
        
            var labelTextHeight = this.parentElement.owner.screenHeight;
            var iconSize = 0.16f * labelTextHeight;

            // Update is called through this object until Remove disables it.
            upObject = new UpdatableObject(Update, -1f);
            upObject.Enable();

            // This must be set before the first Update call. Left at the default idle, Update
            // would animate nothing and the first tap would start the exit.
            currentRoutine = Routine.initFade;

            backgroundFade = Common.CurveDeserealize("0:0:14.03215:14.03215;0.167:1:0.03061099:0.03061099;0.75:0:0.0286694:0.0286694");
            bracketFade = Common.CurveDeserealize("0:0:2.382092:2.382092;0.5:1:0.5147092:0.5147092");
            bracketMove = Common.CurveDeserealize("0:0:1.619823:1.619823;1:1:0.1322295:0.1322295");
            holderScale = Common.CurveDeserealize("0:0.65:0.1445784:0.1445784;1:1:0.3660065:0.3660065");
            mapFade = Common.CurveDeserealize("0:0:0:0;1:1:0.386245:0.386245");
            mapOffset = Common.CurveDeserealize("0.09722222:0.0598513:0.004187979:0.004187979;1:-0.02996283:-0.003814205:-0.003814205");
            branchRotation = Common.CurveDeserealize("-0.001316209:60.06721:48.59604:48.59604;0.5923995:89.52569:1:1");
            branchRotation = Common.CurveDeserealize("-0.001316209:60.06721:48.59604:48.59604;0.5923995:89.52569:1:1");
            flagFade = Common.CurveDeserealize("0.25:0:1:1;0.565:1:7.079188:7.079188");
            flagRotation = Common.CurveDeserealize("0.25:44.87406:-152.1636:-152.1636;0.55:0:-34.39232:-34.39232");
            featherRotation = Common.CurveDeserealize("0.333:-10:166.0991:166.0991;0.666:30:1:1");
            featherFade = Common.CurveDeserealize("0.33:0:0.0814249:0.0814249;0.66:1:4.90855:4.90855");
            labelBackFade = Common.CurveDeserealize("0.5:0:5:5;0.7:1:5:5");
            labelFade = Common.CurveDeserealize("0.8:0:1:4.999999;1:1:4.999999:1");
            rewardFade = Common.CurveDeserealize("0.45:0:2.016691:2.016691;0.6:1:17.69769:17.69769");
            rewardOffset = Common.CurveDeserealize("0.45:0.09:0.5638691:0.5638691;0.615:0.13:0.02480083:0.02480083");


            // Applies the curve values at progress 0 right away, so the elements show their
            // starting alpha, position and scale before the first tick instead of their style
            // defaults.
            Update(0);
            // Taps anywhere on the parent are handled, but ParentFingerTap ignores them until the
            // intro has finished.
            this.parentElement.onTap += ParentFingerTap;
        }

        void ParentFingerTap(Element pSender, LanteTra.UI.Event pEvent)
        {
            // Only a tap in idle starts the exit, so taps during the intro do nothing. The handler
            // is removed so that a second tap cannot restart outFade.
            if (currentRoutine == Routine.idle)
            {
                pSender.onTap -= ParentFingerTap;
                currentRoutine = Routine.outFade;
                routineProgress = 0;

                // Each element fades over 0.4 seconds, the same span Update waits in outFade
                // before removing them.
                this.leftBracket.FadeOut(0.4f);
                this.rightBracket.FadeOut(0.4f);
                this.mainHolder.FadeOutRecursively(0.4f);
                this.labelBack.FadeOutRecursively(0.4f);
                this.continueLabel.FadeOut(0.4f);
            }
            else
            {
                return;
            }
        }

        public void Update(float dT)
        {
            routineProgress += dT;
            switch (currentRoutine)
            {
                case Routine.initFade:
                    // Normalises elapsed time to 0..1 over 1.2 seconds: at 0.6 seconds every curve
                    // is sampled at 0.5.
                    var mulProgress = routineProgress / 1.20f;
                    if (mulProgress >= 1)
                    {
                        // Clamped so the last intro frame samples the curves at exactly 1, leaving
                        // every element at its end value when idle begins.
                        mulProgress = 1;
                        currentRoutine = Routine.idle;
                        this.continueLabel.FadeIn(0.2f);
                    }

                    var fadeProgress = backgroundFade.Evaluate(mulProgress);
                    this.backGlow.color = new Color(1, 1, 1, fadeProgress);

                    var bracketColor = new Color(1, 1, 1, bracketFade.Evaluate(mulProgress));
                    this.leftBracket.color = bracketColor;
                    this.rightBracket.color = bracketColor;

                    // Each bracket's distance from the centre in screen heights, reaching 0.38
                    // when the curve reads 1. The left bracket takes the negative value.
                    var bracketOffset = bracketMove.Evaluate(mulProgress) * 0.38f;
                    this.leftBracket.center = new Unit(-bracketOffset, SUnit.screenHeight);
                    this.rightBracket.center = new Unit(+bracketOffset, SUnit.screenHeight);

                    // This local shadows the field of the same name, so the curve is read through
                    // this.
                    var holderScale = this.holderScale.Evaluate(mulProgress);
                    this.mainHolder.scale = new Vector2(holderScale, holderScale);

                    bracketColor = new Color(1, 1, 1, this.mapFade.Evaluate(mulProgress));
                    this.map.color = bracketColor;
                    this.map.middle = new Unit(this.mapOffset.Evaluate(mulProgress), SUnit.screenHeight);

                    this.labelBack.color = new Color(1, 1, 1, this.labelBackFade.Evaluate(mulProgress));

                    // The RGB matches the label's #6dcff6 style colour (109/255 ≈ 0.427, 207/255 ≈
                    // 0.811, 246/255 ≈ 0.964), so only the alpha changes.
                    this.textLabel.color = new Color(0.427f, 0.811f, 0.964f, this.labelFade.Evaluate(mulProgress));

                    break;
                case Routine.outFade:
                    // By now the fades started in ParentFingerTap have had their 0.4 seconds. The
                    // return leaves Update straight after teardown.
                    if (routineProgress >= 0.4f)
                    {
                        this.Remove();
                        return;
                    }
                    break;
            }

        }

        public void Remove()
        {
            // Updates stop first so no later tick touches removed elements. Complited comes last
            // so the next reward step starts only after this one is gone.
            upObject.Disable();
            Atlas.UnlockTemporary("chestUpgraded");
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
