/*
 * Shows a popup for one crafting resource, with its count, big icon and a breadcrumb header of the
 * resources drilled through. Below that it shows a shop button for base resources, a material
 * recipe with a create button for opened ones, or unlock text otherwise. ShowResource reuses the
 * single live window held in current or builds a new one, then positions its pointer arrow.
 * Tapping a material slot drills one level deeper, and header buttons jump back, dropping deeper
 * crumbs. Crafting spends materials and silver and starts a three-phase icon animation in Update;
 * until it finishes, resource changes are ignored.
 */
using DB.GUI.PremiumShop;
using DB.Progress;
using LanteTra;
using LanteTra.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
using Time = UnityEngine.Time;

namespace DB.GUI.Garage.Tuning
{
    public class ResourceDescripter : TileTextureRect
    {
        /// <summary>
        /// Orange button sized in screen-height units, with a localized shop label.
        /// </summary>
        public class BuyButton : ButtonShared
        {
            public BuyButton(Action tapAction) : base(Localization.GetString("tuning.resources.toShop"), tapAction, TextureSprite.roundBig_Orange)
            {
                label.SetFontSize(new Unit(0.058f, SUnit.screenHeight)).Style("top:0.0185sh;");
                Style("width:0.50sh;height:0.11sh;");
            }
        }

        /// <summary>
        /// Raised from the constructor before SetResource, so handlers see the window before its
        /// content is built.
        /// </summary>
        public static event Action<ResourceDescripter> onWindowOpened;
        public event Action onClosed;
        /// <summary>
        /// Raised at the end of every SetResource that is not skipped by a running animation.
        /// </summary>
        public event Action<ResourceID> onReseourceSelected;

        /// <summary>
        /// Seconds spent in the current animation phase, reset to 0 at each phase change; time past
        /// a phase boundary is dropped.
        /// </summary>
        float routineProgress;
        Routine currentRoutine;

        #region Elements
        /// <summary>
        /// The window ShowResource reuses; Remove clears it.
        /// </summary>
        static ResourceDescripter current;
        Border border;
        Border glow;
        TexturedRect blot;
        TexturedRect icon;
        TexturedRect arrow;
        TexturedRect header;
        Label countLabel;
        #endregion

        /// <summary>
        /// True while this window's escape action is on the stack. The escape handler clears it
        /// before calling Remove so the action is not popped twice.
        /// </summary>
        bool escapeEventBinded;

        Element documentRoot;
        Element container;

        /// <summary>
        /// Breadcrumb buttons, where index equals depth; entries deeper than the shown depth are
        /// removed on each SetResource.
        /// </summary>
        List<HeaderNavigation> navigation;
        int currentDeep;
        HeaderNavigation lastTitle;

        #region Create animating
        ResourceID _resID;
        Element createArrow;
        /// <summary>
        /// Left position of createArrow captured when crafting starts; the animation slides the
        /// arrow relative to it.
        /// </summary>
        float arrowOffset;
        #endregion

