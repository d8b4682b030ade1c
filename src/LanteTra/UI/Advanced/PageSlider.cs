/*
 * Swipeable pager: a Rect holding a fixed set of full-size child pages, one shown at a time.
 * Horizontal finger drags feed dragOffset, which Update turns into a per-frame state machine that
 * slides the current page and its neighbour side by side. Crossing offsetThreshold starts
 * SwitchToPage, while falling short or dragging past either end starts CancelDrag. Both run the
 * eased interpolating state, whose completion callback restores indle and, for a switch, swaps the
 * pages and raises onPageChanged. ShowPage jumps to a page instantly, with no animation.
 */
using System;
using UnityEngine;
using LanteTra.Tools.Unity;

namespace LanteTra.UI.Advanced
{
	public class PageSlider : Rect
	{
		/// <summary>
		/// Created once in the constructor; its length is the page count, and every index passed to
		/// the public methods must lie within it.
		/// </summary>
		private Rect[] pages;

		private enum State
		{
			indle,
			dragForward,
			dragBackward,
			scrollForward,
			scrollBackward,
			interpolating
		}

		private State currentState;

		private int _currentPageIndex;

		private Rect currentPage;

		/// <summary>
		/// The neighbour page shown beside currentPage during a drag or a switch; SwitchToPage
		/// reuses it when it already holds the target.
		/// </summary>
		private Rect additionPage;

		static UnityEngine.AnimationCurve resetCurve;
		
		private float offsetThreshold;

		/// <summary>
		/// Loads the easing curve shared by all sliders; Update evaluates it at the interpolation
		/// progress, which runs from 0 to 1.
		/// </summary>
		static PageSlider()
		{
			resetCurve = Tools.Unity.Common.CurveDeserealize("0:0:0:0;0.4994927:0.4992391:2.143289:2.143289;1:1:0:0");
		}

		public PageSlider (int pageCapacity)
		{
			gameObject.name = "PageSlider " + iUID;

			pages = new Rect[pageCapacity];

			for (int i = 0 ; i < pageCapacity ; i++)
			{
			    Rect page = new Rect().Style("width:100%;height:100%;").AppendTo(this).SetName("Page_" + i).Hide() as Rect;
				pages[i] = page;
			}
			
			InitEvents();
			
			currentState = State.indle;

			ShowPage(0);

			// A drag must move more than a tenth of the screen height horizontally to turn the
			// page, for example 108 pixels on a screen 1080 pixels high.
			offsetThreshold = GUI.active.screenHeight * 0.1f;
		}

		public int curentPageIndex
		{
			get
			{
				return _currentPageIndex;
			}
		}

		public int pagesCount
		{
			get
			{
				return pages.Length;
			}
		}

		/// <summary>
		/// While this is set, new drags are ignored; SwitchToPage and ShowPage still work.
		/// </summary>
		bool blocked;

		public void BlockPage(bool blocked = true)
		{
			this.blocked = blocked;
		}

		public Rect GetPage(int pageIndex)
		{
			return pages[pageIndex];
		}

		public event Action<PageSlider, int> onPageChanged;

		public event Action<PageSlider, int> onPageChangingStarted;
		
		/// <summary>
		/// Instant switch: hides the previous page, shows the new one and raises both events back
		/// to back. It does not touch the drag state or additionPage.
		/// </summary>
		public void ShowPage(int pageIndex)
		{
			if (currentPage != null)
				currentPage.Hide();

			currentPage = pages[_currentPageIndex = pageIndex];

			currentPage.Show();

			if (onPageChangingStarted != null)
				onPageChangingStarted(this, pageIndex);
			
			if (onPageChanged != null)
				onPageChanged(this, pageIndex);
		}

		/// <summary>
		/// Horizontal finger offset in pixels, written by the finger handler and read each frame by
		/// Update; a negative value means dragging toward the next page.
		/// </summary>
		float dragOffset = 0;

		void InitEvents()
		{
			// A drag is taken over only when the slider is idle, the movement is more horizontal
			// than vertical and the slider is not blocked.
			OnFingerDrag((Element s, Event e) => {
				
				if (currentState != State.indle)
					return;
				
				FingerTouchState finger = e.addParams as FingerTouchState;
				dragCanceled = false;
				
				
				Vector2 tOffset = finger.position - finger.startPosition;
				if (Mathf.Abs(tOffset.x) < Mathf.Abs(tOffset.y))
					return;
				
				if (blocked)
					return;
				
				// These handlers are attached to this finger's events, so they last only for this
				// touch; dragCanceled mutes them once a switch or a cancel has taken over.
				finger.onUpdate += (FingerTouchState finger1) => {
					
					if (dragCanceled)
						return;
					
					Vector2 offset = finger1.dragOffset;
					
					this.dragOffset = offset.x;
				};
				
				finger.onEnded += (FingerTouchState finger2) => {
					
					if (dragCanceled)
						return;
					
					// A release inside the threshold animates the page back into place; a drag
					// beyond it has already started a switch from Update.
					if (this.dragOffset >= -offsetThreshold && this.dragOffset <= offsetThreshold)
					{
						CancelDrag();
					}
				};
			});
		}

		float dragInterpolateSrc;
		
		float dragInterpolateDst;
		
		float dragInterpolateProgress;

		Action dragInterpolateComplited;

		bool dragCanceled;

