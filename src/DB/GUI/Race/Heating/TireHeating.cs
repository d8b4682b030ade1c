/*
 * Runs the tire-heating phase of a drag race by tying the shared heat state to its gauge, a
 * throttle control and a per-frame updater. Throttle input is written straight into
 * heatState.throttle. Update posts a ProgressNotification each time maximumProgress reaches a new
 * 25% step. On completion the phase tears down its UI and hands the result to the race. A timed
 * sequence then detaches the car, fixes the camera, fades to black, removes the fade and calls
 * race.EndHeating.
 */
using System.Collections.Generic;
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using DB.GUI.Cameras;
using DB.Physic.Car;
using DB.Race.Drag;

namespace DB.GUI.Race.Heating
{
	public class TireHeating
	{
        DB.Physic.Car.TireHeating heatState;
		Drag_Base race;
        Indicator indicator;
		UpdatableObject updater;
		ThrottleControl throttle;
		BurnOut camera;
        Element fadeRect;
        int progress;
	
		public TireHeating(Drag_Base race,DB.Physic.Car.TireHeating heatState,BurnOut camera)
		{
            this.heatState = heatState;
            this.race = race;
			this.camera = camera;         
            indicator = new Indicator(this.heatState);
            heatState.onComplited += HeatingComplited;
            throttle = new ThrottleControl(ThrottleChanged,race.environment.gui.rootNode);
			updater = new UpdatableObject(Update).Enable();
		}

		void ThrottleChanged(float throttle)
		{
			heatState.throttle = throttle;
		}
		
		void HeatingComplited(float progress)
		{
            ProgressNotification.RemoveCorrent();
            throttle.Remove();
            indicator.Remove();
            updater.Disable();

            race.HeatingComplited(progress);
            new Notification.ProgressResult(progress);

            new ActionSequence(15, true).
                Add(1f, () => {
                    heatState.DetachCar();
                    camera.cametaFixed = true;
                }).
                Add(0.8f, () =>
                {
                    fadeRect = new LanteTra.UI.TexturedRect().Style("width:100%;height:100%;color:#0000;z-index:50;").Animate(0.9f,
                        new LanteTra.UI.Animations.Color(Color.black)).AppendToRoot();
                }).
                Add(0.9f, () =>
                {
                    Remove();
                    race.EndHeating();
                });
        }

        void Update(float dT)
        {
            // Counts whole 25% steps: maximumProgress 0.6 gives 2 and a notification for 50. A
            // jump from 0 to 0.8 posts a single notification, for 75.
            int newProgress = (int)(heatState.maximumProgress / 0.25f);

            if (newProgress > progress)
            {
                progress = newProgress;
                new ProgressNotification(progress*25);
            }
        }

        void Remove()
        {
            if (fadeRect != null)
            {
                fadeRect.Remove();
                fadeRect = null;
            }
        }
    }
}
