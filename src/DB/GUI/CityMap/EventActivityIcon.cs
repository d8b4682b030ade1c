/*
 * Draws a map marker for a region's event activity, showing either a cooldown countdown or a ready
 * state with the race-type icon and name. SetActivity chooses the state. Update polls the
 * activity's cooldownTime, writes hh:mm:ss into the label, and switches to ready once the time
 * reaches zero. A completed-event notice for this region makes the icon take the next event
 * activity. Remove drops the two Manager subscriptions made in the constructor.
 */
using System.Collections.Generic;
using UnityEngine;
using DB.Activty;
using LanteTra;
using LanteTra.UI;
using LanteTra.Tools.Unity;
using DB.Environments;
using DB.Events;

namespace DB.GUI.CityMap
{
	public class EventActivityIcon: ActivitiIcon
	{
		private TexturedRect pin;
		private TexturedRect icon;
		private Panel background;
		private Label label;
		private DB.Activty.Region region;
		private Activity_Event _activity_event;
        private Atlas mapAtlas;

		public EventActivityIcon(
			DB.Activty.Region region,
			Activity_Event activity
		) : base(activity)
		{
			this.Style("width:0.2368sh;height:0.295sh;top:0.08sh;right:0px;");
            mapAtlas = MapViewNew.mapAtlas;

			this.label = new Label(
				new Unit(0.047f, SUnit.screenHeight),
				TextAlign.center,
				TextVAlign.top)
				.SDF_Effect_DropShadow(new Color(0.7137f, 0.9764f, 1f, 0.31f), 0.1f, 0.33f)
				.SetColorFilling(Color.white, new Color(0.55f, 0.75f, 0.98f), FontColorFilling.verticalGradient)
                .Style("width:100%;height:0.045sh;bottom:0.255sh;")
				.AppendTo(this) as Label;

			this.pin = new TexturedRect()
				.SetSprite(mapAtlas["activity.rect.pin"], SpriteSetMode.textureAndSize, 0, 0)
				.Style("center:0px;bottom:0px;")
				.AppendTo(this) as TexturedRect;

			this.background = new Panel(new Unit(0.046f, SUnit.screenHeight))
				.SetSprite(mapAtlas["activity.rect"], new Unit(35f))
                .Style("width:0.184sh;height:0.184sh;center:0px;bottom:0.078sh;")
				.AppendTo(this) as Panel;

            // Created without a sprite; SetActivity gives it one through SetIcon.
            this.icon = new TexturedRect()
                .Style("center:0px;middle:0px;")
                .AppendTo(background) as TexturedRect;

			PrepareToPerspective();
			iconPerspectiveSenterOffset = new Vector2(0.5f, 0.9f);
			iconPerspectiveAnglesKoef = new Vector2(0.35f, 0.6f);

			this.region=region;
			SetActivity(activity);
			Manager.onEventActivityComplited += EventActivityComplited;
			Manager.onEnvironmentStateChanged += Manager_onEnvironmentStateChanged;
		}

		/// <summary>
		/// The setter keeps the base activity field pointing at the same object.
		/// </summary>
		private Activity_Event activity_event{
			get{
				return _activity_event;
			}
			set{
				_activity_event = value;
				activity = value;
			}
		}

		private void EventActivityComplited(Region_Event_Complited evnt)
		{
			if(evnt.region == region)
			{
				SetActivity(evnt.nextEvent);
			}
		}

		public void SetActivity(Activity_Event activity)
		{
			this.activity_event = activity;
			this.activity = activity;
			// The onCooldown field below is this icon's own flag, separate from the activity's.
			// PrepareCooldown and PrepareReady act only on a change, so repeated calls do nothing.
			if(activity_event.onCooldown)
			{
				PrepareCooldown();
			}
			else
			{
				PrepareReady();
				UpdateActivityIcon();
			}
		}

		bool onCooldown;
		void PrepareCooldown()
		{
			if(onCooldown) return;
			onCooldown = true;
			SetIcon("activity.icon.event.culldown");
            SetRaceName(string.Empty);
		}

		void PrepareReady()
		{
			if(!onCooldown) return;
			onCooldown = false;
		}

		/// <summary>
		/// Only car_swap has a look; other race types leave the icon and label as they were.
		/// </summary>
		void UpdateActivityIcon()
		{
			switch (activity_event.raceDefinition.type)
			{
				case RaceType.car_swap:
                SetIcon("activity.icon.swap");
                SetRaceName(Localization.GetString("activity.raceType.swap"));
				break;
			}
		}

		/// <summary>
		/// Tints all four parts and scales the shadow alpha from its 0.31 base; nothing happens
		/// after removal.
		/// </summary>
		public override void SetIconAlpha(float alpha)
		{
            if(this.removed) return;
			base.SetIconAlpha(alpha);
            var color = new Color(1f, 1f, 1f, alpha);

            this.background.color = color;
            this.pin.color = color;
            this.icon.color = color;
            this.label.color = color;
			this.label.SDF_Effect_DropShadow(new Color(0.7137f, 0.9764f, 1f, 0.31f * alpha), 0.1f, 0.33f);
		}

		public override void SetHighlightMark()
		{
			base.SetHighlightMark();
			Atlas mapAtlas = MapViewNew.mapAtlas;
			// Glow sprite drawn above the background at z-index 5 and stored in the base's
			// highlightingRect.
			highlightingRect = new TexturedRect()
				.SetSprite(mapAtlas["activity.background.glow"], SpriteSetMode.textureAndSize, 0, 0)
				.Style("center:0px;bottom:0.08sh;z-index:5;")
				.AppendTo(this) as TexturedRect;
		}

		void Manager_onEnvironmentStateChanged (Environment_StateChanged evnt)
		{
			if(evnt.environment is MapViewNew && evnt.state == Environment_State.deactivation)
			{
				
			}
		}

		public override void TapAction ()
		{
			base.TapAction ();

			Activity_Event ac = activity_event;
			// Reads the activity's own cooldown, not the local flag, and only car_swap opens a
			// window.
			if(ac.onCooldown) return;

			switch (ac.raceDefinition.type)
			{
				case RaceType.car_swap:
				new BeginEventRaceWindows(region, activity_event);
				break;
			}
		}

		protected void SetRaceName(string name)
		{
			label.SetText(name);
		}

        protected void SetIcon(string iconName)
        {
            icon.SetSprite(mapAtlas[iconName], SpriteSetMode.textureAndSize, 0, 0);
        }

		/// <summary>
		/// Last second count shown; the label is rewritten only when cooldownTime changes.
		/// </summary>
		int lastCD = -1;
		public override void Update()
		{
			base.Update();
			if(onCooldown)
			{
				int cdTime = _activity_event.cooldownTime;
				if(cdTime != lastCD)
				{
					// At zero or below the icon turns ready; onCooldown becomes false, and this
					// branch stops running.
					if(cdTime <= 0)
					{
						PrepareReady();
						UpdateActivityIcon();
					}
					else
					{
						lastCD = cdTime;
						// Splits the seconds into parts: 3725 gives 1 h with 125 s left, then 2
						// min and 5 s, shown as 01:02:05. Hours past 99 just get more digits.
						int h = cdTime/3600;
						int hPart = cdTime%3600;
						int m = hPart/60;
						int s = hPart%60;
						SetRaceName(string.Format("{0:D2}:{1:D2}:{2:D2}", h,m,s));
					}
				}
			}
		}

		public override void Remove ()
		{
			base.Remove ();
			Manager.onEnvironmentStateChanged -= Manager_onEnvironmentStateChanged;
			Manager.onEventActivityComplited -= EventActivityComplited;
		}
	}
}
