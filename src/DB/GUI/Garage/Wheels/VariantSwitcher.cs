/*
 * Runs the wheel-rim picker in the garage: a strip of rim previews that scrolls left or right, a
 * panel for the selected rim, and two pop-up dialogs. ChangeVariantSet loads one partition's rims
 * and costs. Taps and drags call Swap, which starts a scroll routine. Update then moves the
 * previews each frame through RepositionElements and calls SwapElements at the end of each step to
 * rotate the preview arrays and the current index. The panel's button either applies the rim or
 * opens BuyNotification, whose payment calls back into BuyCurrentCallback. AttentionNotification
 * asks whether to leave with unsaved wheel changes, and rolls them back if the player leaves.
 */
using System;
using System.Collections.Generic;

using LanteTra;
using LanteTra.UI;
using UnityEngine;
using DB.Progress;
using DB.Cars;
using Rect = LanteTra.UI.Rect;
using Event = LanteTra.UI.Event;
using Application = LanteTra.Application;
using Environment = LanteTra.Environment;

namespace DB.GUI.Garage.Wheels
{
	/// <summary>
	/// Laid out in screen-height units (sh). The whole strip listens for finger drags, and each
	/// preview listens for taps.
	/// </summary>
	public class VariantSwitcher : Rect
	{
		/// <summary>
		/// prewContainer holds the previews on the left, nextContainer those on the right, and
		/// currentHolder the selected-rim panel with its icon, costs and button.
		/// </summary>
		private Element prewContainer;
		private Element nextContainer;
		private Element currentHolder;

		/// <summary>
		/// variantsSet is assigned only in ChangeVariantSet, so that call must come before anything
		/// that reads it, such as a tap, a drag or the button callback.
		/// </summary>
		private List<WheelDescription> variantsSet;
		private int currentVariantIndex;
		/// <summary>
		/// previewPrev[i] shows the rim at currentVariantIndex - i, so slot 0 is the current rim
		/// itself. previewNext[i] shows the rim at currentVariantIndex + i + 1. Both wrap around
		/// the end of the set.
		/// </summary>
		DiskPreview[] previewPrev;
		DiskPreview[] previewNext;

		private enum RoutineType { idle, scrollForward, scrollBackward };
		/// <summary>
		/// Any routine other than idle blocks new taps and drags until the animation finishes.
		/// </summary>
		private RoutineType routine;

		/// <summary>
		/// sample_Main shows the current rim's icon and sample_Add the icon sliding in beside it.
		/// RepositionElements shifts both by 0.1513sh times slideOffset.
		/// </summary>
		private Element sample_Main, sample_Add;
		/// <summary>
		/// Remembers which controls are visible, so they are not re-shown on every call: -1 nothing
		/// yet, 1 select button, 2 buy button with costs, 3 the "current" label.
		/// </summary>
		private int buttonState = -1;
		private Label selectedLabel; 
		private InstallButton actionButton;
		private Label silverCost;
		private Label goldCost;

		private Atlas atlas;
		private WheelTB toolkit;

		/// <summary>
		/// Fraction of the progress bar's width kept at each end when the fill width is computed.
		/// </summary>
		private float progressWidthPadding;
		private Label openCountLabel;
		private Label currentCountLabel;
		private Element progressHolder;
		private Element openProgress;
		private WheelsPartition currentPartition;
		private WheelCost partitionData;

		public event Action<int> onVariantChanged;
		public event Action <int> onVariantAplayed;