		/// <summary>
		/// Animates from the current dragOffset back to zero; on completion it hides the neighbour
		/// and returns to indle. A second call before then does nothing.
		/// </summary>
		void CancelDrag()
		{
			if (dragCanceled)
				return;

			dragCanceled = true;

			dragInterpolateSrc = dragOffset;
			
			dragInterpolateDst = 0;
			
			dragInterpolateProgress = 0;
			
			currentState = State.interpolating;
			
			dragInterpolateComplited = () => {
				
				dragOffset = 0;

				currentState = State.indle;
				
				if (additionPage != null)
					additionPage.Hide();
				
			};	
		}

		/// <summary>
		/// Animated switch, ignored if pageIndex is already current or an animation is running.
		/// currentPage moves from its offset to one full width left when going forward, or right
		/// when going back.
		/// </summary>
		public void SwitchToPage(int pageIndex)
		{
			if (_currentPageIndex == pageIndex)
				return;

			if (currentState == State.interpolating)
				return;
			
			dragCanceled = true;
			
			Rect testPage = pages[pageIndex];
			if (additionPage != testPage)
			{
				if (additionPage != null)
					additionPage.Hide();
				additionPage = testPage;
			}
			additionPage.Show();

			currentState = State.interpolating;


			dragInterpolateSrc = dragOffset;
			
			dragInterpolateProgress = 0;
			       
			if (pageIndex < _currentPageIndex)
				dragInterpolateDst = v2Size.x;
			else
				dragInterpolateDst = - v2Size.x;

			// Without a drag the start would be zero, and Update could not tell which side to
			// place the target on, so the sign of the index difference is used: going from page 2
			// to page 3 gives -1, which places the target on the right.
			if (dragInterpolateSrc == 0)
			{
				dragInterpolateSrc = _currentPageIndex - pageIndex;
			}

			if (onPageChangingStarted != null)
				onPageChangingStarted(this, pageIndex);

			// On finish the target becomes currentPage, so the reset of left to zero in Update
			// applies to the new page.
			dragInterpolateComplited = () => {
				
				dragOffset = 0;

				currentState = State.indle;

				currentPage.Hide();
				currentPage = additionPage;
				_currentPageIndex = pageIndex;
				additionPage = null;

				if (onPageChanged != null)
					onPageChanged(this, _currentPageIndex);
			};
		}

		public override void Update()
		{
			base.Update();
			
			switch (currentState)
			{
			case State.indle:
				
				// The drag direction is decided once, here; a neighbour is shown only if one
				// exists on that side.
				if (dragOffset > 0)
				{
					currentState = State.dragBackward;
					
					if (_currentPageIndex > 0)
					{
						additionPage = pages[_currentPageIndex - 1];
						additionPage.Show();
					}
				}
				else if (dragOffset < 0) {
					
					currentState = State.dragForward;
					
					if (_currentPageIndex < pages.Length - 1)
					{
						additionPage = pages[_currentPageIndex + 1];
						additionPage.Show();
					}
				}
				
				break;

			case State.dragForward:

				// The finger has reversed past its start: drop the neighbour and return to indle,
				// which picks the other direction on the next frame.
				if (dragOffset > 0)
				{
					if (additionPage != null)
						additionPage.Hide();
					
					currentState = State.indle;
					additionPage = null;
				}
				else {
					
					currentPage.left = new Unit(dragOffset);
					
					if (additionPage != null)
						additionPage.left = new Unit(v2Size.x + dragOffset);
					
					if (dragOffset < - offsetThreshold)
					{
						if (_currentPageIndex < pages.Length - 1)
						{
							SoundManager.PlayIntarface("shared.pageSwipe");

							// The animation continues from the current dragOffset; clearing
							// dragOffset afterwards keeps the next indle frame from starting a new
							// drag. On the last page the drag springs back instead.
							SwitchToPage(_currentPageIndex + 1);

							dragCanceled = true;
							
							dragOffset = 0;
						}
						else CancelDrag();
					}
				}
				
				break;
			
			case State.dragBackward:
				
				if (dragOffset < 0)
				{
					if (additionPage != null)
						additionPage.Hide();
					
					currentState = State.indle;
					additionPage = null;
				}
				else {
					
					currentPage.left = new Unit(dragOffset);

					if (additionPage != null)
						additionPage.left = new Unit(- v2Size.x + dragOffset);
					
					if (dragOffset > offsetThreshold)
					{
						if (_currentPageIndex > 0)
						{
							SoundManager.PlayIntarface("shared.pageSwipe");

							SwitchToPage(_currentPageIndex - 1);

							dragCanceled = true;
							
							dragOffset = 0;
						}
						else CancelDrag();
					}
				}
				
				break;
			
			case State.interpolating:

				// Progress grows by two per second, so each animation lasts half a second.
				dragInterpolateProgress += Time.deltaTime * 2;

				if (dragInterpolateProgress >= 1)
				{
					if (dragInterpolateComplited != null)
						dragInterpolateComplited();

					currentPage.left = new Unit(0);

					break;
				}
				else
				{
					// With curve value c, l = src + (dst - src) * c; for src -200, dst -800 and c
					// 0.5, l is -500, and a neighbour on the right sits at 300 when the width is
					// 800.
					float l = Mathf.Lerp(dragInterpolateSrc, dragInterpolateDst, resetCurve.Evaluate(dragInterpolateProgress));
					
					currentPage.left = new Unit(l);

					// The sign of the start picks the neighbour's side: negative keeps it on the
					// right, positive on the left.
					if (dragInterpolateSrc < 0)
					{
						if (additionPage != null)
							additionPage.left = new Unit(v2Size.x + l);
					}						
					else if (dragInterpolateSrc > 0)
					{
						if (additionPage != null)
							additionPage.left = new Unit(- v2Size.x + l);
					}						
				}

				break;
			}
		}
	}
}
