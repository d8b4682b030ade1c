/*
 * Shows the pre-race window for an event activity, with a speed picture swept in behind a stencil
 * mask and a hidden start button that fades in through a timed action sequence. Car-swap races
 * also get a title and reward and booster panels. Pressing start spends fuel and launches the
 * event, or hides the window behind the fuel window and shows it again when that closes. When the
 * window disappears, the button slides right and fades while the picture fades out.
 */
using DB.Progress;
using LanteTra;
using LanteTra.UI;
using System;
using UnityEngine;

namespace DB.GUI.CityMap
{
	public class BeginEventRaceWindows : BeginRaceWindow
	{
		enum Routine
		{
			fadeIn,
			fadeOut,
			idle
		}
		Routine routine;
		float routineProgress;
		TexturedRect windowPicture;
		Activty.Activity_Event eventActivity;
		Activty.Region region;

		public BeginEventRaceWindows(Activty.Region region, Activty.Activity_Event activity) : base(region)
		{

			Atlas atlasCity = Atlas.Get("cityMap");
			Atlas atlasShared = Atlas.Get("shared");

			ActionSequence raceInfo = new ActionSequence (20, true);

			this.eventActivity = activity;
			this.region = region;

			this.windowPicture = new TexturedRect()
				.SetTexture(Environments.MapViewNew.textureAsset.GetObject<Texture>("begin_race.speed"))
				.Style("width:0.7368sh;height:0.4210sh;left:0px;top:0.0px;")
				.AppendTo(this.container) as TexturedRect;

			AtlasSprite maskSprite = atlasShared["window.container.fade"];
			this.windowPicture
				.Render_Mask(RMode_Mask.stensil)
				.SetStencilTexture(maskSprite.texture)
				.SetStencilProjection(new Vector4(0, 0, Screen.width, Screen.height))
				.SetStencilSegments(maskSprite.uv)
				.SetStencilFade(0, 1);

			Element startButton = new BeginRaceButton(LanteTra.Localization.GetString("activity.action.startRace"), 1, StartRaceAction).Hide().AppendTo(this.container);

			Activty.RaceType raceType = activity.raceDefinition.type;
			// Only car-swap races get a title and panels; other race types leave the window
			// without them.
			switch (raceType)
			{
			case Activty.RaceType.car_swap:
				{
					this.SetTitle(Localization.GetString("activity.mode.event") + " " + Localization.GetString("activity.raceType.swap"));
					this.CreateRawardHolder(raceInfo, activity);
					this.CreateBoosterHolder(raceInfo, Cars.Car.selected, activity);
				}
				break;
			}

			// The button is built hidden and appears only through this step.
			raceInfo.Add (1.22f, delegate {
				startButton.FadeIn(0.6f, null);
			});
			raceInfo.CalculateDeleys();

			// The button animates over 0.45 s and the picture fades over 0.375 s, both derived
			// from the 0.5 s base.
			this.onDesapear += delegate { 
								float time = 0.5f;
								startButton.Animate(time * 0.9f,
													new LanteTra.UI.Animations.Right(-0.3f),
													new LanteTra.UI.Animations.Color(1, 1, 1, 0))
					.FadeOutChildrenRecursively(time * 0.9f);
								this.windowPicture.FadeOut(time * 0.75f);
							};

		}
		private void StartRaceAction()
		{
			// One fuel per race, or none when the character booster is the economy sponsor.
			int fuelNeed = 1;
			if (booster_pers.currentBooster != null && booster_pers.currentBooster.id == Boosters.BoosterId.economy_sponsor)
			{
				Debug.Log("Это спонсор не списываем бензин!");
				fuelNeed = 0;
			}
			if(fuelNeed <= PlayerState.fuel)
			{
				SoundManager.PlayIntarface("shared.race_start");
				PlayerState.DecrementFuel(fuelNeed);

				this.region.StartEventActivity(this.eventActivity, new Boosters.Booster[] { booster_car.currentBooster, booster_pers.currentBooster });

				this.Remove();
			}
			else
			{
				// The window hides while the fuel window is open and comes back through this
				// callback when it closes.
				Action close = new Action(() =>
					{
						this.Show();
					});

				FuelWindow.Open(close);
				this.Hide();
			}
		}

		override public void Update()
		{
			base.Update();
			switch(this.routine)
			{
			// Only fadeIn is animated; routine defaults to it, so the sweep runs for about a
			// second from construction and then stays idle.
			case Routine.fadeIn:
				this.routineProgress += Time.deltaTime * 1;
				if (this.routineProgress >= 1)
				{
					this.routineProgress = 1;
					this.routine = Routine.idle;
				}
				{
					//началепозиция
					float width = this.windowPicture.v2Size.y;
					Vector2 pos = this.windowPicture.v2Position;
					pos.x = (Screen.width + width * 2) * (this.routineProgress - 0.5f);

					this.windowPicture.SetStencilProjection(new Vector4(pos.x, pos.y, width * 2, width));
					this.windowPicture.color = new Color(1, 1, 1, 0.2f + 0.8f * this.routineProgress);
				}
				break;
			}
		}
	}
}