		public VariantSwitcher(WheelTB toolkit)
		{
			atlas = Atlas.Get("wheels");
			
			this.toolkit = toolkit;

			Style("width:100%;height:0.3sh;bottom:0.0289sh;left:0px;color:#fff1;")
				.OnFingerDrag(ListDragStart);

			prewContainer = new Rect()
				.Style("width:0.8sh;height:0.1080sh;bottom:0.0588sh;center:-0.828sh;color:#fff1;").AppendTo(this);

			nextContainer = new Rect()
				.Style("width:1sh;height:0.1080sh;bottom:0.0588sh;center:0.4605sh;color:#fff1;").AppendTo(this);

			currentHolder = new Panel(0.0131f.Unit(SUnit.screenHeight))
				.SetSprite(atlas["info.back"], 10f.Unit())
				.Style("bottom:0.0289sh;center:-0.2342sh;z-index:10;width:0.3907sh;height:0.1736sh;").AppendTo(this);

			var clip = new Rect()
				.Style("left:0.0142sh;top:0.0142sh;z-index:10;width:0.1434sh;height:0.1434sh;").AppendTo(currentHolder);
			 
			sample_Main = new TexturedRect()
				.SetSprite(atlas["prewiew.back"], SpriteSetMode.textureAndSize)
				.Style("left:0.0sh;top:0px;")
				.AppendTo(clip)
				.Append(new TexturedRect()
					.Style("center:0px;middle:0px;"));
			
			sample_Add = new TexturedRect()
				.SetSprite(atlas["prewiew.back"], SpriteSetMode.textureAndSize)
				.Style("left:0.1513sh;top:0px;")
				.AppendTo(clip)
				.Append(new TexturedRect()
					.Style("center:0px;middle:0px;"));
			
			previewPrev = new DiskPreview[3];
			// The left side always has 3 previews. The right side has 6 when the aspect ratio is
			// below 1.4 and 7 otherwise, so wider screens get one more.
			previewNext = new DiskPreview[LanteTra.UI.GUI.active.aspectRation < 1.4f ? 6 : 7];
			
			for(int i = 0; i < previewPrev.Length; i++)
			{
				// Target offsets are 0, -1, -2 on the left and 1 to n on the right. SampleTap
				// passes the tapped preview's offset to Swap, so tapping the fourth right preview
				// scrolls four steps, and tapping slot 0 (offset 0) starts no routine.
				previewPrev[i] = new DiskPreview().SetTargetOffset(-i);
				previewPrev[i].AppendTo(prewContainer).OnTap(SampleTap);
			}
			
			for(int i = 0; i < previewNext.Length; i++)
			{
				previewNext[i] = new DiskPreview().SetTargetOffset(i+1);
				previewNext[i].AppendTo(nextContainer).OnTap(SampleTap);
			}
			
			actionButton = new InstallButton(ApplayStyling)
				.Style("right:0px;middle:0px;")
				.AppendTo(currentHolder)
				as InstallButton; 

			actionButton.IgnoreEvents(true);
			currentHolder.eventReference = actionButton;

			// Sets the resting layout (slideOffset 0). It reads only the preview arrays, so it can
			// run before any rim set is loaded.
			RepositionElements();

			// ChangeVariantSet overwrites both cost texts with the partition's real costs.
			silverCost = new Label(0.05f.Unit(SUnit.screenHeight), TextAlign.center, TextVAlign.top)
				.SetEmbedProcess(Helpers.DescIconDrow_50)
				.SetText("<* e=silver.big;> 250 000")
				.Style("width:0.235sh;height:0.06sh;right:0.0052sh;top:0.00sh;")
				.AppendTo(currentHolder)
				as Label;

			goldCost = new Label(0.05f.Unit(SUnit.screenHeight), TextAlign.center, TextVAlign.top)
				.SetEmbedProcess(Helpers.DescIconDrow_50)
				.SetText("<* e=gold.big;> 250")
				.Style("width:0.235sh;height:0.06sh;right:0.0052sh;bottom:0.002sh;")
				.AppendTo(currentHolder)
				as Label;

			selectedLabel = new Label(0.045f.Unit(SUnit.screenHeight), TextAlign.center, TextVAlign.top)
				.SetText(Localization.GetString("wheels.action.current"))
				.Style("width:0.233sh;right:0px;middle:-0.001sh;height:0.0565sh;")
				.Hide()
				.AppendTo(currentHolder) as Label;

			CreateProgressholder();
		}
		
