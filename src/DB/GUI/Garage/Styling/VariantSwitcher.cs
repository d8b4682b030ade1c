using System;
using LanteTra.UI;
using UnityEngine;

namespace DB.GUI.Garage.Styling
{
    /// <summary>
    /// A horizontal carousel for choosing one styling variant of the selected car's slot. Three
    /// "previous" previews and seven "next" previews surround the current variant, which is shown
    /// in currentHolder with cost labels, an unlock progress bar and an action button. Steps
    /// between variants are animated in Update, one variant at a time, and onVariantChanged fires
    /// after each finished step.
    /// </summary>
    public class VariantSwitcher : LanteTra.UI.Rect
    {
        /// <summary>
        /// Receives the variantId of the current variant after each finished carousel step and
        /// after ChangeVariantSet.
        /// </summary>
        public event Action<int> onVariantChanged;
        /// <summary>
        /// Receives the variantId once it has been applied, either directly for an owned variant or
        /// through the BuyNotification callback.
        /// </summary>
        public event Action<int> onVariantAplayed;

        private Element prewContainer, nextContainer, currentHolder;
        /// <summary>
        /// Variants of the current slot, taken from the selected car's prefab; every index into it
        /// wraps modulo its length, so the carousel is circular.
        /// </summary>
        private DB.Cars.StylingVariantDescription[] variantsSet;
        
        /// <summary>
        /// Position of the current variant in variantsSet, kept in 0..Length-1 by SwapElements and
        /// ChangeVariantSet.
        /// </summary>
        private int currentVariantIndex;
        private int currentListRootIndex;

        /// <summary>
        /// previewPrev[0] shows the current variant (target offset 0) and previewPrev[i] shows
        /// offset -i; previewNext[i] shows offset i+1. SwapElements reorders these arrays so the
        /// index always matches the offset.
        /// </summary>
        private VariantPreview[] previewPrev, previewNext;

        private RoutineType routine;

        private Element sample_Main, sample_Add;
        
        private TexturedRect mainOverlay;

        private Label selectedLabel;
        private RoundButton actionButton;
        private Label silverCost, goldCost;
        private Atlas atlas;
        private float progressWidthPadding;
        
        private Label openCountLabel, currentCountLabel;

        private Element progressHolder, openProgress;

        private DB.Cars.StylingSlots currentStylingSlots;

        private float swapAnimationSpeed = 3.0f;
        /// <summary>
        /// Signed count of steps still to animate: positive for forward, negative for backward,
        /// moved one toward zero after each finished step.
        /// </summary>
        private int lastSwapCount;

        /// <summary>
        /// Animation phase from 0 to 1; at 1 every preview sits one slot to the left of its resting
        /// place.
        /// </summary>
        private float slideOffset;

        private float routineProgress;

        bool buisy;

