/*
 * Plays the level-up sequence over a parent element: a cup with branches, flags and ten feathers
 * taken from a temporarily locked atlas, the new level number, a banner and a centered row of
 * reward icons. Execute builds all of it and registers Update with an UpdatableObject. Update runs
 * a two-second intro driven by AnimationCurves over normalized progress, then grants every reward
 * and shows a continue prompt. A tap in the idle state starts a 0.4 s fade-out. After that, Remove
 * disables the updatable, unlocks the atlas, removes the elements, unloads the icon bundle and
 * calls Complited.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LanteTra;
using LanteTra.UI;
using UnityEngine;
using LanteTra.Math;
using DB.Progress;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI.Rewards
{
    public class LevelUp : DB.Activty.RewardAction
    {
        /// <summary>
        /// idle means the intro is finished and a tap is awaited; initFade means the intro is
        /// playing; outFade means the fade-out is running before Remove.
        /// </summary>
        private enum Routine
        {
            idle,
            initFade,
            outFade
        }

        /// <summary>
        /// Set in Execute and unlocked in Remove; sprites from it are backed by a locked atlas only
        /// between those two calls.
        /// </summary>
        public static Atlas atlas;

        private TexturedRect backGlow;
        private TexturedRect leftBracket;
        private TexturedRect rightBracket;

        private TexturedRect cup;
        private TexturedRect leftBranch;
        private TexturedRect rightBranch;

        private TexturedRect labelBack;

        private TexturedRect leftFlag;
        private TexturedRect rightFlag;

        private TexturedRect[] feathers;

        private UpdatableObject upObject;
        private Routine currentRoutine;

        //Routine.initFade
        private AnimationCurve backgroundFade;
        /// <summary>
        /// Intro curves, built from strings in Execute and sampled in Update with progress from 0
        /// to 1.
        /// </summary>
        private AnimationCurve bracketFade;
        private AnimationCurve bracketMove;

        private AnimationCurve holderScale;

        private AnimationCurve cupFade;
        private AnimationCurve branchRotation;

        private AnimationCurve featherRotation;
        private AnimationCurve featherFade;

        private AnimationCurve flagFade;
        private AnimationCurve flagRotation;

        private AnimationCurve labelBackFade;
        private AnimationCurve labelFade;

        private AnimationCurve rewardFade;
        private AnimationCurve rewardOffset;

        private Element mainHolder;
        private Label levelLabel;
        private Label textLabel;
        private Label continueLabel;

        private int currentLevel;
        /// <summary>
        /// Kept in the same order as icons, since Execute builds icons[i] from rewards[i].
        /// </summary>
        private List<ProgressReward> rewards;
        private Element[] icons;

        public LevelUp(int level, List<ProgressReward> rewards)
        {
            this.currentLevel = level;
            this.rewards = rewards;
        }

        protected override void Execute(System.Action onComplited, Element parentElement)
        {
            base.Execute(onComplited, parentElement);

            //Загружаем иконки
            BundleManager.LoadBundle("textures/gui/bmp_icons_small", "icon_small");

            // Locked for the lifetime of the screen and released by UnlockTemporary in Remove;
            // every sprite below is taken from it.
            atlas = Atlas.LockTemporary("texture/gui/atlas/levelUp/", "levelUp");

            //Задник подсвечивающий блики на полоске
            backGlow = new TexturedRect().SetSprite(atlas["backGlow"], SpriteSetMode.textureOnly).Style("width:1.0197sh;height:0.5894sh;center:0px;middle:-0.0776sh;").AppendTo(parentElement) as TexturedRect;

            //Скобки
            leftBracket = new TexturedRect().SetSprite(atlas["bracket"], SpriteSetMode.textureAndSize).Style("middle:-0.12sh;z-index:10;").AppendTo(parentElement) as TexturedRect;
            // FlopU gives the same atlas sprite flipped along U, so one image serves both sides;
            // branches, flags and feathers reuse this.
            rightBracket = new TexturedRect().SetSprite(atlas["bracket"].FlopU(), SpriteSetMode.textureAndSize).Style("middle:-0.12sh;z-index:10;").AppendTo(parentElement) as TexturedRect;

            //Основной холдер с картинками
            mainHolder = new LanteTra.UI.Rect().Style("center:0px;middle:-0.1sh;z-index:10;").AppendTo(parentElement);

            //чаша
            cup = new TexturedRect().SetSprite(atlas["cup"], SpriteSetMode.textureAndSize).Style("middle:0px;center:0px;z-index:10;").SetOuter(true).AppendTo(mainHolder) as TexturedRect;
            // Screen height in pixels; the pivot values below are fractions of it.
            float height = parentElement.owner.screenHeight;

            //ветки
            leftBranch = new TexturedRect().SetSprite(atlas["branch"].FlopU(), SpriteSetMode.textureAndSize).SetPivot(new Vector2(0.371f * height, 0)).Style("left:-0.02sh;top:0.15sh;").SetOuter(true).AppendTo(mainHolder) as TexturedRect;
            rightBranch = new TexturedRect().SetSprite(atlas["branch"], SpriteSetMode.textureAndSize).SetPivot(new Vector2(0.0263f * height, 0)).Style("left:0.02sh;top:0.15sh;").SetOuter(true).AppendTo(mainHolder) as TexturedRect;

            //флажки
            leftFlag = new TexturedRect().SetSprite(atlas["flag"].FlopU(), SpriteSetMode.textureAndSize).SetPivot(new Vector2(0.2236f * height, 0.0f)).Style("left:-0.015sh;top:-0.12sh;z-index:2;").SetOuter(true).AppendTo(mainHolder) as TexturedRect;
            rightFlag = new TexturedRect().SetSprite(atlas["flag"], SpriteSetMode.textureAndSize).Style("left:0.015sh;top:-0.12sh;z-index:2;").SetOuter(true).AppendTo(mainHolder) as TexturedRect;

            //перья
            feathers = new TexturedRect[10];
            // Ten feathers form five left/right pairs: even indices go left, odd indices go right,
            // and step = i / 2 numbers the pair from 0 to 4.
            for (int i = 0; i < feathers.Length; i++)
            {
                bool left = (i % 2) == 0;
                int step = i / 2;

                TexturedRect f = new TexturedRect().SetSprite(left ? atlas["feather"].FlopU() : atlas["feather"], SpriteSetMode.textureAndSize).SetOuter(true).AppendTo(mainHolder) as TexturedRect;
                // Each pair sits 0.02 sh further down than the previous one, starting at -0.1 sh,
                // with z-index rising from 3 to 7.
                f.top = new Unit(step * 0.02f - 0.1f, SUnit.screenHeight);
                f.zIndex = 3 + step;
                if (left)
                {
                    // Pairs spread outward by 0.003 sh per step, and only the left feathers get a
                    // pivot.
                    f.left = new Unit(-0.02f - step * 0.003f, SUnit.screenHeight);
                    f.SetPivot(new Vector2(0.2039f * height, 0));
                }
                else
                {
                    f.left = new Unit(0.02f + step * 0.003f, SUnit.screenHeight);
                }

                // Scale drops by 0.3 times a value interpolated from 0 to 0.6 as step / 4 runs
                // from 0 to 1, so outer pairs are drawn smaller.
                float scale = 1 - LanteTra.Math.Interpolation.HermiteCubicSimple(0, 0.6f, step / 4f) * 0.3f;
                f.scale = new Vector2(scale, scale);
                feathers[i] = f;
            }

            //Номер уровня
            levelLabel = new Label(new Unit(0.12f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetText(currentLevel.ToString(), false).SetColorFilling(new Color(0.32941177f, 0.23137255f, 0.14509805f), new Color(0.1882353f, 0.10980392f, 0.023529412f), FontColorFilling.verticalGradient).Style("width:0.15sh;height:0.1sh;z-index:12;center:0px;middle:-0.06sh;color:#ffffff00;").SetOuter(true).AppendTo(mainHolder) as Label;
            //animation
            levelLabel.Animate(1, new Animations.Delay()).Animate(0.3f, () =>
            {
                // After the 1 s delay, the label, which was created transparent (#ffffff00), is
                // made white while the overglow animations run.
                levelLabel.color = Color.white;
            }, new Animations.Label.Overglow(Color.black, 0.25f, 0.5f, Color.white, 0.25f, 0.5f)).Animate(0.15f, new Animations.Label.Overglow(Color.white, 0.25f, 0.5f, Color.white, 0.9f, 0.2f));

            //плашка
            labelBack = new TexturedRect().SetSprite(atlas["textBack"].FlopU(), SpriteSetMode.textureAndSize).Style("width:100%;bottom:0.27sh;z-index:10;").AppendTo(parentElement) as TexturedRect;
            // Parented to labelBack, so it fades with it through FadeOutRecursively.
            textLabel = new Label(new Unit(0.1f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetText(Localization.GetString("race.ending.levelUp"), false).Style("width:100%;height:0.0828sh;top:-0.014sh;color:#6dcff6;").AppendTo(labelBack) as Label;

            //continueLabel
            continueLabel = new Label(new Unit(0.05f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetText(Localization.GetString("race.ending.tapToContinue"), false).Style("width:100%;height:0.06sh;bottom:0.02sh;color:#777;z-index:10;").Hide().AppendTo(parentElement) as Label;

            //Награды
            float phieght = parentElement.owner.screenHeight;
            // Reward icons are spaced 0.16 screen heights apart.
            float iconPodd = 0.16f * phieght;

            // Centers the row: screen width, minus the span between the first and last left edges,
            // minus one slot width (0.1092 sh), halved. Example: 1920×1080 with three rewards
            // gives spacing 172.8 and (1920 − 345.6 − 117.9) / 2 ≈ 728.2, so the icons start at
            // about 728, 901 and 1074 px.
            float pOffset = (parentElement.owner.screenWidth - iconPodd * (rewards.Count - 1) - 0.1092f * phieght) * 0.5f;

            icons = new Element[rewards.Count];

            for (int i = 0; i < rewards.Count; i++)
            {
                ProgressReward reward = rewards[i];

                // Each reward builds its own element; Update later tints its first two children,
                // so the element needs at least two.
                Element el = reward.CreateIcon();
                el.Style("bottom:0.13sh;").AppendTo(parentElement);
                el.left = new Unit(pOffset + i * iconPodd);

                icons[i] = el;
            }

            upObject = new UpdatableObject(Update, -1);
            upObject.Enable();
            // The intro state is set here, and the curves it samples are assigned below, before
            // the Update(0) call.
            currentRoutine = Routine.initFade;

            backgroundFade = LanteTra.Tools.Unity.Common.CurveDeserealize("0:0:14.03215:14.03215;0.167:1:0.03061099:0.03061099;0.75:0:0.0286694:0.0286694");
            bracketFade = LanteTra.Tools.Unity.Common.CurveDeserealize("0:0:2.382092:2.382092;0.5:1:0.5147092:0.5147092");
            bracketMove = LanteTra.Tools.Unity.Common.CurveDeserealize("0:0:1.619823:1.619823;1:1:0.1322295:0.1322295");

            holderScale = LanteTra.Tools.Unity.Common.CurveDeserealize("0:0.65:0.9856548:0.9856548;0.594438:0.9991124:0.1782535:0.1782535");

            cupFade = LanteTra.Tools.Unity.Common.CurveDeserealize("0:0:0:0;0.54:1:3.342501:3.342501");
            branchRotation = LanteTra.Tools.Unity.Common.CurveDeserealize("-0.001316209:60.06721:48.59604:48.59604;0.5923995:89.52569:1:1");

            flagFade = LanteTra.Tools.Unity.Common.CurveDeserealize("0.25:0:1:1;0.565:1:7.079188:7.079188");
            flagRotation = LanteTra.Tools.Unity.Common.CurveDeserealize("0.25:44.87406:-152.1636:-152.1636;0.55:0:-34.39232:-34.39232");

            featherRotation = LanteTra.Tools.Unity.Common.CurveDeserealize("0.333:-10:166.0991:166.0991;0.666:30:1:1");
            featherFade = LanteTra.Tools.Unity.Common.CurveDeserealize("0.33:0:0.0814249:0.0814249;0.66:1:4.90855:4.90855");

            labelBackFade = LanteTra.Tools.Unity.Common.CurveDeserealize("0.5:0:5:5;0.7:1:5:5");
            labelFade = LanteTra.Tools.Unity.Common.CurveDeserealize("0.8:0:1:4.999999;1:1:4.999999:1");

            rewardFade = LanteTra.Tools.Unity.Common.CurveDeserealize("0.45:0:2.016691:2.016691;0.6:1:17.69769:17.69769");
            rewardOffset = LanteTra.Tools.Unity.Common.CurveDeserealize("0.45:0.051:0.5638691:0.5638691;0.615:0.09099999:0.02480083:0.02480083");

            // Applies the progress-0 frame at once, so every element starts in its initial curve
            // state rather than its style defaults.
            Update(0);

            LanteTra.UI.SoundManager.PlayIntarface("shared.level_up");

            // Taps during the intro are ignored because ParentFingerTap checks the state.
            parentElement.onTap += ParentFingerTap;
        }

        void ParentFingerTap(Element pSender, LanteTra.UI.Event pEvent)
        {
            // Acts only in idle, so a tap during the intro or a second tap during the fade does
            // nothing; the handler unsubscribes itself on the first tap it accepts.
            if (currentRoutine == Routine.idle)
            {
                pSender.onTap -= ParentFingerTap;

                currentRoutine = Routine.outFade;
                // Restarting the timer makes outFade measure its 0.4 s from the tap, matching the
                // fade durations started here.
                routineProgress = 0;
                leftBracket.FadeOut(0.4f);
                rightBracket.FadeOut(0.4f);
                mainHolder.FadeOutRecursively(0.4f);
                labelBack.FadeOutRecursively(0.4f);
                for (int i = 0; i < icons.Length; i++)
                {
                    icons[i].FadeOutRecursively(0.4f);
                }
                continueLabel.FadeOut(0.4f);
            }
        }

        float routineProgress;
        public void Update(float dT)
        {
            // Both active states share routineProgress, and it is reset when switching to outFade.
            routineProgress += dT;
            switch (currentRoutine)
            {
                case Routine.initFade:
                    // The intro lasts 2 s, so 1 s into it tProgress is 0.5.
                    float tProgress = routineProgress / (2);
                    // The clamp and the switch to idle happen in the tick that first reaches 2 s,
                    // so the rewards are granted exactly once and the final frame is drawn at
                    // tProgress 1.
                    if (tProgress >= 1)
                    {
                        tProgress = 1;
                        currentRoutine = Routine.idle;

                        //Реварды
                        for (int i = 0; i < rewards.Count; i++)
                        {
                            rewards[i].ApplayReward();
                        }
                        continueLabel.FadeIn(0.2f);
                    }

                    //Задник
                    float bgf = backgroundFade.Evaluate(tProgress);
                    backGlow.color = new Color(1, 1, 1, bgf);

                    //Скобки
                    Color c = new Color(1, 1, 1, bracketFade.Evaluate(tProgress));
                    leftBracket.color = c;
                    rightBracket.color = c;

                    // The brackets move symmetrically, to plus and minus 0.38 sh times the curve
                    // value from the center.
                    float bt = bracketMove.Evaluate(tProgress) * 0.38f;
                    leftBracket.center = new Unit(-bt, SUnit.screenHeight);
                    rightBracket.center = new Unit(bt, SUnit.screenHeight);

                    //Размер
                    float hs = holderScale.Evaluate(tProgress);
                    mainHolder.scale = new Vector2(hs, hs);

                    //Чаша
                    c = new Color(1, 1, 1, cupFade.Evaluate(tProgress));
                    cup.color = c;
                    leftBranch.color = c;
                    rightBranch.color = c;

                    // The branches take opposite signs, so they rotate as mirror images.
                    float rot = branchRotation.Evaluate(tProgress);
                    leftBranch.rotationAngle = rot;
                    rightBranch.rotationAngle = -rot;

                    //флажки
                    c = new Color(1, 1, 1, flagFade.Evaluate(tProgress));
                    leftFlag.color = c;
                    rightFlag.color = c;

                    // The flags are mirrored the same way, with the left one taking the negated
                    // angle.
                    rot = flagRotation.Evaluate(tProgress);
                    leftFlag.rotationAngle = -rot;
                    rightFlag.rotationAngle = rot;

                    //перья
                    for (int i = 0; i < feathers.Length; i++)
                    {
                        bool left = (i % 2) == 0;
                        int step = i / 2;

                        TexturedRect f = feathers[i];

                        // Each pair starts 0.084 later in normalized progress; step 4 lags by
                        // 0.336, about 0.67 s of the 2 s intro.
                        float t = tProgress - step * 0.084f;

                        rot = featherRotation.Evaluate(t);

                        if (left)
                        {
                            // Adds a fixed fan of 23° per pair on top of the animated angle,
                            // mirrored for the right side; for example, step 2 on the left gets
                            // rot − 46.
                            f.rotationAngle = rot - step * 23;
                        }
                        else
                        {
                            f.rotationAngle = -rot + step * 23;
                        }

                        f.color = new Color(1, 1, 1, featherFade.Evaluate(t));
                    }

                    labelBack.color = new Color(1, 1, 1, labelBackFade.Evaluate(tProgress));
                    textLabel.color = new Color(0.427f, 0.811f, 0.964f, labelFade.Evaluate(tProgress));

                    //награды !
                    for (int i = 0; i < icons.Length; i++)
                    {
                        Element icon = icons[i];
                        // Icons appear one after another, 0.06 of progress (0.12 s) apart.
                        float tr = tProgress - i * 0.06f;

                        float opc = rewardFade.Evaluate(tr);
                        Color opcC = new Color(1, 1, 1, opc);

                        // Only the first two children of each icon element are tinted.
                        icon.firstChild.color = opcC;
                        icon.firstChild.nextElement.color = opcC;

                        // Replaces the 0.13 sh bottom set in Execute with the curve value in
                        // screen heights.
                        icon.bottom = new Unit(rewardOffset.Evaluate(tr), SUnit.screenHeight);


                    }

                    break;
                case Routine.outFade:
                    // Removal waits for the 0.4 s fades started in ParentFingerTap.
                    if (routineProgress >= 0.4f)
                    {
                        Remove();
                    }
                    break;
            }
        }

        public void Remove()
        {

            // Updates stop first so that Update no longer touches elements that are about to be
            // removed.
            upObject.Disable();

            Atlas.UnlockTemporary("levelUp");

            mainHolder.Remove();

            leftBracket.Remove();
            rightBracket.Remove();

            backGlow.Remove();

            labelBack.Remove();

            continueLabel.Remove();

            for (int i = 0; i < icons.Length; i++)
            {
                icons[i].Remove();
            }

            // The bundle is released only after the icons that may show its textures have been
            // removed.
            BundleManager.UnloadBundle("icon_small");

            // Called last, after every element, the atlas lock and the bundle have been released.
            Complited();
        }
    }
}