		/// <summary>
		/// Builds the unlock-progress bar: a background panel, a resizable openProgress rect
		/// holding the full-width front panel, an icon, the target count, the current count and a
		/// title.
		/// </summary>
		void CreateProgressholder()
		{
			Atlas atlas = Atlas.Get("shared");

			float screenHeight = LanteTra.UI.GUI.active.screenHeight;
			// In sh units: bar width = 0.6661 - 0.1558 = 0.5103, so padding = 0.0078 / 0.5103 *
			// 0.65 ≈ 0.0099, about 1% of the bar at each end.
			float progressWidth = 0.6661f;
			float width = progressWidth - 0.1558f;
			progressWidthPadding = 0.0078f / width * 0.65f;

			progressHolder = new Rect()
				.Style("height:0.0868sh;center:0.32sh;top:0.03sh;color:#fff2;")
				.AppendTo(this);

			progressHolder.width = new ScreenHeight(progressWidth);

			var pbBack = new Panel(new ScreenHeight(0.0078f))
				.SetSprite(atlas["collection.progress.bar.back"], 6f.Unit())
				.Style("height:0.0407sh;bottom:0px;left:0.087sh;")
				.AppendTo(progressHolder);
			
			pbBack.width = new ScreenHeight(width);

			// ChangeVariantSet narrows openProgress by percent, while pbFore inside it keeps the
			// full bar width.
			openProgress = new Rect()
				.Style("height:100%;width:100%;")
				.AppendTo(pbBack);

			var pbFore = new Panel(new ScreenHeight(0.0078f))
				.SetSprite(atlas["collection.progress.bar.front"], 6f.Unit())
				.Style("height:100%;")
				.AppendTo(openProgress);

			pbFore.width = new ScreenHeight(width);

			Element iconbBack = new Panel(new ScreenHeight(0.0078f))
				.SetSprite(atlas["collection.progress.icon.back"], 6f.Unit())
				.Style("width:0.0868sh;height:0.0868sh;")
				.AppendTo(progressHolder);

			// The local atlas hides the field here, so this.atlas is needed to take the icon from
			// the wheels atlas rather than the shared one.
			new TexturedRect()
				.SetSprite(this.atlas["progress.icon"], SpriteSetMode.textureAndSize)
				.Style("center:0px;middle:0px;")
				.AppendTo(iconbBack);

			openCountLabel = new Label(0.048f.Unit(SUnit.screenHeight), TextAlign.center, TextVAlign.top)
				.SDF_Effect_Stroke(Color.black, 0.37f, 0.62f)
				.SetColorFilling(Color.white, FontColorFilling.solid)
				.Style("width:0.065sh;height:0.0789sh;right:0.0sh;top:0.0355sh;")
				.AppendTo(progressHolder)
				as Label;

			currentCountLabel = new Label(0.038f.Unit(SUnit.screenHeight), TextAlign.center, TextVAlign.top)
				.SDF_Effect_Stroke(Color.black, 0.37f, 0.62f)
				.SetColorFilling(Color.white, FontColorFilling.solid)
				.Style("width:0.15sh;height:0.0789sh;center:0.0sh;top:-0.003sh;z-index:10;")
				.AppendTo(pbBack)
				as Label;

			Element title = new Label(0.036f.Unit(SUnit.screenHeight), TextAlign.center, TextVAlign.top)
				.SetText(Localization.GetString("wheels.progress.title"))
				.SDF_Effect_Stroke(Color.black, 0.37f, 0.62f)
				.SetColorFilling(Color.white, FontColorFilling.solid)
				.Style("height:0.0789sh;top:0.0sh;left:0.087sh;")
				.AppendTo(progressHolder);

			title.width = new ScreenHeight(width);
		}

		/// <summary>
		/// Callback of the panel's button. An opened rim is applied at once. Otherwise a purchase
		/// dialog opens, and a successful payment reaches BuyCurrentCallback.
		/// </summary>
		void ApplayStyling()
		{
			WheelDescription variant = variantsSet[currentVariantIndex];
			
			if (variant.opened)
				BuyCurrentCallback (variant.id);
			else
				new BuyNotification (variant, BuyCurrentCallback );
		}

		/// <summary>
		/// Raises onVariantAplayed, then rebuilds the previews and the button state so a rim just
		/// bought shows as opened.
		/// </summary>
		public void BuyCurrentCallback(int variant)
		{
			if (onVariantAplayed != null)
				onVariantAplayed (variant);

			RebuildElements ();
			UpdatePaintCostInfo ();
		}