        public VariantSwitcher()
        {
            atlas = Atlas.Get("styling");

            Style("width:100%;height:0.3sh;bottom:0.0289sh;left:0px;color:#fff1;")
                .AppendToRoot()
                .OnFingerDown(PaintScrillerFingerDown);

            // The two containers hold the previous and next preview strips; RepositionElements
            // positions their children by right and left edges respectively.
            prewContainer = new LanteTra.UI.Rect()
                .Style("width:0.8sh;height:0.1026sh;bottom:0.0657sh;center:-0.786sh;color:#fff1;")
                .AppendTo(this); 

            nextContainer = new LanteTra.UI.Rect()
                .Style("width:1sh;height:0.1026sh;bottom:0.0657sh;center:0.418sh;color:#fff1;")
                .AppendTo(this); 

            currentHolder = new TexturedRect().SetSprite(atlas["current.holder"], SpriteSetMode.textureAndSize)
                .Style("bottom:0.0289sh;center:-0.2342sh;z-index:10;")
                .AppendTo(this);

            mainOverlay = new TexturedRect().SetSprite(atlas["current.item.overlay"], SpriteSetMode.textureAndSize)
                .Style("left:0.0171sh;top:0.0171sh;z-index:10;")
                .AppendTo(currentHolder) as TexturedRect;

            // The icon TexturedRect must be appended before the "tier" child, because
            // RebuildElements reaches the icon through firstChild. sample_Main shows the current
            // variant and sample_Add shows the next one, which slides in from one holder width to
            // the right.
            sample_Main = new TexturedRect().SetSprite(atlas["current.item.back"], SpriteSetMode.textureAndSize)
                .Style("width:100%;height:100%;left:0.0sh;top:0px;z-index:-3;")
                .AppendTo(mainOverlay)
                .Append(new TexturedRect().Style("center:0px;middle:0px;"));

            sample_Add = new TexturedRect().SetSprite(atlas["current.item.back"], SpriteSetMode.textureAndSize)
                .Style("width:100%;height:100%;left:0.1513sh;top:0px;z-index:-3;")
                .AppendTo(mainOverlay)
                .Append(new TexturedRect().Style("center:0px;middle:0px;"));

            sample_Add.Append(new TexturedRect().SetSprite(atlas["tier.0"], SpriteSetMode.textureAndSize)
                .SetName("tier")
                .Style("center:0px;bottom:0.006sh;"));

            sample_Main.Append(new TexturedRect().SetSprite(atlas["tier.0"], SpriteSetMode.textureAndSize)
                .SetName("tier")
                .Style("center:0px;bottom:0.006sh;"));

            // The array lengths set how many variants are visible on each side; SwapElements and
            // RepositionElements treat the last element of each as the one fading in or out.
            previewPrev = new VariantPreview[3];
            previewNext = new VariantPreview[7];

            currentListRootIndex = 0;

            for (int i = 0; i < previewPrev.Length; i++)
            {
                // Previous previews get offsets 0, -1, -2, which is how SampleTap knows how many
                // steps to scroll backward.
                previewPrev[i] = new VariantPreview()
                    .SetTargetOffset(-i);
                previewPrev[i].AppendTo(prewContainer).OnTap(SampleTap);
            }

            for (int i = 0; i < previewNext.Length; i++)
            {
                // Next previews get offsets 1 to 7, so tapping one scrolls that many steps
                // forward.
                previewNext[i] = new VariantPreview()
                    .SetTargetOffset(i + 1);
                previewNext[i].AppendTo(nextContainer).OnTap(SampleTap);
            }

            actionButton = new RoundButton(string.Empty, ApplayStyling)
                .Style("width:0.1513sh;right:0px;middle:0px;")
                .AppendTo(currentHolder) as RoundButton;

            actionButton.IgnoreEvents(true);
            currentHolder.eventReference = actionButton;

            // Only positions are set here; no variant data exists until ChangeVariantSet is
            // called.
            RepositionElements();

            silverCost = new Label(new Unit(0.034f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                .SetEmbedProcess(Helpers.DescIconDrow)
                .SetText(string.Empty)
                .Style("width:0.145sh;height:0.042sh;right:0.0052sh;top:0.015sh;")
                .AppendTo(currentHolder) as Label;

            // This text is a placeholder; UpdatePaintCostInfo replaces it with the variant's gold
            // cost before the label is shown.
            goldCost = new Label(new Unit(0.034f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                .SetEmbedProcess(Helpers.DescIconDrow)
                .SetText("<* e=gold;> 250")
                .Style("width:0.145sh;height:0.042sh;right:0.0052sh;bottom:0.016sh;")
                .AppendTo(currentHolder) as Label;

            selectedLabel = new Label(new Unit(0.036f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                .SetText(LanteTra.Localization.GetString("bodyStyling.action.current"))
                .Style("width:0.1513sh;right:0px;middle:0px;height:0.0565sh;")
                .Hide()
                .AppendTo(currentHolder) as Label;

            CreateProgressholder();
        }

        void CreateProgressholder()
        {
            var spriteAtlas = Atlas.Get("shared");
            float appH = LanteTra.UI.GUI.active.screenHeight;
            const float progressWidth = 0.6661f;
            const float progressValueWidth = progressWidth - 0.1558f;
            // Fraction of the bar kept empty at each end, so zero progress still shows a sliver:
            // 0.0078 / 0.5103 * 0.65 is about 0.0099.
            progressWidthPadding = 0.0078f / progressValueWidth * 0.65f;

            progressHolder = new LanteTra.UI.Rect()
                .Style("height:0.0868sh;center:0.27sh;top:0.03sh;color:#fff2;")
                .AppendTo(this);

            progressHolder.width = new ScreenHeight(progressWidth);

            var bodyProgress = new Panel(new ScreenHeight(0.0078f)).SetSprite(spriteAtlas["collection.progress.bar.back"], new Unit(6))
                .Style("height:0.0407sh;bottom:0px;left:0.087sh;")
                .AppendTo(progressHolder);

            bodyProgress.width = new ScreenHeight(progressValueWidth);

            // UpdatePaintCostInfo resizes only this element to show progress; the fill inside
            // keeps the full bar width set below.
            openProgress = new LanteTra.UI.Rect()
                .Style("height:100%;width:100%;")
                .AppendTo(bodyProgress);

            var bodyFill = new Panel(new ScreenHeight(0.0078f)).SetSprite(spriteAtlas["collection.progress.bar.front"], new Unit(6))
                .Style("height:100%;")
                .AppendTo(openProgress);
            
            bodyFill.width = new ScreenHeight(progressValueWidth);

            var gunProgressIconHolder = new Panel(new ScreenHeight(0.0078f)).SetSprite(spriteAtlas["collection.progress.icon.back"], new Unit(6))
                .Style("width:0.0868sh;height:0.0868sh;")
                .AppendTo(progressHolder);

            new TexturedRect().SetSprite(atlas["progress.icon"], SpriteSetMode.textureAndSize)
                .Style("center:0px;middle:0px;")
                .AppendTo(gunProgressIconHolder);

            openCountLabel = new Label(new Unit(0.048f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                .SDF_Effect_Stroke(UnityEngine.Color.black, 0.37f, 0.62f)
                .SetColorFilling(UnityEngine.Color.white, FontColorFilling.solid)
                .Style("width:0.065sh;height:0.0789sh;right:0.0sh;top:0.0355sh;")
                .AppendTo(progressHolder) as Label;

            currentCountLabel = new Label(new Unit(0.038f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                .SDF_Effect_Stroke(UnityEngine.Color.black, 0.37f, 0.62f)
                .SetColorFilling(UnityEngine.Color.white, FontColorFilling.solid)
                .Style("width:0.15sh;height:0.0789sh;center:0.0sh;top:-0.003sh;z-index:10;")
                .AppendTo(bodyProgress) as Label;
            
            var collectionTypeLabel = new Label(new Unit(0.036f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                .SetText(LanteTra.Localization.GetString("bodyStyling.progress.title"))
                .SDF_Effect_Stroke(UnityEngine.Color.black, 0.37f, 0.62f)
                .SetColorFilling(UnityEngine.Color.white, FontColorFilling.solid)
                .Style("height:0.0789sh;top:0.0sh;left:0.087sh;")
                .AppendTo(progressHolder);

            collectionTypeLabel.width = new ScreenHeight(progressValueWidth);
        }

        /// <summary>
        /// Ignored while a BuyNotification is open, so a second purchase dialog cannot be stacked.
        /// </summary>
        void ApplayStyling()
        {
            if(BuyNotification.current != null)
                return;
            
            var variant = variantsSet[currentVariantIndex];
            // The variant is owned when its bit in the variantsAvailable mask is set; a C# ulong
            // shift uses only the low six bits of the count, so ids above 63 wrap onto lower bits.
            var isOpen = !((StylingTB.current.variantsAvailable & (1uL<<variant.variantId)) == 0);
            
            if(isOpen)
            {
                BuyCurrentCallback(variant.variantId);
            }   
            else
            {
                // An unowned variant goes through BuyNotification, which is handed
                // BuyCurrentCallback to apply the variant after purchase.
                var notification = new BuyNotification(variant, currentStylingSlots, BuyCurrentCallback);
            }

        }

        /// <summary>
        /// Shared end point of direct application and purchase: it notifies listeners, then
        /// refreshes previews and costs so the "current" label and prices match the new ownership.
        /// </summary>
        public void BuyCurrentCallback(int variant)
        {
            if(onVariantAplayed!=null)
                onVariantAplayed(variant);
            RebuildElements();
            UpdatePaintCostInfo();
        }

        /// <summary>
        /// Entry point that loads the variants of a slot and selects variantID if it is found, else
        /// index 0. An empty variant list would make every indexing below throw.
        /// </summary>
        public void ChangeVariantSet(DB.Cars.StylingSlots stylingPartition, int variantID = -1)
        {
            currentStylingSlots = stylingPartition;
            variantsSet = DB.Cars.Car.selected.prefab.stylingVariant[(int)stylingPartition];
            currentVariantIndex = 0;
            // A negative variantID, the default, skips the search and keeps the first variant.
            if (variantID >= 0)
            {
                for (int i = 0; i < variantsSet.Length; i++)
                {
                    DB.Cars.StylingVariantDescription variant = variantsSet[i];
                    if (variant.variantId == variantID)
                    {
                        currentVariantIndex = i;
                        break;
                    }
                }
            }
            if(onVariantChanged!=null)
                onVariantChanged(variantsSet[currentVariantIndex].variantId);
            RebuildElements();
            UpdatePaintCostInfo();
            UpdateCurrentVariant();
        }

        /// <summary>
        /// Chooses which controls to show for the current variant. An owned variant shows the
        /// "current" label if it is already on the car's slot and a "set" button otherwise. An
        /// unowned one shows "buy" with both prices, plus the unlock progress bar if its tier is
        /// still locked.
        /// </summary>
        void UpdatePaintCostInfo()
        {
            DB.Cars.StylingVariantDescription variant = variantsSet[currentVariantIndex];

            var isOpen = !((StylingTB.current.variantsAvailable & (1uL<<variant.variantId)) == 0);
            if(isOpen)
            {
                silverCost.Hide();
                goldCost.Hide();
                progressHolder.Hide();

                var slot = DB.Cars.Car.selected.GetStylingSlot(currentStylingSlots);
                if(variant.variantId == slot.variant)
                {
                    actionButton.Hide();
                    selectedLabel.Show();
                }
                else
                {
                    actionButton.Show();
                    selectedLabel.Hide();
                    actionButton.SetLabelText(LanteTra.Localization.GetString("bodyStyling.action.set"));
                }
            }
            else
            {
                selectedLabel.Hide();
                actionButton.Show();
                goldCost.Show();
                // The silver label is emptied before its text is set, since both branches below
                // rewrite it.
                silverCost.Show().Empty();

                actionButton.SetLabelText(LanteTra.Localization.GetString("bodyStyling.action.buy"));
                var tierState = DB.Cars.Styling.GetTierOpenState(variant.tier);

                if (tierState.openned)
                {
                    silverCost.SetText("<* e=silver;> " + variant.costSilver);
                    progressHolder.Hide();
                }
                else
                {
                    silverCost.SetText("<* e=lock;> <* e=silver;> " + variant.costSilver);
                    progressHolder.Show();
                    int count = Progress.Collections.Storage.GetItems(Progress.Collections.CollectionItemID.styling).count;
                    openCountLabel.SetText(tierState.openningCount.ToString());
                    currentCountLabel.SetText(count.ToString());

                    // The float cast avoids integer division. The ratio is then squeezed into the
                    // padded bar: with 5 of 10 items, 0.5 becomes 0.0099 + 0.5 * 0.9801, about
                    // 0.5; with 0 items it becomes about 0.0099, or 1 percent width.
                    float progressRatio = (float)count / tierState.openningCount;

                    progressRatio = progressWidthPadding + progressRatio * (1f - 2f * progressWidthPadding);
                    openProgress.width = new Percent(progressRatio * 100f);
                }

                goldCost.SetText("<* e=gold;> " + variant.costGold);
            }
        }

        /// <summary>
        /// Refills every preview from currentVariantIndex without animation. With 5 variants and
        /// index 0, the previous previews show variants 0, 4, 3 and the next previews show 1, 2, 3,
        /// 4, 0, 1, 2; adding l before the modulo keeps the index non-negative.
        /// </summary>
        void RebuildElements()
        {
            int l = variantsSet.Length;

            for (int i = 0; i < previewPrev.Length; i++)
                previewPrev[i].SetType(currentStylingSlots).SetVariant(variantsSet[(currentVariantIndex + l - i) % l]).SetTargetOffset(-i);

            for (int i = 0; i < previewNext.Length; i++)
                previewNext[i].SetType(currentStylingSlots).SetVariant(variantsSet[(i + 1 + currentVariantIndex) % l]).SetTargetOffset(i + 1);

            // The slot icon is chosen by the slot's enum value and used for both the current and
            // the next sample.
            AtlasSprite sprt = atlas["slot.icon." + (int)currentStylingSlots];

            (sample_Main.firstChild as TexturedRect).SetSprite(sprt, SpriteSetMode.textureAndSize);
            (sample_Add.firstChild as TexturedRect).SetSprite(sprt, SpriteSetMode.textureAndSize);

            UpdateCurrentVariant();
        }

        /// <summary>
        /// Performs one logical step in the direction of the offset's sign by rotating preview
        /// objects rather than reloading all of them. Only the recycled preview gets a new variant,
        /// and offsets are reassigned so each array index matches its offset again.
        /// </summary>
        void SwapElements(int offset)
        {
            int l = variantsSet.Length;

            if (offset > 0)
            {
                offset--;

                currentVariantIndex++;

                if (currentVariantIndex >= l)
                    currentVariantIndex = 0;

                // Forward: the first next preview is recycled to the far end with the variant
                // seven ahead; the old last next preview, now second to last, is made fully
                // visible.
                VariantPreview tmp = previewNext[0];

                int last = previewNext.Length - 1;

                for (int i = 0; i < last; i++)
                    previewNext[i] = previewNext[i + 1].SetTargetOffset(i + 1);

                previewNext[last - 1].SetDesappearProgress(0f);
                previewNext[last] = tmp.SetVariant(variantsSet[(currentVariantIndex + last + 1) % l]).SetTargetOffset(last + 1);

                last = previewPrev.Length - 1;

                // The last previous preview is recycled into slot 0 to show the new current
                // variant; the rest move one slot further back.
                VariantPreview tmp1 = previewPrev[last];

                for (int i = last; i > 0; i--)
                    previewPrev[i] = previewPrev[i - 1].SetTargetOffset(-i);

                previewPrev[0] = tmp1;
                tmp1.SetVariant(variantsSet[currentVariantIndex]).SetDesappearProgress(0f).SetTargetOffset(0);
            }
            else if (offset < 0)
            {
                offset++;

                currentVariantIndex--;

                if (currentVariantIndex < 0)
                    currentVariantIndex = variantsSet.Length - 1;

                // Backward: the last next preview is recycled into slot 0 to show the variant
                // right after the new current one.
                int last = previewNext.Length - 1;

                VariantPreview tmp = previewNext[last];

                for (int i = last; i > 0; i--)
                    previewNext[i] = previewNext[i - 1].SetTargetOffset(i + 1);

                previewNext[0] = tmp;
                tmp.SetVariant(variantsSet[(currentVariantIndex + 1) % l]).SetDesappearProgress(0f).SetTargetOffset(1);

                previewNext[last].SetVariant(variantsSet[(currentVariantIndex + last + 1) % l]);

                // The first previous preview is recycled to the far end with the variant two
                // behind the current one, and the preview now second to last is made fully
                // visible.
                VariantPreview tmp1 = previewPrev[0];

                last = previewPrev.Length - 1;

                for (int i = 0; i < last; i++)
                    previewPrev[i] = previewPrev[i + 1].SetTargetOffset(-i);

                previewPrev[last - 1].SetDesappearProgress(0f);
                previewPrev[last] = tmp1.SetVariant(variantsSet[(currentVariantIndex + l - last) % l]).SetTargetOffset(-last);
            }

            UpdateCurrentVariant();
        }

        /// <summary>
        /// Updates only the tier badges: the main sample shows the current variant's tier, the
        /// added sample the next variant's tier.
        /// </summary>
        void UpdateCurrentVariant()
        {
            int l = variantsSet.Length;
            var v = variantsSet[currentVariantIndex];
            var n = variantsSet[(currentVariantIndex + 1) % l];
            (sample_Main["tier"] as TexturedRect).SetSprite(atlas["tier." + v.tier], SpriteSetMode.textureAndSize);
            (sample_Add["tier"] as TexturedRect).SetSprite(atlas["tier." + n.tier], SpriteSetMode.textureAndSize);
        }

        /// <summary>
        /// Starts an animated scroll of |offset| steps. Speed grows with the square root of the
        /// distance, so a 4-step jump runs at 6 units per second, about a sixth of a second per
        /// step. A zero offset leaves the routine unchanged.
        /// </summary>
        void Swap(int offset)
        {
            routineProgress = 0f;

            lastSwapCount = offset;
            swapAnimationSpeed = 3f * Mathf.Sqrt(offset > 0 ? offset : -offset);

            if (offset > 0)
            {
                routine = RoutineType.scrollForward;
            }
            else if (offset < 0)
            {
                // Backward steps swap the data first and then animate slideOffset from 1 down to
                // 0, which starts the previews where they stood before the swap. Forward steps
                // animate first and swap at the end.
                SwapElements(-1);
                routine = RoutineType.scrollBackward;
            }
        }

        /// <summary>
        /// Lays out previews from slideOffset: every item shifts left by slideOffset slot widths of
        /// 0.1171sh. The far next item fades in as slideOffset goes from 1 to 0, and the far
        /// previous item fades out as it goes from 0 to 1; both also move 0.3sh outward while
        /// fading.
        /// </summary>
        void RepositionElements()
        {
            int last = previewNext.Length - 1;
            for (int i = 0; i < last; i++)
                previewNext[i].left = new Unit(0.0144f + (i - slideOffset) * 0.1171f, SUnit.screenHeight);

            float d = 1f - slideOffset;

            previewNext[last].SetDesappearProgress(d).left = new Unit(0.0144f + (last - slideOffset) * 0.1171f + 0.3f * d, SUnit.screenHeight);

            last = previewPrev.Length - 1;

            for (int i = 0; i < last; i++)
                previewPrev[i].right = new Unit(-0.104f + (slideOffset + i) * 0.1171f, SUnit.screenHeight);

            d = slideOffset;

            previewPrev[last].SetDesappearProgress(d).right = new Unit(-0.104f + (slideOffset + last) * 0.1171f + 0.3f * d, SUnit.screenHeight);

            // The two samples move one holder width left together, so sample_Add takes
            // sample_Main's place when slideOffset reaches 1.
            sample_Main.left = new Unit(-0.1513f * slideOffset, SUnit.screenHeight);
            sample_Add.left = new Unit(0.1513f * (1f - slideOffset), SUnit.screenHeight);
        }

        public override void Update()
        {
            base.Update();
            switch (routine)
            {
                case RoutineType.idle:
                    break;
                case RoutineType.scrollForward:
                    // Progress is in steps; when it reaches 1 the step is committed, positions are
                    // reset to slideOffset 0, and either the routine ends or the next step starts
                    // from 0.
                    routineProgress += Time.deltaTime * swapAnimationSpeed;
                    if (routineProgress < 1f)
                    {
                        slideOffset = routineProgress;
                        RepositionElements();
                    }
                    else
                    {
                        SwapElements(1);
                        slideOffset = 0f;
                        RepositionElements();
                        lastSwapCount -= 1;

                        if(onVariantChanged!=null)
                            onVariantChanged(variantsSet[currentVariantIndex].variantId);

                        if (lastSwapCount == 0)
                        {
                            routine = RoutineType.idle;
                        }
                        else
                        {
                            routineProgress = 0f;
                        }

                        // The cost panel refresh is deferred through ExecuteBeforeUpdate rather
                        // than run inside this Update.
                        LanteTra.Application.ExecuteBeforeUpdate(() =>
                        {
                            UpdatePaintCostInfo();
                        }); 
                    }
                    break;
                case RoutineType.scrollBackward:
                    routineProgress += Time.deltaTime * swapAnimationSpeed;
                    if (routineProgress < 1f)
                    {
                        slideOffset = 1f - routineProgress;
                        RepositionElements();
                    }
                    else
                    {
                        // The data swap for this step already happened, so finishing only resets
                        // the offset; lastSwapCount moves up toward zero because backward counts
                        // are negative.
                        slideOffset = 0f;
                        lastSwapCount += 1;

                        if(onVariantChanged!=null)
                            onVariantChanged(variantsSet[currentVariantIndex].variantId);

                        if (lastSwapCount == 0)
                        {
                            routine = RoutineType.idle;
                        }
                        else
                        {
                            // When more backward steps remain, the next SwapElements(-1) is
                            // deferred, matching the swap-before-animate order that Swap uses for
                            // the first step.
                            LanteTra.Application.ExecuteBeforeUpdate(() =>
                            {
                                SwapElements(-1);
                            });
                            routineProgress = 0f;
                        }

                        LanteTra.Application.ExecuteBeforeUpdate(() =>
                        {
                            UpdatePaintCostInfo();
                        }); 
                        
                        RepositionElements();
                    }
                    break;
            }
        }

        /// <summary>
        /// Taps are ignored while a scroll is running. The tapped preview's targetOffset is the
        /// step count, so tapping the preview in slot 0 of previousPreviews does nothing.
        /// </summary>
        void SampleTap(Element sender, LanteTra.UI.Event evnt)
        {
            if (routine != RoutineType.idle)
                return;

            Swap((sender as VariantPreview).targetOffset);
        }

        /// <summary>
        /// A horizontal drag of more than 0.1 screen heights triggers one step. Dragging left moves
        /// forward and dragging right moves backward. releaseFinger limits each touch to one step,
        /// and buisy blocks new touches until that finger ends.
        /// </summary>
        void PaintScrillerFingerDown(Element sender, LanteTra.UI.Event evnt)
        {
            if (buisy || routine != RoutineType.idle)
                return;

            buisy = true;

            var f = evnt.addParams as FingerTouchState;

            bool releaseFinger = false;

            f.onUpdate += (FingerTouchState fngr) =>
            {
                if (releaseFinger)
                    return;
                // The distance is divided by screen height so the threshold matches the sh units
                // used in the layout.
                float dist = (fngr.position.x - fngr.startPosition.x) / LanteTra.UI.GUI.active.screenHeight;

                if (dist < -0.1f)
                {
                    Swap(1);
                    releaseFinger = true;
                }

                if (dist > 0.1f)
                {
                    Swap(-1);
                    releaseFinger = true;
                }
            };

            f.onEnded += (FingerTouchState fngr) =>
            {
                buisy = false;
            };

        }

        /// <summary>
        /// After base removal, the onVariantChanged subscribers are dropped.
        /// </summary>
        public override void Remove()
        {
            base.Remove();
            onVariantChanged = null;
        }

        /// <summary>
        /// idle accepts input; the two scroll states are advanced frame by frame in Update.
        /// </summary>
        private enum RoutineType
        {
            idle,
            scrollForward,
            scrollBackward,
        }

    }
}