        public ResourceDescripter(ResourceID resID)
        {
            var atlas = Atlas.Get("shared");
            var tuningAtlas = Atlas.Get("tuning");

            var background = atlas["window.background"];

            this.SetTexture(background.texture, background.uv, new Vector2(0.75f, 0.0842f) * Screen.height, Vector2.zero).Style("bottom:0.19sh;width:1.12sh;center:-0.07sh;height:0.435sh;z-index:50;").AppendToRoot();

            border = new Border(new Unit(2f)).Style("width:100%;height:100%;z-index:50;").IgnoreEvents(true).AppendTo(this) as Border;
            glow = new Border(new Unit(0.23f, SUnit.screenHeight)).SetSprite(atlas["notification.glow"], new Unit(25f)).Style("width:100%;height:100%;pixel-correction:-0.14#sh;z-index:-10;").IgnoreEvents(true).SetOuter().AppendTo(this) as Border;

            border.color = new Color(0.388f, 0.733f, 0.87f);

            blot = new TexturedRect().SetSprite(tuningAtlas["resource.blot"], SpriteSetMode.textureAndSize).Style("top:0.085sh;left:0.02sh;color:#c470ac;").AppendTo(this) as TexturedRect;
            icon = new TexturedRect().Style("center:0.03sh;middle:0px;width:0.27sh;height:0.27sh;").AppendTo(blot) as TexturedRect;

            // The pointer sits just below the window (top:100%), and SetArrowOffset sets its
            // horizontal position.
            arrow = new TexturedRect().SetSprite(tuningAtlas["resource.arrow"], SpriteSetMode.textureAndSize).Style("top:100%;pixel-correction:-2,0,2,0;z-index:70;").IgnoreEvents(true).SetOuter().AppendTo(this) as TexturedRect;

            countLabel = new Label(new Unit(0.053f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SDF_Effect_Stroke(Color.black, 0.5f, 0.4f).Style("width:0.32sh;height:0.06sh;left:0.04sh;top:0.005sh;z-index:20;bottom:0.02sh;").AppendTo(this) as Label;

            Element vspl = new StretchVertical(new Unit(6f)).SetSprite(tuningAtlas["resource.splitter"], new Unit(6f)).Style("left:0.3815sh;height:0.3184sh;top:0.095sh;").AppendTo(this);

            header = new TexturedRect().Style("color:#000;width:100%;height:0.0802sh;z-index:10;").AppendTo(this) as TexturedRect;
            var bottomline = new TexturedRect().Style("width:100%;height:2px;z-index:20;bottom:0px;").AppendTo(header) as TexturedRect;
            bottomline.color = new Color(0.388f, 0.733f, 0.87f);

            navigation = new List<HeaderNavigation>(10);

            container = new LanteTra.UI.Rect().Style("width:0.705sh;height:0.33sh;left:0.4sh;top:0.09sh;z-index:10;").SetName("container").AppendTo(this);

            escapeEventBinded = true;

            // Pressing escape closes the window through Remove after marking the action as already
            // popped.
            LanteTra.Environment.current.PushEscapeAction(() =>
            {
                escapeEventBinded = false;
                Remove();

                return true;
            });

            // A tap anywhere on the GUI root may close the window. Remove must unregister this
            // handler, because the root outlives the window.
            documentRoot = LanteTra.UI.GUI.active.rootNode;
            documentRoot.OnFingerDown(RootFingerDown);
            this.OnFingerDown(ThisFingerDown);

            if (onWindowOpened != null)
            {
                onWindowOpened(this);
            }

            SetResource(resID);
        }

        /// <summary>
        /// A live window is reused unless its craft animation is running, in which case the call
        /// returns before the arrow moves as well.
        /// </summary>
        public static void ShowResource(ResourceID resID, float arrowOffset)
        {
            if (current != null && !current.removed)
            {
                if (current.currentRoutine != Routine.idle) return;
                current.SetResource(resID);
            }
            else
            {
                current = new ResourceDescripter(resID);
            }


            var screenWidth = LanteTra.UI.GUI.active.screenWidth;
            float windowCenter = screenWidth * 0.5f;

            // Example at 1920x1080: windowLeft = 960 − 659.61 = 300.39, so an arrowOffset of 500
            // gives 500 − 300.39 + 24.84 ≈ 224.45 px.
            float windowLeft = windowCenter - 0.61075f * LanteTra.UI.GUI.active.screenHeight;

            current.SetArrowOffset((arrowOffset - windowLeft) + 0.023f * LanteTra.UI.GUI.active.screenHeight);
        }

        /// <summary>
        /// Stopping propagation keeps taps inside the window from reaching RootFingerDown and
        /// closing it.
        /// </summary>
        void ThisFingerDown(Element sender, LanteTra.UI.Event evnt)
        {
            evnt.StopPropagation();
        }

        /// <summary>
        /// Walks up from the tapped element; a tap on or inside any ResourceSlot keeps the window
        /// open, and any other tap closes it.
        /// </summary>
        void RootFingerDown(Element sender, LanteTra.UI.Event evnt)
        {
            for (var target = evnt.sourceElement; target != null; target = target.parentNode)
            {
                if (target is ResourceSlot)
                {
                    return;
                }
            }

            Remove();
        }

        void UpdateHeader()
        {
        }

        void SetArrowOffset(float offset)
        {
            arrow.left = new Unit(offset);
        }

        /// <summary>
        /// Rebuilds the window for resID at breadcrumb depth deep (0 is the first resource). It is
        /// skipped entirely while a craft animation runs.
        /// </summary>
        void SetResource(ResourceID resID, int deep = 0)
        {
            if (currentRoutine != Routine.idle) return;

            currentDeep = deep;
            _resID = resID;

            #region navigation
            if (lastTitle != null)
            {
                lastTitle.Deselect();
            }

            // Reaching a new depth appends a button. The z-index falls by 5 per level (70 at depth
            // 0, 60 at depth 2), so earlier crumbs draw above later ones.
            if (navigation.Count == deep)
            {
                HeaderNavigation hNav = new HeaderNavigation(this, resID, deep).AppendTo(header) as HeaderNavigation;
                hNav.zIndex = 70 - deep * 5;


                navigation.Add(hNav);
                // The handler reads hNav.resID at tap time, so it follows resources later set on
                // this reused button, and it ignores taps on the current level.
                hNav.onTap += (s, e) =>
                {
                    if (deep != currentDeep)
                    {
                        Helpers.PlayClickSound(SoundActionID.tap_common);
                        SetResource(hNav.resID, hNav.deep);
                    }
                };

                lastTitle = hNav;
            }
            else
            {
                HeaderNavigation hNav = navigation[deep];
                hNav.SetResource(resID);
                lastTitle = hNav;

                lastTitle.Select();
            }

            global::System.Diagnostics.Debug.Assert(lastTitle != null);


            // Drops crumbs deeper than the new level; for example, with 4 crumbs, jumping to depth
            // 1 removes indices 3 and then 2.
            for (int i = navigation.Count - 1; i >= deep + 1; i--)
            {
                var nav = navigation[i];

                nav.Remove();

                navigation.RemoveAt(i);
            }


            // Crumbs are laid out left to right, each starting where the previous button's width
            // ends.
            float width = 0;

            for (int i = 0; i < navigation.Count; i++)
            {
                var nav = navigation[i];

                nav.left = new Unit(width);
                width += nav.buttonWidth;
            }
            #endregion

            countLabel.SetText(Localization.GetFormatetString("tuning.resources.amount", Resource.GetResource(resID).count));

            // The icon loads asynchronously, and the texture is set whenever the bundle callback
            // runs.
            BundleManager.GetBundle("icon_big", (bundle) =>
            {
                var ico = bundle.GetObject<Texture>("res_" + (int)resID);

                icon.SetTexture(ico);
            });


            Resource resource = Resource.GetResource(resID);
            // Clears the previous resource's content before building the new one.
            container.Empty();

            // A resource with no materials cannot be crafted, so only a shop link is offered.
            if (resource.materials is null)
            {
                new Label(new Unit(0.048f, SUnit.screenHeight), TextAlign.center, TextVAlign.bottom).SetText(Localization.GetString("resource.gui.base")).Style("width:100%;height:0.14sh;color:#bbb;").AppendTo(container);
                new BuyButton(() => { Shop.OpenShop(ShopPartition.resources); }).Style("bottom:0.00sh;center:0px;width:0.6sh;").AppendTo(container);
            }
            else
            {
                bool opened = resource.opened;

                if (opened)
                {
                    var atlas = Atlas.Get("tuning");

                    int resCount = resource.materials.Length;

                    float screenHeight = LanteTra.UI.GUI.active.screenHeight;
                    float offset = 0.166f * screenHeight;

                    // Example at 1080 with 3 materials: offset is 179.28, width1 is 472.28 and
                    // startPos is 182.36. Slots sit at 182.36, 361.64 and 540.92, with plus signs
                    // 43.2 px left of the second and third. createArrow goes at about 53.73.
                    float width1 = offset * (resCount - 1) + 0.1053f * screenHeight;
                    float startPos = (0.705f * screenHeight - width1) * 0.5f + 0.035f * screenHeight;


                    for (int i = 0; i < resCount; i++)
                    {
                        var mat = resource.materials[i];

                        // Each iteration captures its own mat, so a tap drills into that material
                        // one level deeper.
                        ResourceSlot slot = new ResourceSlot((res) =>
                        {
                            Helpers.PlayClickSound(SoundActionID.tap_common);
                            SetResource(mat.resource, deep + 1);
                        }).AppendTo(container) as ResourceSlot;

                        slot.top = new Unit(0.075f, SUnit.screenHeight);
                        slot.SetResource(mat).Show().left = new Unit(startPos + i * offset);

                        if (i > 0)
                        {
                            new TexturedRect().SetSprite(atlas["resource.plus"], SpriteSetMode.textureAndSize).Style("top:0.115sh;").AppendTo(container).left = new Unit(startPos + i * offset - screenHeight * 0.04f);
                        }
                    }

                    createArrow = new TexturedRect().SetSprite(atlas["resource.create_arrow"], SpriteSetMode.textureAndSize).Style("top:0.105sh;").AppendTo(container);
                    createArrow.left = new Unit(startPos * 0.5f - 0.03468f * screenHeight);

                    // Crafting checks silver first, with a popup for the shortfall, then returns
                    // silently if any material is missing. Only after both checks does it add one
                    // unit, spend each material and the price, and start the animation; the count
                    // label refreshes at the end of phase 1.
                    CreateButton createBtn = new CreateButton(() =>
                    {
                        if (resource.price > PlayerState.silver)
                        {
                            new DB.GUI.Popup.NeedMoreSilver(resource.price - PlayerState.silver);
                            return;
                        }

                        for (int i = 0; i < resCount; i++)
                        {
                            var mat = resource.materials[i];

                            if (!Resource.CheckResource(mat))
                            {
                                return;
                            }
                        }

                        SoundManager.PlayIntarface("shared.craft", Random.Range(0.8f, 0.9f), false, pitch: Random.Range(0.95f, 1.05f));

                        resource.AddCount(1, ResourceSource.craft);

                        for (int i = 0; i < resCount; i++)
                        {
                            var mat = resource.materials[i];
                            Resource.Decrement(mat);
                        }

                        PlayerState.AddSilver(-resource.price, CurrencyStream.out_resource_craft);

                        // PrepareAnimation must run before the routine leaves idle, because Update
                        // uses the perspective setup and the saved arrow position.
                        PrepareAnimation();
                        currentRoutine = Routine.createPhase_1;
                        routineProgress = 0;
                    }, resource.price).Style("bottom:0.01sh;center:0.04sh;").SetName("createButton").AppendTo(container) as CreateButton;

                    new Label(new Unit(0.045f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetText(Localization.GetString("tuning.resources.create.info")).Style("width:0.5263sh;height:0.09sh;left:0.125sh;color:#aaa;").AppendTo(container);
                }
                else
                {
                    // regionFilter indexes this array, where 0 gives an empty filter text and 1–3
                    // give a letter.
                    string[] cond = new string[] { string.Empty, "A", "B", "C" };

                    switch (resource.condition.openEvent)
                    {
                        case OpenEvent.ladderRace:
                            new Label(new Unit(0.050f, SUnit.screenHeight), TextAlign.center, TextVAlign.middle).SetText(Localization.GetFormatetString("resource.gui.recipe._base", Localization.GetFormatetString("resource.gui.recipe.ladder", cond[resource.condition.regionFilter]))).Style("width:100%;height:0.26sh;color:#bbb;").AppendTo(container);
                            break;
                        case OpenEvent.randomRace:
                            new Label(new Unit(0.050f, SUnit.screenHeight), TextAlign.center, TextVAlign.middle).SetText(Localization.GetFormatetString("resource.gui.recipe._base", Localization.GetFormatetString("resource.gui.recipe.random", cond[resource.condition.regionFilter]))).Style("width:100%;height:0.26sh;color:#bbb;").AppendTo(container);
                            break;
                        case OpenEvent.bossRace:
                            new Label(new Unit(0.050f, SUnit.screenHeight), TextAlign.center, TextVAlign.middle).SetText(Localization.GetFormatetString("resource.gui.recipe._base", Localization.GetFormatetString("resource.gui.recipe.boss", cond[resource.condition.regionFilter]))).Style("width:100%;height:0.26sh;color:#bbb;").AppendTo(container);
                            break;
                        case OpenEvent.quest:
                            new Label(new Unit(0.050f, SUnit.screenHeight), TextAlign.center, TextVAlign.middle).SetText(Localization.GetFormatetString("resource.gui.recipe._base", Localization.GetFormatetString("resource.gui.recipe.quest", cond[resource.condition.regionFilter]))).Style("width:100%;height:0.26sh;color:#bbb;").AppendTo(container);
                            break;
                        default:
                            new Label(new Unit(0.050f, SUnit.screenHeight), TextAlign.center, TextVAlign.middle).SetText(Localization.GetString("resource.gui.recipe.defailt")).Style("width:100%;height:0.26sh;color:#bbb;").AppendTo(container);
                            break;
                    }
                }
            }

            // Not raised when SetResource returns early during an animation.
            if(onReseourceSelected != null)
                onReseourceSelected(resID);
        }

        /// <summary>
        /// Switches the icon to perspective with a transparent overlay tint so the craft phases can
        /// scale and tint it, and stores the arrow's resting position.
        /// </summary>
        void PrepareAnimation()
        {
            icon.PrepareToPerspective();
            icon.Render_Tint(RMode_TintColor.overlay).color = new Color(1f, 1f, 1f, 0);

            arrowOffset = createArrow.left.value;
        }

        /// <summary>
        /// Restores the normal multiply tint at full white and drops the perspective set in
        /// PrepareAnimation.
        /// </summary>
        void RemoveCreateAnimation()
        {
            icon.RemoveParspective();
            icon.Render_Tint(RMode_TintColor.multiplay).color = new Color(1f, 1f, 1f, 1f);
        }

        /// <summary>
        /// Runs three 0.15 s phases after a craft. Phase 1 eases the icon scale from 1 to 1.1,
        /// fades a yellow overlay up to alpha 0.3 and slides the arrow left by 0.05 of screen
        /// height. Phase 2 holds, and phase 3 reverses phase 1. routineProgress also accumulates
        /// while idle, but nothing reads it.
        /// </summary>
        public override void Update()
        {
            base.Update();

            routineProgress += Time.deltaTime;

            switch (currentRoutine)
            {
                case Routine.createPhase_1:
                    // Example: with routineProgress at 0.075, prg is 0.5 before easing. It reaches
                    // 1 after 0.15 s, which switches to phase 2 and refreshes the count.
                    var prg = routineProgress / 0.15f;

                    if (prg >= 1)
                    {
                        prg = 1;
                        currentRoutine = Routine.createPhase_2;
                        routineProgress = 0;

                        countLabel.SetText(Localization.GetFormatetString("tuning.resources.amount", Resource.GetResource(_resID).count));
                    }

                    prg = LanteTra.Math.Interpolation.HermiteCubicSimple(0, 0, prg);

                    icon.SetPerspectiveRotation(new PerspectiveParams(icon.v2Position + icon.v2Size * 0.5f, Vector2.zero, 0f, 1f + prg * 0.1f));
                    icon.color = new Color(1f, 1f, 0.7f, prg * 0.3f);
                    createArrow.left = new Unit(arrowOffset - prg * 0.05f * LanteTra.UI.GUI.active.screenHeight);
                    break;
                case Routine.createPhase_2:
                    prg = routineProgress / 0.15f;

                    if (prg >= 1)
                    {
                        currentRoutine = Routine.createPhase_3;
                        routineProgress = 0;
                    }

                    break;

                // On the final frame prg is 1, so the scale returns to 1.0, the arrow returns to
                // arrowOffset, and RemoveCreateAnimation resets the tint.
                case Routine.createPhase_3:
                    prg = routineProgress / 0.15f;

                    if (prg >= 1)
                    {
                        prg = 1;
                        currentRoutine = Routine.idle;
                        routineProgress = 0;

                        RemoveCreateAnimation();
                    }
                    else
                    {
                        icon.color = new Color(1f, 1f, 0.7f, (1f - prg) * 0.3f);
                    }


                    prg = LanteTra.Math.Interpolation.HermiteCubicSimple(0, 0, prg);

                    icon.SetPerspectiveRotation(new PerspectiveParams(icon.v2Position + icon.v2Size * 0.5f, Vector2.zero, 0f, 1.1f - prg * 0.1f));
                    createArrow.left = new Unit(arrowOffset - (1f - prg) * 0.05f * LanteTra.UI.GUI.active.screenHeight);

                    break;
            }


        }

        /// <summary>
        /// The base is removed first. The escape action is popped only if it was not already
        /// triggered, current is cleared, the root listener is detached, and then onClosed fires.
        /// </summary>
        public override void Remove()
        {
            base.Remove();

            if (escapeEventBinded)
            {
                LanteTra.Environment.current.PopEscapeAction();
                escapeEventBinded = false;
            }

            if (current != null)
            {
                current = null;
            }

            documentRoot.OnFingerDown_Remove(RootFingerDown);

            if (onClosed != null)
            {
                onClosed();
            }
        }

        /// <summary>
        /// Only idle allows SetResource and ShowResource to change the shown resource.
        /// </summary>
        private enum Routine
        {
            idle,
            createPhase_1,
            createPhase_2,
            createPhase_3,
        }
    }
}