		/// <summary>
		/// The partition must yield at least one rim, because index 0 is read. If variantID matches
		/// a rim, that rim becomes current without raising onVariantChanged. With no ID or no
		/// match, index 0 is chosen and the event reports it.
		/// </summary>
		public void ChangeVariantSet(WheelsPartition partition, int variantID = -1)
		{
			currentPartition = partition;
			
			variantsSet = DB.Cars.Wheels.GetWheelsByPartition(partition);
			currentVariantIndex = 0;
			
			bool hideVariantNotification = true;
			
			if (variantID >= 0)
			{
				for(int i = 0; i < variantsSet.Count; i ++)
				{
					if (variantsSet[i].id == variantID)
					{
						currentVariantIndex = i;
						hideVariantNotification = false;
						break;
					}
				}
			}

			if (onVariantChanged != null && hideVariantNotification)
				onVariantChanged(variantsSet[currentVariantIndex].id);

			RebuildElements();

			partitionData = DB.Cars.Wheels.GetPartitionData(partition);

			silverCost.Empty();
			// If the partition is opened, silver pricing is shown without a lock and the progress
			// bar is hidden. If not, the lock icon is shown and the fill is computed from the
			// wheels collection count.
			if (partitionData.openned)
			{
				silverCost.SetText(string.Format(Helpers.numberFormat, "<* e=silver.big;> {0:N}", partitionData.silverCost));
				progressHolder.Hide();
			}
			else
			{
				silverCost.SetText(string.Format(Helpers.numberFormat, "<* e=silver.big.lock;> {0:N}", partitionData.silverCost));
				int current = DB.Progress.Collections.Storage.GetItems(DB.Progress.Collections.CollectionItemID.wheels).count;
				openCountLabel.SetText(partitionData.openningCount.ToString());
				currentCountLabel.SetText(current.ToString());
				// The fill is squeezed between the end paddings. For example, with 5 of 20
				// collected the factor is 0.25, which becomes 0.0099 + 0.25 * 0.9801 ≈ 0.255, a
				// width of 25.5%.
				float openProgressFactor = ((float)current/(float)partitionData.openningCount);
				openProgressFactor = progressWidthPadding + openProgressFactor * (1f - 2 * progressWidthPadding);
				openProgress.width = new Percent(openProgressFactor * 100f);
			}
			goldCost.SetText(string.Format(Helpers.numberFormat, "<* e=gold.big;> {0:N}", partitionData.goldCost));

			UpdatePaintCostInfo();
		}

		/// <summary>
		/// Chooses between three sets of controls. If the toolkit reports a changed axis, an opened
		/// rim gets a "select" button and a locked one gets "buy" with both costs. If nothing
		/// changed, only the "current" label shows.
		/// </summary>
		void UpdatePaintCostInfo()
		{
			WheelDescription currentVariant = variantsSet[currentVariantIndex];

			if (toolkit.AxisChanged())
			{
				if (currentVariant.opened)
				{
					if (buttonState != 1)
					{
						selectedLabel.Hide();
						silverCost.Hide();
						goldCost.Hide();
						actionButton.Show();
						
						buttonState = 1;
						
						actionButton.SetLabelText(Localization.GetString("wheels.action.select"));					
					}

					// Kept outside the buttonState check because the progress bar depends on the
					// partition as well as the button state, and the partition can change while
					// the state stays the same.
					progressHolder.Hide();
				}
				else
				{
					if (buttonState != 2)
					{
						selectedLabel.Hide();
						actionButton.Show();
						goldCost.Show();
						silverCost.Show();
						actionButton.Show();
						
						buttonState = 2;
						
						actionButton.SetLabelText(Localization.GetString("wheels.action.buy"));
						
					}

					if (!partitionData.openned)
						progressHolder.Show();
				}
			}
			else
			{
				if (buttonState != 3)
				{
					buttonState = 3;
					silverCost.Hide();
					goldCost.Hide();
					actionButton.Hide();
					progressHolder.Hide();

					selectedLabel.Show();
				}

				progressHolder.Hide();
			}
		}

