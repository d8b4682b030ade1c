using UnityEngine;
using LanteTra.UI;
using Rect = LanteTra.UI.Rect;
using Event = LanteTra.UI.Event;

namespace LanteTra.Tools.Unity
{
	/// <summary>
	/// Rect whose children scroll up and down with a finger's vertical drag, within the height of its content
	/// </summary>
	public class ScrollingZoneVertical : Rect
	{
		// height of the content
		protected float _maxScroll;
		private bool blocked;

		public ScrollingZoneVertical()
		{
			OnFingerDrag((Element s, Event e) =>
			{
				FingerTouchState finger = e.addParams as FingerTouchState;
				Vector2 offset = finger.position - finger.startPosition;
				// Ignores drags that lean more horizontal than vertical, and all drags while
				// blocked.
				if (blocked || Mathf.Abs(offset.y) < Mathf.Abs(offset.x))
					return;

				// The scroll follows the total drag from this starting point. Its range is 0 to
				// content height minus visible height, or 0 when the content fits. Example:
				// content 1000, view 400 gives 0..600.
				float startScroll = scrollY;
				finger.onUpdate += (FingerTouchState finger1) =>
				{
					if (blocked)
						return;
					scrollY = Mathf.Clamp(startScroll - finger1.dragOffset.y, 0, _maxScroll > v2Size.y ? _maxScroll - v2Size.y : 0);
				};
			});
		}

		public float scrollingZoneSize
		{
			get { return _maxScroll; }
			set { _maxScroll = value; }
		}

		public void BlockScrilling(bool block)
		{
			blocked = block;
		}
	}
}
