/*
 * Shows a single on-screen frame-rate readout. ShowFPS creates the panel, registers a per-frame
 * updater and subscribes to environment state changes, and HideFPS undoes all three. Each update
 * measures the wall-clock time since the previous one and shows its reciprocal as a whole number.
 * The panel is rebuilt if it was removed, and also when the environment activates.
 */
using System;
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using DB.Events;
using Rect = LanteTra.UI.Rect;
using Application = LanteTra.Application;


namespace DB.GUI {
	public class FPS_Cunter : Rect
	{
		/// <summary>
		/// The single instance; while it is set, ShowFPS returns early.
		/// </summary>
		static FPS_Cunter holder = null;
		static LanteTra.UpdatableObject updater;

		public static void ShowFPS(){
			if (holder != null) return;
			holder = new FPS_Cunter();
			updater = new UpdatableObject (FpsUpdater, -1f);
			Application.RegisterUpdatableObject (updater);
			// Lets the first reading measure from the moment the counter was shown.
			lastFrameTime = DateTime.Now;

			Manager.onEnvironmentStateChanged += EventStateChanged;
		}

        /// <summary>
        /// On activation the old panel is removed, unless it already was, and a new one is built.
        /// </summary>
        static void EventStateChanged(Environment_StateChanged evnt)
        {
            if (evnt.state == Environment_State.activation && holder != null)
            {
                if (!holder.removed)
                    holder.Remove();
                holder = new FPS_Cunter();
            }
        }

		public static void HideFPS()
		{
			if (holder == null)
				return;

			Application.RemoveUpdatableObject (updater);
			if (!holder.removed)
				holder.Remove();
			holder = null;

			Manager.onEnvironmentStateChanged -= EventStateChanged;
		}

		FPS_Cunter() {
			Style ("right:0.05sh;width:0.1sh;height:0.06sh;top:0.1sh;z-index:520;color:#fff2;").AppendToRoot ();
			fpsLabel = new Label (0.055f.screenHeight(), TextAlign.left, TextVAlign.top).MakeDynamic().SetLineHeight(1f)
				.SDF_SetThreshold (0.1f, 0.5f)
				.SDF_Effect_Stroke (Color.black, 0.5f, 0.5f)
				.SetText ("XX")
				.Style ("width:100%;height:100%;color:#f70;left:0.02sh;top:-0.005sh;")
				.AppendTo (this) as Label;
		}

		Label fpsLabel;
		static DateTime lastFrameTime;

		/// <summary>
		/// Uses DateTime rather than the dT argument; for example, 20 ms between updates gives a
		/// fragment time of 0.02 and a display of 50.
		/// </summary>
		static void FpsUpdater(float dT){
			if(holder.removed)
				holder = new FPS_Cunter();
			var now = DateTime.Now;
			float fragmentTime = (float)((now - lastFrameTime).TotalMilliseconds * 0.001);
			lastFrameTime = now;
			holder.fpsLabel.SetText ((((int)(1f / fragmentTime))).ToString ());
		}

	}
}
