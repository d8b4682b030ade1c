/*
 * Map icon for an activity that tilts in perspective toward the finger pressing it and registers a
 * tap when the finger lifts inside its bounds. Finger events set the target tilt and an over/out
 * flag, and Update eases the tilt in or out at 10 per second. Update also pulses an optional
 * highlight rectangle. Subclasses can set blockStandartBehavior to turn off both effects.
 */
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using DB.Activty;

namespace DB.GUI.CityMap
{
    public class ActivitiIcon : LanteTra.UI.Rect
    {
		public Activity activity;
		
		/// <summary>
		/// When true, Update skips the tilt and highlight handling.
		/// </summary>
		protected bool blockStandartBehavior;

		#region Highlighting

		bool isHighlighting;

		protected Element highlightingRect;
		float highlightProgress;
		
		#endregion

		#region Perspective params

		float perapectiveProgress;
		PerspectiveParams currentPerspective;
		FingerTouchState fingerTouch;
		bool fingerOver;
		bool needUpdatePersp;

		public Vector2 iconPerspectiveSenterOffset = new Vector2();
		public Vector2 iconPerspectiveAnglesKoef = new Vector2();

		#endregion

		#region Virtual members

		public virtual void Enable() { }
		public virtual void Disable() { }
		public virtual void SetIconAlpha(float alpha) { }
        /// <summary>
        /// Base tap: plays the click sound and removes any active highlight; overrides are expected
        /// to call it.
        /// </summary>
        public virtual void TapAction()
        {
			Helpers.PlayClickSound(SoundActionID.tap_common);

			if(isHighlighting)
			{
				isHighlighting = false;
				highlightingRect.Remove();
				highlightingRect = null;
			}
		}

		#endregion

		#region Event handlers

		void FingerDown(Element s, LanteTra.UI.Event e)
		{
			FingerTouchState finger = e.addParams as FingerTouchState;
			fingerTouch = finger;
			finger.onUpdate += finger_onUpdate;
			fingerOver = true;

			finger_onUpdate(finger);
            
            // A tap counts only if the icon still exists and the finger lifts inside its bounds.
            finger.onEnded += delegate(FingerTouchState f) { if(!removed && TestPoint(f.position)) { TapAction(); } };
		}

		void FingerOver(Element s, LanteTra.UI.Event e)
		{
			FingerTouchState finger = e.addParams as FingerTouchState;
			// Ignores fingers other than the one that pressed this icon.
			if(fingerTouch != finger) return;

			fingerOver = true;
		}

		void FingerOut(Element s, LanteTra.UI.Event e)
		{
			fingerOver = false;
			// Tells Update to ease the tilt back to identity.
			needUpdatePersp = true;
		}

		/// <summary>
		/// Tilt is measured from a pivot offset inside the icon by iconPerspectiveSenterOffset and
		/// scaled by the icon's width. The vertical delta is clamped between -0.2 and -0.1 screen
		/// heights: on a 1000-pixel-high screen, to -200..-100.
		/// </summary>
		void finger_onUpdate(FingerTouchState finger)
		{
            if(fingerOver)
            {
                Vector2 _position = v2Position;
                _position.x += v2Size.x * iconPerspectiveSenterOffset.x;
                _position.y += v2Size.y * iconPerspectiveSenterOffset.y;
                Vector2 delta = finger.position - _position;

                if (delta.y > -LanteTra.UI.GUI.active.screenHeight * 0.1f) delta.y = -LanteTra.UI.GUI.active.screenHeight * 0.1f;
                else if (delta.y < -LanteTra.UI.GUI.active.screenHeight * 0.2f) delta.y = -LanteTra.UI.GUI.active.screenHeight * 0.2f;

                float dk = 1f / v2Size.x;
                Vector2 angles = new Vector2(-delta.y * dk * iconPerspectiveAnglesKoef.x, -delta.x * dk * iconPerspectiveAnglesKoef.y);
                currentPerspective = new PerspectiveParams(_position, angles, 1f, 1f);
            }
		}

		#endregion

		#region Zombi highlighting

		public virtual void SetHighlightMark()
		{
			isHighlighting = true;
		}

		#endregion
		
		#region Constructor
	
        public ActivitiIcon(Activity activity)
        {
			this.activity = activity;

			OnFingerDown(FingerDown).OnFingerOver(FingerOver).OnFingerOut(FingerOut);
		}

		#endregion

		public override void Update()
		{
			base.Update();

			if(blockStandartBehavior)
				return;

			if(fingerOver)
			{
				perapectiveProgress += Time.deltaTime * 10;
				if (perapectiveProgress > 1)
					perapectiveProgress = 1;
			}
			else if (needUpdatePersp)
			{
				// Easing back takes 0.1 s; identity is applied once when progress hits 0, after
				// which needUpdatePersp stops further updates.
				perapectiveProgress -= Time.deltaTime * 10;
				if (perapectiveProgress < 0)
				{
					perapectiveProgress = 0;
					needUpdatePersp = false;
					SetPerspectiveRotation(PerspectiveParams.identity);
				}
			}
			
			if (perapectiveProgress > 0)
			{
				SetPerspectiveRotation(currentPerspective * perapectiveProgress);
			}

			if (isHighlighting)
			{
				// Alpha swings between 0.2 and 1.0, with a period of 2π/3 ≈ 2.1 s.
				// highlightingRect must already be assigned whenever isHighlighting is set.
				highlightProgress += Time.deltaTime * 3f;
				highlightingRect.color = new Color(1, 1, 1, 0.6f + Mathf.Sin(highlightProgress) * 0.4f);
			}
        }
    }
}