		/// <summary>
		/// Reassigns every preview from the current index. For example, with 5 rims, index 1 and 6
		/// right slots, the left side shows 1, 0, 4 and the right side shows 2, 3, 4, 0, 1, 2.
		/// Adding modulo before subtracting keeps the index non-negative while i is no larger than
		/// the count.
		/// </summary>
		void RebuildElements()
		{
			int modulo = variantsSet.Count;
			
			for(int i = 0; i < previewPrev.Length; i++)
			{
				previewPrev[i]
					.SetVariant(variantsSet[(currentVariantIndex + modulo - i) % modulo])
						.SetTargetOffset(- i);
			}
			
			for(int i = 0; i < previewNext.Length; i++)
			{
				previewNext[i]
					.SetVariant(variantsSet[(i + 1 + currentVariantIndex) % modulo])
						.SetTargetOffset(i+1);
			}
			
			Atlas atlas = Atlas.Get("wheels");
			
			// Rim icons are looked up in the wheels atlas by "icon." plus the rim ID, and both
			// samples get the current one.
			AtlasSprite variant = atlas["icon." + variantsSet[currentVariantIndex].id];
			
			(sample_Main.firstChild as TexturedRect)
				.SetSprite(variant, SpriteSetMode.textureAndSize);
			
			(sample_Add.firstChild as TexturedRect)
				.SetSprite(variant, SpriteSetMode.textureAndSize);
		}

		/// <summary>
		/// Advances exactly one step in the direction of offset's sign. It recycles one preview
		/// object on each side instead of rebuilding them all, and Update calls it again for
		/// multi-step scrolls.
		/// </summary>
		void SwapElements(int offset)
		{
			int modulo = variantsSet.Count;

			if (offset > 0)
			{
				offset --;
				
				currentVariantIndex ++;
				
				if (currentVariantIndex >= modulo)
					currentVariantIndex = 0;
				
				// Forward step: the right list shifts down one slot, and its old first preview
				// moves to the last slot with the rim at index + len + 1. The left list shifts up,
				// and its old last preview becomes slot 0, showing the new current rim.
				DiskPreview generated = previewNext[0];
				
				int len = previewNext.Length - 1;
				for(int i = 0; i < len; i++)
				{
					previewNext[i] = previewNext[i + 1].SetTargetOffset(i + 1);
				}

				// The preview that was last, and so partly faded by RepositionElements, now sits
				// one slot earlier and must be fully shown.
				previewNext[len - 1].SetDesappearProgress(0f);
				
				previewNext[len] = generated
					.SetVariant(variantsSet[(currentVariantIndex + len + 1) % modulo])
					.SetTargetOffset(len + 1);
				
				len = previewPrev.Length - 1;
				DiskPreview purged = previewPrev[len];
				
				for(int i = len; i > 0; i--)
				{
					previewPrev[i] = previewPrev[i - 1].SetTargetOffset(-i);
				}
				
				previewPrev[0] = purged;
				
				purged
					.SetVariant(variantsSet[currentVariantIndex])
					.SetDesappearProgress(0f)
					.SetTargetOffset(0);
				
				(sample_Main.firstChild as TexturedRect).SetSprite(atlas["icon." + variantsSet[currentVariantIndex].id], SpriteSetMode.textureAndSize);
			}
			else if (offset < 0)
			{
				offset ++;
				(sample_Add.firstChild as TexturedRect).SetSprite(atlas["icon." + variantsSet[currentVariantIndex].id], SpriteSetMode.textureAndSize);
				currentVariantIndex --;
				
				if (currentVariantIndex < 0)
					currentVariantIndex = variantsSet.Count - 1;
				
				// Backward step, mirroring the forward one: the right list shifts up and its last
				// preview becomes slot 0 with the rim at index + 1. The left list shifts down and
				// its old first preview goes to the last slot.
				int len = previewNext.Length - 1;
				DiskPreview purged = previewNext[len];
				
				for(int i = len; i > 0; i--)
				{
					previewNext[i] = previewNext[i-1].SetTargetOffset(i + 1);
				}
				
				previewNext[0] = purged;
				
				purged
					.SetVariant(variantsSet[(currentVariantIndex + 1) % modulo])
					.SetDesappearProgress(0f)
					.SetTargetOffset(1);
				
				previewNext[len]
					.SetVariant(variantsSet[(currentVariantIndex + len + 1) % modulo]);
				
				DiskPreview generated = previewPrev[0];
				len = previewPrev.Length - 1;
				
				for(int i = 0; i < len; i++)
				{
					previewPrev[i] = previewPrev[i + 1].SetTargetOffset(-i);
				}
				
				previewPrev[len - 1].SetDesappearProgress(0f);
				
				previewPrev[len] = generated
					.SetVariant(variantsSet[(currentVariantIndex + modulo - len) % modulo])
					.SetTargetOffset(-len);

				(sample_Main.firstChild as TexturedRect).SetSprite(atlas["icon." + variantsSet[currentVariantIndex].id], SpriteSetMode.textureAndSize);
			}
		}

