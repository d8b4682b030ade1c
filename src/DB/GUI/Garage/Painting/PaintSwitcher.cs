/*
 * Shows the paints of one partition as a sliding carousel: the current paint in a large holder,
 * three previews on the left (the nearest repeats the current paint) and seven on the right, with
 * price, buy or apply controls and a collection progress bar. ChangePaintSet loads a set and
 * redraws everything. Taps on previews and horizontal drags call Swap, Update animates one slot
 * step at a time, and SwapElements commits each step by rotating the preview arrays. paintSet,
 * currentPaintIndex, slideOffset and routine are shared by all of these, and paintSet stays null
 * until ChangePaintSet runs, so it must run before any swap or apply.
 */
using System;
using System.Collections.Generic;

using DB.Cars;
using DB.Progress.Collections;

using UnityEngine;
using UnityEngine.Purchasing;

using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Animations;

using Rect = LanteTra.UI.Rect;
using Event = LanteTra.UI.Event;
using Color = UnityEngine.Color;
using Application = LanteTra.Application;

namespace DB.GUI.Garage.Painting
{
	public class PaintSwitcher : Rect
	{
		Element prewContainer;
		Element nextContainer;

		Element currentHolder;

		/// <summary>
		/// Must hold at least one entry, because indices are taken modulo its length.
		/// </summary>
		MaterialCashEntry[] paintSet;
		int currentPaintIndex;


		/// <summary>
		/// previewPrev[j] stands at offset -j and previewNext[j] at offset j+1. SwapElements
		/// rotates both arrays in place, so the same elements are reused rather than recreated.
		/// </summary>
		PaintPrewiew[] previewPrev;
		PaintPrewiew[] previewNext;

		/// <summary>
		/// Slot steps per second. Swap sets it to 3 times the square root of the step count, so
		/// longer jumps move faster per step.
		/// </summary>
		float swapAnimationSpeed = 3f;


		enum RoutineType
		{
			idle,
			scrollForward,
			scrollBackward
		}

		RoutineType routine = RoutineType.idle;


		Element sample_Main;
		Element sample_Add;

		Element activeArea;

		TexturedRect mainOverlay;


		Label selectedLabel;

		RoundButton actionButton;
		Label silverCost;
		Label goldCost;

		Atlas atlas;

		/// <summary>
		/// How far the strips are displaced, as a fraction of one slot (0..1); RepositionElements
		/// lays everything out from it.
		/// </summary>
		float slideOffset;
		/// <summary>
		/// Progress of the current single-slot step. It runs from 0 and the step completes at 1.
		/// </summary>
		float routineProgress;

