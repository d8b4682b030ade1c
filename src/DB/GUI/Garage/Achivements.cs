/*
 * Shows an achievements screen as two swipeable pages of rows. Each row has an icon, a title with
 * progress text, a description and three stage marks. MenuAchivements locks a shared texture
 * atlas, builds one AchivementList per PageSlider page and fills it, then on each frame forwards
 * Update only to the list on the visible page. Tapping a row marks it to grow and any other open
 * row to shrink, and the list's Update then animates row heights over about a fifth of a second,
 * restacking the rows so each starts where the previous one ends. Every row looks its sprites up
 * by name in the shared atlas, which is released in Remove.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LanteTra;
using DB.Progress;
using DB.Cars;
using DB.GUI.Garage;
using LanteTra.UI;
using LanteTra.UI.Advanced;
using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font;

namespace DB.GUI.Garage
{
    public class MenuAchivements : Menu
    {
        /// <summary>
        /// One row's data, its built element tree and its open/closed state. The state moves min →
        /// maximazing → max → minimazing → min, and the two transitional states last only until the
        /// owning list's animation finishes.
        /// </summary>
        private class Achivement
        {
            public enum Stste { min, max, maximazing, minimazing }
            public Stste state;

            public string title;
            public string icon;
            public string desctiption;
            public string progress;
            public int id;
            /// <summary>
            /// Number of filled stage marks out of three.
            /// </summary>
            public int stage;
            /// <summary>
            /// Root element of the row, set by CreateGUI. Highlight and the list's layout code read
            /// it, so it is null until CreateGUI has run.
            /// </summary>
            public Rect gui;

            public Achivement(int id, string progress, string title, string desc, string icon)
            {
                this.title = title;
                this.desctiption = desc;
                this.icon = icon;
                this.id = id;
                this.state = Stste.min;
                this.progress = progress;
                // The stage comes from the id alone and falls in 0 to 2. For example, id 3 gives
                // (8 + 3) % 3 = 2 and id 5 gives (32 + 5) % 3 = 1.
                this.stage = ((1 << id) + id) % 3;
            }

            public Rect CreateGUI()
            {
                // The row starts at the collapsed height of 0.1174sh. The list overwrites its
                // height and top on every animation frame.
                gui = new Rect().SetName("Skill_" + id).Style("width:100%;height:0.1174sh;pixel-correction:0,0.0681,0,0.071#sh;left:0px;color:#fff1;") as Rect;

                // The names given here and below ("iconBack", "titleBack", "left", "right") are
                // the keys Highlight uses to find these elements again.
                Element iconBack = new TexturedRect().SetSprite(atlas["background.loop"]).Style("width:0.1789sh;left:0.0039sh;")
                    .AppendTo(gui).SetName("iconBack");
                new TexturedRect().SetSprite(atlas["background.left"]).Style("right:100%;").AppendTo(iconBack).SetOuter(true).SetName("left");
                new TexturedRect().SetSprite(atlas["background.right"]).Style("left:100%;").AppendTo(iconBack).SetOuter(true).SetName("right");

                Element icon = new TexturedRect().SetSprite(atlas[this.icon]).Style("center:0px;middle:0px;").AppendTo(iconBack);

                Element titleBack = new TexturedRect().SetSprite(atlas["background.loop"])
                    .Style("width:100%;pixel-correction:0,0.0605,0,0.2#sh;").AppendTo(gui).SetName("titleBack");
                new TexturedRect().SetSprite(atlas["background.left"]).Style("right:100%;").AppendTo(titleBack).SetOuter(true).SetName("left");
                new TexturedRect().SetSprite(atlas["background.rightArrow"]).Style("left:100%;").AppendTo(titleBack).SetOuter(true).SetName("right");

                // One font instance is shared by all three labels of the row.
                var palaceBormozka = Font.Get(null);
                new Label(palaceBormozka, new Unit(0.0600f, SUnit.screenHeight), TextAlign.left, TextVAlign.top).SetLineHeight(1)
                    .SDF_SetThreshold(0.09f, 0.5f).SetText(title).Style("width:0.4sh;;height:0.072sh;top:0.02sh;left:0.0263sh;").AppendTo(titleBack);

                new Label(palaceBormozka, new Unit(0.0600f, SUnit.screenHeight), TextAlign.right, TextVAlign.top).SetLineHeight(1)
                    .SDF_SetThreshold(0.09f, 0.5f).SetText(progress).Style("width:0.26sh;height:0.072sh;top:0.02sh;right:0.35sh;").AppendTo(titleBack);

                // The description starts at 0.121sh, lower than the collapsed row height of
                // 0.1174sh but inside the expanded height of 0.2421sh.
                new Label(palaceBormozka, new Unit(0.0400f, SUnit.screenHeight), TextAlign.left, TextVAlign.top).SetLineHeight(1)
                    .SDF_SetThreshold(0.09f, 0.5f).SetText(desctiption).Style("width:100%;height:0.107sh;top:0.1210sh;pixel-correction:0,0.05,0,0.05#sh;color:#8ed6f3;").AppendTo(gui);

                // Здесь добавление стадий!
                for (int i = 0; i < 3; i++)
                {
                    // Marks run left to right: i = 0 sits 0.3sh from the right edge, i = 1 at
                    // 0.2158sh and i = 2 at 0.1316sh. Marks with i below stage get the achieved
                    // sprite, so a stage of 2 fills the two leftmost marks.
                    Element stages = new TexturedRect().SetSprite(i < stage ? atlas["stage.achived"] : atlas["stage.empty"])
                        .Style("right:" + (0.3f - i * 0.0842f) + "sh;top:0.044sh;z-index:5;").AppendTo(gui);
                }

                return gui;
            }

            /// <summary>
            /// Switches both backgrounds and their end caps between the normal sprites and the
            /// ".selected" ones. It finds the elements by the names set in CreateGUI, so it must
            /// not run before that.
            /// </summary>
            public void Highlight(bool on)
            {
                var iconBack = gui["iconBack"] as TexturedRect;
                if (on)
                {
                    iconBack.SetSprite(atlas["background.loop.selected"], SpriteSetMode.textureOnly);
                    (iconBack["left"] as TexturedRect).SetSprite(atlas["background.left.selected"], SpriteSetMode.textureOnly);
                    (iconBack["right"] as TexturedRect).SetSprite(atlas["background.right.selected"], SpriteSetMode.textureOnly);
                }
                else
                {
                    iconBack.SetSprite(atlas["background.loop"], SpriteSetMode.textureOnly);
                    (iconBack["left"] as TexturedRect).SetSprite(atlas["background.left"], SpriteSetMode.textureOnly);
                    (iconBack["right"] as TexturedRect).SetSprite(atlas["background.right"], SpriteSetMode.textureOnly);
                }

                var titleBack = gui["titleBack"] as TexturedRect;
                if (on)
                {
                    titleBack.SetSprite(atlas["background.loop.selected"], SpriteSetMode.textureOnly);
                    (titleBack["left"] as TexturedRect).SetSprite(atlas["background.left.selected"], SpriteSetMode.textureOnly);
                    (titleBack["right"] as TexturedRect).SetSprite(atlas["background.rightArrow.selected"], SpriteSetMode.textureOnly);
                }
                else
                {
                    titleBack.SetSprite(atlas["background.loop"], SpriteSetMode.textureOnly);
                    (titleBack["left"] as TexturedRect).SetSprite(atlas["background.left"], SpriteSetMode.textureOnly);
                    (titleBack["right"] as TexturedRect).SetSprite(atlas["background.rightArrow"], SpriteSetMode.textureOnly);
                }
            }
        }

        /// <summary>
        /// Holds the rows of one page, stacks them vertically inside the holder and runs their
        /// expand/collapse animation. It also owns a hint label that is visible while no row is
        /// open.
        /// </summary>
        private class AchivementList
        {
            private List<Achivement> skillList;
            private Element holder;
            Element hintLabel;

            public AchivementList(Element holder)
            {
                skillList = new List<Achivement>(10);
                this.holder = holder;

                // The hint is hidden on every tap. It is shown again only when an animation ends
                // with no row expanded.
                hintLabel = new Label(new Unit(0.035f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).
                    SetLineHeight(1).
                    SDF_SetThreshold(0.09f, 0.5f).
                    SetText(Localization.GetString("menu.achivements.tapHint"),false).
                    Style("width:100%;height:0.072sh;bottom:0.02sh;color:#999;").
                    AppendTo(holder);
            }

            /// <summary>
            /// switchInProgress is true from a tap until Update finishes the animation. During that
            /// time switchProgress runs from 0 to 1 or a little past it.
            /// </summary>
            bool switchInProgress;
            float switchProgress;
            public void AddSkill(Achivement skill)
            {
                // The tap handler captures this index and compares list positions against it to
                // skip the tapped row itself.
                int offseIndex = skillList.Count;
                skillList.Add(skill);

                // The initial top is 0.1174 times the index, so the fourth row (index 3) sits at
                // 0.3522sh. This matches the stacked layout with all rows collapsed.
                var skillRect = skill.CreateGUI().Style("top:" + (0.1174f * offseIndex) + "sh;").AppendTo(holder);
                skillRect.OnTap((s, e) =>
                {

                    // Every other row that is not fully collapsed, including one still animating,
                    // is sent to minimazing, so at most one row ends up open.
                    for (int i = 0; i < skillList.Count; i++)
                    {
                        if (skillList[i].state != Achivement.Stste.min && i != offseIndex)
                        {
                            skillList[i].state = Achivement.Stste.minimazing;
                            skillList[i].Highlight(false);
                        }
                    }

                    // A fully open row closes. A row in any other state, even one partway through
                    // collapsing, is sent to open.
                    if (skill.state == Achivement.Stste.max)
                    {
                        skill.state = Achivement.Stste.minimazing;
                        skill.Highlight(false);
                    }
                    else
                    {
                        skill.state = Achivement.Stste.maximazing;
                        skill.Highlight(true);
                    }

                    // Restarting progress at 0 makes every animating row start again from its
                    // starting height.
                    switchInProgress = true;
                    switchProgress = 0f;
                    hintLabel.Hide();
                });
            }

            /// <summary>
            /// Each frame adds deltaTime * 5 to the progress, so a switch takes about 0.2 s. Rows
            /// are placed top to bottom, each at the running sum of the heights above it.
            /// </summary>
            public void Update()
            {
                if(!switchInProgress)
                {
                    return;
                }

                switchProgress += Time.deltaTime * 5f;

                var min = 0.1174f;
                var max = 0.2421f;

                if (switchProgress < 1f)
                {
                    float top = 0f;
                    for (int i = 0; i < skillList.Count; i++)
                    {
                        Achivement achivement = skillList[i];

                        float cSite = 0;
                        if (achivement.state == Achivement.Stste.min)
                        {
                            cSite = min;
                        }
                        else if (achivement.state == Achivement.Stste.max)
                        {
                            cSite = max;
                        }
                        else if (achivement.state == Achivement.Stste.minimazing)
                        {
                            // Heights are interpolated linearly. At progress 0.5 a collapsing row
                            // is 0.2421 - 0.1247 * 0.5 ≈ 0.1798sh, and an expanding row has the
                            // same height. The total height therefore stays constant while one row
                            // opens and another closes.
                            cSite = max + (min - max) * switchProgress;
                        }
                        else if (achivement.state == Achivement.Stste.maximazing)
                        {
                            cSite = min + (max - min) * switchProgress;
                        }
                        
                        achivement.gui.height = new Unit(cSite, SUnit.screenHeight);
                        achivement.gui.top = new Unit(top, SUnit.screenHeight);

                        top += cSite;
                    }
                }
                else
                {
                    // The frame on which progress reaches 1 skips interpolation. This pass sets
                    // the exact end heights and settles the transitional states to min or max.
                    switchInProgress = false;

                    float top = 0;
                    // allMin turns false only when a row finishes expanding. A tap leaves no row
                    // in max while the animation runs, so this flag tells whether any row ended
                    // open.
                    bool allMin = true;

                    for (int i = 0; i < skillList.Count; i++)
                    {
                        Achivement achivement = skillList[i];

                        float cSite = 0;
                        if (achivement.state == Achivement.Stste.min)
                        {
                            cSite = min;
                        }
                        else if (achivement.state == Achivement.Stste.max)
                        {
                            cSite = max;
                        }
                        else if (achivement.state == Achivement.Stste.minimazing)
                        {
                            cSite = min;
                            achivement.state = Achivement.Stste.min;
                        }
                        else if (achivement.state == Achivement.Stste.maximazing)
                        {
                            cSite = max;
                            achivement.state = Achivement.Stste.max;
                            allMin = false;
                        }

                        achivement.gui.height = new Unit(cSite, SUnit.screenHeight);
                        achivement.gui.top = new Unit(top, SUnit.screenHeight);

                        top += cSite;
                    }

                    if(allMin)
                    {
                        hintLabel.Show();
                    }
                }
            }
        }

        /// <summary>
        /// There is one list per page. currentAchivementsList is the list on the visible page and
        /// the only one updated, so an animation on a page swiped away pauses until that page is
        /// shown again.
        /// </summary>
        AchivementList[] achivementsList;
        AchivementList currentAchivementsList;

        /// <summary>
        /// Static so the nested row class can read it. It is set in the constructor before any row
        /// is built.
        /// </summary>
        public static Atlas atlas;

        public MenuAchivements(LanteTra.Environment environment) : base(environment)
        {
            // Locked temporarily under the key "achivements" and released with the same key in
            // Remove.
            atlas = Atlas.LockTemporary("texture/gui/atlas/achivements/", "achivements");

            PageSlider pages = new PageSlider(2).Style("width:100%;height:0.71sh;top:0.2sh;").AppendTo(container) as PageSlider;

            achivementsList = new AchivementList[2];

            for (int i = 0; i < 2; i++)
            {
                Rect page = pages.GetPage(i);
                achivementsList[i] = new AchivementList(page);
            }

            achivementsList[0].AddSkill(new Achivement(1, "3 / 5", Localization.GetString("achivements.zanijatile.title"), Localization.GetString("achivements.zanijatile.desc"), "icon.zanijatel"));
            achivementsList[0].AddSkill(new Achivement(2, "52 / 120", Localization.GetString("achivements.funner.title"), Localization.GetString("achivements.funner.desc"), "icon.funner"));
            achivementsList[0].AddSkill(new Achivement(3, "35 km / 80", Localization.GetString("achivements.travaler.title"), Localization.GetString("achivements.travaler.desc"), "icon.vagabund"));
            achivementsList[0].AddSkill(new Achivement(4, "17 / 35", Localization.GetString("achivements.burner.title"), Localization.GetString("achivements.burner.desc"), "icon.burner"));
            achivementsList[0].AddSkill(new Achivement(5, "8 / 17", Localization.GetString("achivements.zadr.title"), Localization.GetString("achivements.zadr.desc"), "icon.botan"));

            // Rows on the second page get literal titles and an empty progress text.
            achivementsList[1].AddSkill(new Achivement(5, string.Empty, "Тест 5", "Описание теста", "icon.botan"));
            achivementsList[1].AddSkill(new Achivement(6, string.Empty, "Тест 6", "Описание теста", "icon.botan"));
            achivementsList[1].AddSkill(new Achivement(7, string.Empty, "Тест 7", "Описание теста", "icon.botan"));
            achivementsList[1].AddSkill(new Achivement(8, string.Empty, "Тест 8", "Описание теста", "icon.botan"));

            // Keeps the updated list in step with the visible page. The assignment after it sets
            // the start page's list directly.
            pages.onPageChanged += (PageSlider slider, int p) =>
            {
                currentAchivementsList = achivementsList[p];
            };
            currentAchivementsList = achivementsList[0];

            PageSwitcher switcher = new PageSwitcher(pages);
            switcher.Style("center:0px;bottom:0.03sh;").AppendTo(container);
        }

        public override void Activation(Action onComplited)
        {
            base.Activation(onComplited);
        }

        public override void Update()
        {
            base.Update();

            // The current list is forwarded one animation step per frame.
            if (currentAchivementsList != null)
            {
                currentAchivementsList.Update();
            }
        }

        public override void Remove()
        {
            base.Remove();
            // Releases the atlas locked in the constructor after the base removal.
            Atlas.UnlockTemporary("achivements");
        }
    }
}