		/// <summary>
		/// lastSwapCount holds the steps still to run, positive forward and negative backward. The
		/// speed grows with the square root of the distance: 1 step gives 3 (about 0.33 s) and 4
		/// steps give 6, about 0.67 s in total.
		/// </summary>
		private void Swap(int offset)
		{
			routineProgress = 0f;
			
			lastSwapCount = offset;

			swapAnimationSpeed = 3f * Mathf.Sqrt(offset > 0 ? offset : -offset);

			if (offset > 0)
			{
				// Going forward, the layout moves from slideOffset 0 to 1 with the next rim's icon
				// in sample_Add, and SwapElements(1) runs at the end.
				routine = RoutineType.scrollForward;
				(sample_Add.firstChild as TexturedRect).SetSprite(atlas["icon." + variantsSet[(currentVariantIndex + 1) % variantsSet.Count].id], SpriteSetMode.textureAndSize);
			}
			else if (offset < 0)
			{
				// Going backward, the rotation happens first. The animation then runs slideOffset
				// from 1 down to 0, so it ends at the resting layout.
				SwapElements(-1);
				
				routine = RoutineType.scrollBackward;
			}
		}
		
		/// <summary>
		/// Fraction of one slot the strip has moved, 0 at rest. Every position in
		/// RepositionElements depends on it.
		/// </summary>
		float slideOffset = 0f;
		private float routineProgress = 0f;
		int lastSwapCount;
		
		/// <summary>
		/// The right previews sit at 0.0144 + (i - slideOffset) * 0.1171 sh; at rest slot 2 is at
		/// 0.2486sh. The last right preview gets disappear progress 1 - slideOffset and an extra
		/// 0.3sh push scaled by it, so it slides in from further out as the strip moves forward.
		/// The left side mirrors this with progress = slideOffset.
		/// </summary>
		void RepositionElements()
		{
			int len = previewNext.Length - 1;
			
			for(int i = 0; i < len; i++)
			{
				previewNext[i].left = (0.0144f + (i - this.slideOffset)* 0.1171f).Unit(SUnit.screenHeight);
			}
			
			float progress = 1f - slideOffset;
			
			previewNext[len]
				.SetDesappearProgress(progress)
				.left = (0.0144f + (len - this.slideOffset)* 0.1171f + 0.3f * progress).Unit(SUnit.screenHeight);
			
			len = previewPrev.Length - 1;
			for(int i = 0; i < len; i++)
			{
				previewPrev[i].right = (-0.104f + (slideOffset + i) * 0.1171f).Unit(SUnit.screenHeight);
			}
			
			progress = slideOffset;
			
			previewPrev[len]
				.SetDesappearProgress(progress)
				.right = (-0.104f + (slideOffset + len) * 0.1171f + 0.3f * progress).Unit(SUnit.screenHeight);

			sample_Main.left
				= (-0.1513f * slideOffset).Unit(SUnit.screenHeight);

			sample_Add.left
				= (0.1513f * (1f-slideOffset)).Unit(SUnit.screenHeight);
		}
		
		float swapAnimationSpeed = 3f;
		