		public PaintSwitcher()
		{
			atlas = Atlas.Get("painting");


			Style("width:100%;height:0.3sh;bottom:0.0289sh;left:0px;color:#fff0;")
				.AppendToRoot()
				.OnFingerDown(PaintScrillerFingerDown);


			prewContainer = new Rect()
				.Style("width:0.8sh;height:0.1026sh;bottom:0.0657sh;center:-0.786sh;color:#fff1;")
				.AppendTo(this);

			nextContainer = new Rect()
				.Style("width:1sh;height:0.1026sh;bottom:0.0657sh;center:0.418sh;color:#fff1;")
				.AppendTo(this);



			currentHolder = new TexturedRect()
				.SetSprite(atlas["current.holder"])
				.Style("bottom:0.0289sh;center:-0.2342sh;z-index:10;")
				.AppendTo(this);

			// Its sprite is replaced per partition in ChangePaintSet. Both color samples are its
			// children and slide inside it.
			mainOverlay = new TexturedRect()
				.SetSprite(atlas["current.sample.overlay.0"])
				.Style("left:0.0171sh;top:0.0171sh;z-index:10;")
				.AppendTo(currentHolder) as TexturedRect;

			sample_Main = new TexturedRect()
				.SetSprite(atlas["current.sample.mul"])
				.Style("width:100%;height:100%;left:0.0sh;top:0px;z-index:-3;")
				.AppendTo(mainOverlay);

			// Starts one sample width (0.1513sh) to the right and carries a neighbouring color
			// while a slide is running.
			sample_Add = new TexturedRect()
				.SetSprite(atlas["current.sample.mul"])
				.Style("width:100%;height:100%;left:0.1513sh;top:0px;z-index:-3;")
				.AppendTo(mainOverlay);


			previewPrev = new PaintPrewiew[3];
			previewNext = new PaintPrewiew[7];

			for (int i = 0; i < previewPrev.Length; i++)
			{
				previewPrev[i] = new PaintPrewiew().SetTargetOffset(-i);
				previewPrev[i].AppendTo(prewContainer).OnTap(SampleTap);
			}

			for (int i = 0; i < previewNext.Length; i++)
			{
				previewNext[i] = new PaintPrewiew().SetTargetOffset( i+1);
				previewNext[i].AppendTo(nextContainer).OnTap(SampleTap);
			}


			// The button ignores events itself. activeArea, a full-size layer above it at z-index
			// 30, names it as eventReference, and UpdatePaintCostInfo shows and hides the two
			// together.
			actionButton = new RoundButton(string.Empty, ApplayPaint)
				.Style("width:0.1513sh;right:0px;middle:0px;")
				.AppendTo(currentHolder).IgnoreEvents(true) as RoundButton;

			activeArea = new Rect().Style("z-index:30;width:100%;height:100%;").AppendTo(currentHolder);
			activeArea.eventReference = actionButton;


			// Lays out the previews at slideOffset 0 before anything animates.
			RepositionElements();


			silverCost = new Label(new Unit(0.034f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
				.SetEmbedProcess(Helpers.DescIconDrow)
				.SetText(string.Empty)
				.Style("width:0.145sh;height:0.042sh;right:0.0052sh;top:0.015sh;")
				.AppendTo(currentHolder) as Label;

			goldCost = new Label(new Unit(0.034f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
				.SetEmbedProcess(Helpers.DescIconDrow)
				.SetText("<* e=gold;> 250")
				.Style("width:0.145sh;height:0.042sh;right:0.0052sh;bottom:0.016sh;")
				.AppendTo(currentHolder) as Label;

			selectedLabel = new Label(new Unit(0.036f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
				.SetText(Localization.GetString("painting.action.current"))
				.Style("width:0.1513sh;right:0px;middle:0px;height:0.0565sh;").Hide()
				.AppendTo(currentHolder) as Label;

			CreateProgressholder();
		}

		Label openCountLabel;
		Label currentCountLabel;

		Element progressHolder;
		Element openProgress;

		float progressWidthPadding;


		/// <summary>
		/// Builds the bar that UpdatePaintCostInfo shows for locked partitions. openProgress is a
		/// full-width rect inside the track, and its percentage width is the fill.
		/// </summary>
		void CreateProgressholder()
		{
			Atlas shared = Atlas.Get("shared");

			float screenBase = LanteTra.UI.GUI.active.screenHeight;
			float width = 0.6661f;
			float progressUnitedWidth = width-0.1558f;
			// Padding as a fraction of the track: 0.0078/(0.6661-0.1558)*0.65 ≈ 0.0099. An empty
			// bar therefore still shows about 1%, and a full one about 99%.
			progressWidthPadding = 0.0078f/progressUnitedWidth*0.65f;

			Element holder = progressHolder = new Rect()
				.Style("height:0.0868sh;center:0.27sh;top:0.03sh;color:#fff2;").AppendTo(this);
			holder.width = new ScreenHeight(width);

			Element progressBack = new Panel(new ScreenHeight(0.0078f)).SetSprite(shared["collection.progress.bar.back"], new Unit(6f))
				.Style("height:0.0407sh;bottom:0px;left:0.087sh;").AppendTo(holder);
			progressBack.width = new ScreenHeight(progressUnitedWidth);


			openProgress = new Rect().Style("height:100%;width:100%;").AppendTo(progressBack);

			Element openProgressImg = new Panel(new ScreenHeight(0.0078f)).SetSprite(shared["collection.progress.bar.front"], new Unit(6f))
				.Style("height:100%;")
				.AppendTo(openProgress);

			openProgressImg.width = new ScreenHeight(progressUnitedWidth);

			Element icon = new Panel(new ScreenHeight(0.0078f)).SetSprite(shared["collection.progress.icon.back"], new Unit(6f))
				.Style("width:0.0868sh;height:0.0868sh;").AppendTo(progressHolder);
			new TexturedRect().SetSprite(atlas["progress.icon"]).Style("center:0px;middle:0px;").AppendTo(icon);

			openCountLabel = new Label(new Unit(0.048f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SDF_Effect_Stroke(Color.black, 0.37f, 0.62f).SetColorFilling(Color.white).Style("width:0.065sh;height:0.0789sh;right:0.0sh;top:0.0355sh;")
				.AppendTo(progressHolder) as Label;

			currentCountLabel = new Label(new Unit(0.038f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SDF_Effect_Stroke(Color.black, 0.37f, 0.62f).SetColorFilling(Color.white).Style("width:0.15sh;height:0.0789sh;center:0.0sh;top:-0.003sh;z-index:10;")
				.AppendTo(progressBack) as Label;

			new Label(new Unit(0.036f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetText(Localization.GetString("painting.progress.title")).SDF_Effect_Stroke(Color.black, 0.37f, 0.62f).SetColorFilling(Color.white).Style("height:0.0789sh;top:0.0sh;left:0.087sh;")
				.AppendTo(progressHolder).width = new ScreenHeight(progressUnitedWidth);
		}


		/// <summary>
		/// Does nothing while a buy dialog is open. Opened paints go straight to
		/// BuyCurrentCallback. Others open a BuyNotification priced for the current partition,
		/// which is handed BuyCurrentCallback to finish.
		/// </summary>
		void ApplayPaint()
		{
			if(BuyNotification.current != null)
				return;

			MaterialCashEntry paintInfo = paintSet[currentPaintIndex];

			if(paintInfo.opened)
			{
				BuyCurrentCallback(paintInfo.paint);
			}else
			{

				PartitionCost cost = Paint.GetPaintCost(currentPaintPartition);

				BuyNotification notify = new BuyNotification(paintInfo.paint, cost, BuyCurrentCallback);
			}
		}
		public event Action<Paint> onPaintAplayed;

		/// <summary>
		/// Raises onPaintAplayed, then refreshes the previews and the price controls so the opened
		/// badge and "current" state follow the change.
		/// </summary>
		public void BuyCurrentCallback(Paint paint)
		{
			if(onPaintAplayed != null)
				onPaintAplayed(paint);

			RebuildElements();
			UpdatePaintCostInfo();
		}


		public void ChangePaintSet(PaintPartition partition, int sample = -1)
		{
			// currentPaintPartition is stored inline here because ApplayPaint and
			// UpdatePaintCostInfo read it for price lookups.
			paintSet = Paint.GetByType(currentPaintPartition = partition);
			currentPaintIndex = 0;

			// With sample ≥ 0, the first entry whose paint has that sample becomes current, and
			// null paints are skipped. With no match, or with the default -1, index 0 stays
			// current.
			if(sample >= 0)
			{
				for (int i = 0; i < paintSet.Length; i++)
				{
					MaterialCashEntry entry = paintSet[i];
					if(entry.paint == null)
						continue;
					
					if(entry.paint.sample == sample)
					{
						currentPaintIndex = i;
						break;
					}
				}
			}

			if(onPaintChanged != null)
				onPaintChanged(paintSet[currentPaintIndex].paint);
			

			RebuildElements();

			Atlas atlas = Atlas.Get("painting");
			mainOverlay.SetSprite(atlas["current.sample.overlay."+(int)partition]);

			UpdatePaintCostInfo();
		}

		PaintPartition currentPaintPartition;

		/// <summary>
		/// An opened paint hides prices and progress, then shows either the "current" label, when
		/// it matches the sample applied via PaintingTB.current, or a paint button. A locked paint
		/// shows a buy button with gold and silver prices. If the partition itself is still locked,
		/// the silver price gets a lock icon and the bar compares collected paints with
		/// openningCount.
		/// </summary>
		void UpdatePaintCostInfo()
		{
			MaterialCashEntry mat = paintSet[currentPaintIndex];

			if(mat.opened)
			{
				silverCost.Hide();
				goldCost.Hide();

				progressHolder.Hide();

				int currentSample = PaintingTB.current.currentPaint.sample;

				if(currentSample == mat.paint.sample)
				{
					actionButton.Hide();
					activeArea.Hide();
					selectedLabel.Show();
				}else
				{
					actionButton.Show();
					activeArea.Show();
					selectedLabel.Hide();

					actionButton.SetLabelText(Localization.GetString("painting.action.paint"));

				}
			}else
			{
				selectedLabel.Hide();

				actionButton.Show();
				activeArea.Show();
				goldCost.Show();
				silverCost.Show().Empty();

				actionButton.SetLabelText(Localization.GetString("painting.action.buy"));

				PartitionCost cost = Paint.GetPaintCost(currentPaintPartition);

				if(cost.openned)
				{
					silverCost.SetText("<* e=silver;> "+cost.silverCost);
					progressHolder.Hide();
				}else
				{
					int currentCount = DB.Progress.Collections.Storage.GetItems(CollectionItemID.paints).count;

					silverCost.SetText("<* e=lock;> <* e=silver;> "+cost.silverCost);

					progressHolder.Show();

					openCountLabel.SetText(cost.openningCount.ToString());
					currentCountLabel.SetText(currentCount.ToString());

					float progress = (float)currentCount / (float)cost.openningCount;

					// Worked example: 3 of 6 collected gives 0.0099+0.5*0.9801 ≈ 0.5, so a 50%
					// width; 0 of 6 gives about 1%.
					progress = progressWidthPadding+progress*(1f-progressWidthPadding*2f);
					openProgress.width = new Percent(progress*100f);
				}




				goldCost.SetText("<* e=gold;> "+cost.goldCost);
			}
		}

		/// <summary>
		/// Uses InterPolateTo, so previews that already show a paint fade to their new colors.
		/// </summary>
		void RebuildElements()
		{
			int count = paintSet.Length;


			for (int j = 0; j < previewPrev.Length; j++)
			{
				// Adding count before subtracting keeps the operand of % non-negative, because C#
				// % keeps the sign. Example: count 5, current 1, j 2 gives (1+5-2)%5 = 4.
				previewPrev[j].InterPolateTo(paintSet[(currentPaintIndex+count-j)%count]).SetTargetOffset(-j);
			}

			for (int j = 0; j < previewNext.Length; j++)
			{
				previewNext[j].InterPolateTo(paintSet[(j+1+currentPaintIndex)%count]).SetTargetOffset(j+1);
			}

			sample_Main.color = paintSet[currentPaintIndex].paint.baseColor;
		}

		/// <summary>
		/// Commits exactly one step per call in the direction of offset's sign, whatever its size.
		/// It wraps currentPaintIndex and rotates the arrays to match.
		/// </summary>
		void SwapElements(int offset)
		{
			int count = paintSet.Length;

			if(offset > 0)
			{
				offset--;


				currentPaintIndex++;
				if(currentPaintIndex >= count)
					currentPaintIndex = 0;
				int overlastIndex;


				// Going forward, the old previewNext[0] holds the paint that becomes current, so
				// it is recycled to the far right end.
				PaintPrewiew overlastNext = previewNext[0];//делаем структуру in place

				overlastIndex = previewNext.Length-1;

				for (int i = 0; i < overlastIndex; i++)
				{
					previewNext[i] = previewNext[i+1].SetTargetOffset(i+1);
				}

				// The element that was the transparent far-right one now stands one slot nearer
				// and must be opaque.
				previewNext[overlastIndex-1].SetDesappearProgress(0f);

				// Example: new current 2, count 10 gives offset 7, so paint (2+7)%10 = 9.
				previewNext[overlastIndex] = overlastNext.SetPaint(paintSet[(currentPaintIndex+overlastIndex+1)%count])
					.SetTargetOffset(overlastIndex+1);


				overlastIndex = previewPrev.Length-1;
				PaintPrewiew overlastPrev = previewPrev[overlastIndex];

				for (int i = overlastIndex; i > 0; i--)
				{
					previewPrev[i] = previewPrev[i-1].SetTargetOffset(-i);
				}

				// The old far-left element is recycled to offset 0, showing the new current paint
				// at full opacity.
				previewPrev[0] = overlastPrev;
				overlastPrev
					.SetPaint(paintSet[(currentPaintIndex)%count])
						.SetDesappearProgress(0f)
				.SetTargetOffset(0);
				

				sample_Main.color = paintSet[currentPaintIndex].paint.baseColor;
				

			}else
				if(offset < 0)
			{
				offset ++;

				// Set before the index moves, so sample_Add keeps the old current color for the
				// backward slide.
				sample_Add.color = paintSet[currentPaintIndex].paint.baseColor;

				currentPaintIndex--;
				if(currentPaintIndex < 0)
					currentPaintIndex = paintSet.Length-1;


				PaintPrewiew overlastNext;


				int overlastIndex = previewNext.Length-1;

				overlastNext = previewNext[overlastIndex];

				for (int i = overlastIndex; i > 0; i--)
				{
					previewNext[i] = previewNext[i-1].SetTargetOffset(i+1);
				}
					
				previewNext[0] = overlastNext;

				// The old far-right element wraps to offset 1 and shows the paint just after the
				// new current one.
				overlastNext.SetPaint(paintSet[(currentPaintIndex+1)%count]).SetDesappearProgress(0f).SetTargetOffset(1);
				previewNext[overlastIndex].SetPaint(paintSet[(currentPaintIndex+overlastIndex+1)%count]);


				PaintPrewiew overlastPrev;

				overlastPrev = previewPrev[0];

				overlastIndex = previewPrev.Length-1;
				for (int i = 0; i < overlastIndex; i++)
				{
					previewPrev[i] = previewPrev[i+1].SetTargetOffset(-i);
				}

				previewPrev[overlastIndex-1].SetDesappearProgress(0f);

				// The old offset-0 element goes to the far left at offset -2. Example: current 0,
				// count 10 gives (0+10-2)%10 = 8.
				previewPrev[overlastIndex] = overlastPrev.SetPaint(paintSet[(currentPaintIndex+count-overlastIndex)%count])
					.SetTargetOffset(-overlastIndex);

				sample_Main.color = paintSet[currentPaintIndex].paint.baseColor;


			}
		}

		int lastSwapCount;
		/// <summary>
		/// offset counts slots. For example, 4 gives speed 3*2 = 6, about 1/6 s per step. Forward
		/// steps are committed when each step ends. Backward steps are committed before it starts,
		/// so slideOffset can run from 1 to 0 over an already shifted layout. An offset of 0 leaves
		/// routine idle.
		/// </summary>
		void Swap(int offset)
		{
			
			routineProgress = 0f;
			lastSwapCount = offset;

			swapAnimationSpeed = 3f * Mathf.Sqrt(offset > 0 ? offset : -offset);

			if(offset > 0)
			{				
				routine = RoutineType.scrollForward;

				// The next paint's color, ready to slide in from the right.
				sample_Add.color = paintSet[(currentPaintIndex+1)%paintSet.Length].paint.baseColor;

			}else
			if(offset < 0)
			{
				SwapElements(-1);
				routine = RoutineType.scrollBackward;
			}

		}


		/// <summary>
		/// Each preview stands 0.1171sh per slot, shifted by slideOffset. Example: slideOffset 0.5
		/// puts previewNext[1] at 0.0144+0.5*0.1171 ≈ 0.073sh. The last next preview has alpha
		/// slideOffset and approaches from 0.3sh further out. The last prev preview has alpha
		/// 1-slideOffset and moves 0.3sh out.
		/// </summary>
		void RepositionElements()
		{
			int count;

			count = previewNext.Length-1;
			for (int i = 0; i < count; i++)
			{	
				previewNext[i].left = new Unit(0.0144f+(i-slideOffset)*0.1171f, SUnit.screenHeight);
			}

			float progress = 1f - slideOffset;

			previewNext[count].SetDesappearProgress(progress)
				.left = new Unit(0.0144f+(count-slideOffset)*0.1171f+0.3f*progress, SUnit.screenHeight);



			count = previewPrev.Length-1;
			for (int i = 0; i < count; i++)
			{						
				previewPrev[i].right = new Unit(-0.104f+(slideOffset+i)*0.1171f, SUnit.screenHeight);				
			}

			progress = slideOffset;
			previewPrev[count].SetDesappearProgress(progress)
				.right = new Unit(-0.104f+(slideOffset+count)*0.1171f+0.3f*progress, SUnit.screenHeight);
			

			// Main slides left by up to one sample width while sample_Add slides in from the right
			// into its place.
			sample_Main
					.left = new Unit(-0.1513f*slideOffset, SUnit.screenHeight);

			sample_Add
					.left = new Unit(0.1513f*(1f-slideOffset), SUnit.screenHeight);
		}
		public override void Update ()
		{
			base.Update ();
			
			switch (routine) 
			{
			case RoutineType.idle:
				break;

			case RoutineType.scrollForward:
				
				// Advances the step by frame time. Once it reaches 1, the step completes and
				// either the next one starts or routine returns to idle.
				routineProgress += Time.deltaTime * swapAnimationSpeed;
					
				if(routineProgress < 1f)
				{
										
					slideOffset = routineProgress;
					RepositionElements();
						
				}else
				{
					// Commits the step, then resets the displacement so the rotated arrays sit at
					// rest. lastSwapCount counts down to zero.
					SwapElements(1);
					slideOffset = 0f;
					RepositionElements();

					lastSwapCount --;

					if(onPaintChanged != null)
						onPaintChanged(paintSet[currentPaintIndex].paint);

					if(lastSwapCount == 0)
					{
						routine = RoutineType.idle;
					}else
					{
						routineProgress = 0f;
						sample_Add.color = paintSet[(currentPaintIndex+1)%paintSet.Length].paint.baseColor;
					}

					// The price and progress refresh is deferred until before the next update.
					Application.ExecuteBeforeUpdate(()=>
					{
						UpdatePaintCostInfo();
					});
				}
					
				break;
			case RoutineType.scrollBackward:


				routineProgress += Time.deltaTime * swapAnimationSpeed;

				if(routineProgress < 1f)
				{
					// Going backward, the displacement runs from 1 down to 0.
					slideOffset = 1f-routineProgress;
					RepositionElements();
				}else
				{
					slideOffset = 0f;
					// lastSwapCount is negative for backward moves and counts up to zero.
					lastSwapCount ++;

					if(onPaintChanged != null)
						onPaintChanged(paintSet[currentPaintIndex].paint);
				
					if(lastSwapCount == 0)
					{
						routine = RoutineType.idle;

					}else
					{
						// The next backward step shifts the arrays before the next update, so the
						// following frames animate from the shifted layout.
						Application.ExecuteBeforeUpdate(()=>
						{
							SwapElements(-1);
						});

						routineProgress = 0f;
					}
					Application.ExecuteBeforeUpdate(()=>
					{
						UpdatePaintCostInfo();
					});
					RepositionElements();
				}
				break;
			}
		}

		public event Action<Paint> onPaintChanged;


		/// <summary>
		/// Ignored during an animation. Tapping the preview at offset 3 runs three forward steps.
		/// previewPrev[0] has offset 0, so tapping it moves nothing.
		/// </summary>
		void SampleTap(Element sender, Event evnt)
		{
			if(routine != RoutineType.idle)
				return;

			Swap(((PaintPrewiew)sender).targetOffset);
		}

		/// <summary>
		/// Set for the life of one touch, so a second finger-down cannot start another drag check.
		/// </summary>
		bool buisy;
		void PaintScrillerFingerDown(Element sender, Event evnt)
		{
			if(buisy)
				return;

			if(routine != RoutineType.idle)
				return;
			
			buisy = true;

			FingerTouchState state = evnt.addParams as FingerTouchState;

			bool releaseFinger = false;

			state.onUpdate += (FingerTouchState f) =>{

				if(releaseFinger)
					return;

				// Drag distance in screen heights. With a height of 1000 px, a 120 px drag left
				// gives -0.12 and one step forward, and a drag right past 0.1 goes one step back.
				// releaseFinger limits each touch to a single swap.
				float moving = (f.position.x - f.startPosition.x)/LanteTra.UI.GUI.active.screenHeight;
				if(moving < -0.1f)
				{
					Swap(1);
					releaseFinger = true;
				}

				if(moving > 0.1f)
				{
					Swap(-1);
					releaseFinger = true;
				}
			};

			state.onEnded += (FingerTouchState f) =>
			{
				buisy = false;
			};
		}




		/// <summary>
		/// Drops onPaintChanged subscribers once the switcher is removed.
		/// </summary>
		public override void Remove ()
		{
			base.Remove ();
			onPaintChanged = null;
		}

	}
}
