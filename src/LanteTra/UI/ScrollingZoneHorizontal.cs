using UnityEngine;

namespace LanteTra.UI
{
	/// <summary>
	/// Зона, содержимое которой листается пальцем по горизонтали
	/// </summary>
	public class ScrollingZoneHorizontal : Rect
	{
		public float scrollingZoneSize; //ширина содержимого в пикселях
		bool scrollingBlocked;

		public ScrollingZoneHorizontal()
		{
			OnFingerDrag(DragStart);
		}

		public ScrollingZoneHorizontal BlockScrilling(bool block)
		{
			scrollingBlocked = block;
			return this;
		}

		float maxScroll
		{
			get { return System.Math.Max(0f, scrollingZoneSize - v2Size.x); }
		}

		void DragStart(Element sender, Event evnt)
		{
			if (scrollingBlocked) return;
			var finger = evnt.addParams as FingerTouchState;
			var offset = finger.position - finger.startPosition;
			// A drag more vertical than horizontal does not scroll.
			if (Mathf.Abs(offset.x) < Mathf.Abs(offset.y)) return;

			// Scrolling is measured from the value at drag start and clamped to 0..maxScroll.
			// Content 1000 wide in a 400-wide zone gives a maximum of 600.
			var startScroll = scrollX;
			finger.onUpdate += (FingerTouchState f) => {
				// Blocking or removal stops a drag that is already running.
				if (scrollingBlocked || removed) return;
				scrollX = Mathf.Clamp(startScroll - (f.position.x - f.startPosition.x), 0f, maxScroll);
			};
		}
	}
}