		public override void Update()
		{
			base.Update();

			switch(routine)
			{
				case RoutineType.idle:
				break;
				case RoutineType.scrollForward:
				{
					// When progress reaches 1, the step is finished: the arrays rotate, the layout
					// snaps back to offset 0, and either the next step starts or the routine goes
					// idle and reports the new rim.
					routineProgress += UnityEngine.Time.deltaTime * swapAnimationSpeed;
					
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
						lastSwapCount --;
						
						if (lastSwapCount == 0)
						{
							routine = RoutineType.idle;
							onVariantChanged(variantsSet[currentVariantIndex].id);
						}
						else
							routineProgress = 0f;
						
						// The button-state refresh is queued with ExecuteBeforeUpdate rather than
						// called here.
						Application.ExecuteBeforeUpdate(() => {UpdatePaintCostInfo (); });
					}
				}
				break;
				case RoutineType.scrollBackward:
				{
					routineProgress += UnityEngine.Time.deltaTime * swapAnimationSpeed;
					
					if (routineProgress < 1f)
					{
						slideOffset = 1f - routineProgress;
						RepositionElements();
					}
					else
					{
						slideOffset = 0f;
						
						// lastSwapCount counts up toward zero. Each further backward step queues
						// its rotation before the next update, because the next animation must
						// start from the already rotated arrays.
						lastSwapCount ++;
						
						if (lastSwapCount == 0)
						{
							routine = RoutineType.idle;
							onVariantChanged(variantsSet[currentVariantIndex].id);
						}
						else
						{
							Application.ExecuteBeforeUpdate(() => {
								SwapElements(- 1);
							});
							
							routineProgress = 0f;
						}
						
						Application.ExecuteBeforeUpdate(() => {UpdatePaintCostInfo (); });
						
						RepositionElements();
					}
				}
				break;
					
			}
		}
		
		/// <summary>
		/// Ignored while a scroll is running or while the switcher is locked.
		/// </summary>
		void SampleTap(Element sender, Event evnt)
		{
			if (routine != RoutineType.idle || _locked)
				return;

			Swap((sender as DiskPreview).targetOffset);
		}
		
		bool _locked;
		public bool locked 
		{ 
			get { return _locked; }
			set { _locked = value; }
		}

		/// <summary>
		/// A drag always moves by one rim. If the finger ends left of where it started, the strip
		/// scrolls forward; otherwise it scrolls back.
		/// </summary>
		void ListDragStart(Element sender, Event evnt)
		{
			if (routine != RoutineType.idle)
				return;

			if (_locked)
				return;

			FingerTouchState state = evnt.touchState;

			if (state.startPosition.x > state.position.x)
				Swap(1);
			else
				Swap(-1);
		}

		/// <summary>
		/// Clears onVariantChanged subscribers when the switcher leaves the UI.
		/// </summary>
		public override void Remove()
		{
			base.Remove();
			onVariantChanged = null;
		}
	}

	/// <summary>
	/// Purchase dialog for one locked rim. current points to the latest instance and is cleared in
	/// Remove. The escape action pushed here closes the dialog, and Remove pops it.
	/// </summary>
	public class BuyNotification : NotificatorBase
	{
		public static BuyNotification current;

		private WheelDescription variant;
		private Action<int> buyCallback;
		private WheelCost partitionData;

		public BuyNotification(
			WheelDescription variant,
			Action <int> buyCallback
		)
			: base(
				Localization.GetString("wheels.notification.title"),
				Localization.GetString("wheels.notification.buy")
			)
		{
			partitionData = DB.Cars.Wheels.GetPartitionData(variant.partition);

			new Label(0.045f.Unit(SUnit.screenHeight), TextAlign.center, TextVAlign.middle)
				.SetText(Localization.GetString("wheels.notification.buy.or"))
				.Style("width:0.082sh;height:0.04sh;center:0px;top:0.295sh;color:#ccc;")
				.AppendTo(_container);

			current = this;

			Element btn =
			new NotificationBuyButton(
				partitionData.silverCost,
				NotificationButtonType.silver, 
				PaySilver
			)
				.Style("left:0.02sh;bottom:0.0197sh;")
				.AppendTo(_container);

			// If the partition is not opened, the silver button is disabled, so only gold can buy
			// the rim.
			if (!partitionData.openned)
				(btn as NotificationBuyButton).Disable(true);
	
			new NotificationBuyButton(
				partitionData.goldCost,
				NotificationButtonType.gold,
				PayGold
			)
				.Style("right:0.02sh;bottom:0.0197sh;")
				.AppendTo(_container);


			this.variant = variant;
			this.buyCallback = buyCallback;

			SetIcon(
				Atlas.Get("wheels")["icon." + this.variant.id]
			);
			
			Environment.current.PushEscapeAction(
				() => {
					Close();
					return false;
				}
			);
		}

		/// <summary>
		/// If gold is short, the shortfall is shown: a cost of 250 with 100 gold asks for 150 more.
		/// Otherwise the rim is unlocked, gold is charged, the dialog closes, and the callback
		/// receives the rim ID.
		/// </summary>
		void PayGold()
		{
			if (PlayerState.gold < partitionData.goldCost)
			{
				new Popup.NeedMoreGold(partitionData.goldCost - PlayerState.gold, true);
				return;
			}
			
			DB.Cars.Wheels.UnlockWheel(variant.id);
			PlayerState.AddGold(-partitionData.goldCost);
			
			Close();
			
			if (buyCallback != null)
				buyCallback(variant.id);
		}
		
		/// <summary>
		/// Same order as PayGold, but with silver, and the charge is tagged with the rim-purchase
		/// currency stream.
		/// </summary>
		void PaySilver()
		{
			if (PlayerState.silver < partitionData.silverCost)
			{
				new Popup.NeedMoreSilver(partitionData.silverCost - PlayerState.silver);
				return;
			}
			
			DB.Cars.Wheels.UnlockWheel(variant.id);
			PlayerState.AddSilver(-partitionData.silverCost, CurrencyStream.out_rims_buy);
			
			Close();
			
			if (buyCallback != null)
				buyCallback(variant.id);
		}

		public override void Remove ()
		{
			Environment.current.PopEscapeAction();

			base.Remove ();

			current = null;
		}
	}

	/// <summary>
	/// Asks whether to leave with unsaved wheel changes. Partition 0 shows the front-axle text, and
	/// anything else the back-axle text.
	/// </summary>
	public class AttentionNotification : NotificatorBase
	{
		private WheelTB wheelTools;
		/// <summary>
		/// Ensures the pushed escape action is popped only once, whichever of Close or Remove runs
		/// first.
		/// </summary>
		private bool escapeHandleRemoved;
		public AttentionNotification(int partition, WheelTB wheelTools) : 
			base(
				Localization.GetString("wheels.notification.title"), 
				string.Empty
			)
		{
			new NotificationButton(
				Localization.GetString("wheels.notification.go_away"),					 
				GoAway
			)
				.Style("left:0.02sh;bottom:0.0197sh;")
				.AppendTo(_container);
			
			new NotificationButton(
				Localization.GetString("wheels.notification.stay"),					 
				Stay
			)
				.Style("right:0.02sh;bottom:0.0197sh;")
				.AppendTo(_container);

			this.wheelTools = wheelTools;

			if (partition == 0)
				SetLabelText(
					Localization.GetString("wheels.notification.unsaved.front")
				);
			else
			SetLabelText(
				Localization.GetString("wheels.notification.unsaved.back")
			);

			Environment.current.PushEscapeAction(
				() => {
					Stay();
					return false;
				}
			);
		}

		
		void Stay()
		{
			Close();
		}

		public override void Close()
		{
			if (!escapeHandleRemoved)
			{
				Environment.current.PopEscapeAction();
				escapeHandleRemoved = true;
			}

			base.Close();
		}

		/// <summary>
		/// If the wheel toolkit is locked, nothing happens and the dialog stays open. Otherwise the
		/// dialog closes, the changed disks are discarded by both rollbacks, and the screen
		/// escapes.
		/// </summary>
		void GoAway()
		{
			if(wheelTools.locked){
				Debug.Log("Locked try exit");
				return;
			}
				
			Close();
			Car.selected.KeepChangedDisk(false);
			Car.selected.RolebackWheel();
			Car.selected.RolebackWheel2();
					
			Environment.current.Escape();
		}

		public override void Remove ()
		{
			if (!escapeHandleRemoved)
			{
				Environment.current.PopEscapeAction();
				escapeHandleRemoved = true;
			}

			base.Remove ();
		}
	}
}
