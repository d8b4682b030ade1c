/*
 * Shows the pre-race window for a ladder step. A speed picture sweeps in behind a stencil mask,
 * drag races get a title with the current step and total length, and a hidden start button plus
 * reward, booster and difficulty panels are revealed through one action sequence. The start button
 * checks car availability, then fuel. It either starts the ladder activity and removes the window,
 * or hides the window behind the fuel window. Update animates only the fade-in, which begins on
 * its own because routine defaults to fadeIn.
 */
using DB.Progress;
using LanteTra;
using LanteTra.UI;
using System;
using UnityEngine;

namespace DB.GUI.CityMap
{
	public class BeginLadderRaceWindow : BeginRaceWindow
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

		public BeginLadderRaceWindow(DB.Activty.Region region, DB.Activty.Activity_Ladder activity) : base(region)
		{
			Atlas atlasCity = Atlas.Get("cityMap");
			Atlas atlasShared = Atlas.Get("shared");

			this.windowPicture = new TexturedRect()
				.SetTexture(DB.Environments.MapViewNew.textureAsset.GetObject<Texture>("begin_race.speed"))
				.Style("width:0.7368sh;height:0.4210sh;left:0px;top:0.0px;")
				.AppendTo(this.container) as TexturedRect;

			AtlasSprite maskSprite = atlasShared["window.container.fade"];
			this.windowPicture
				.Render_Mask(RMode_Mask.stensil)
				.SetStencilTexture(maskSprite.texture)
				.SetStencilProjection(new Vector4(0, 0, Screen.width, Screen.height))
				.SetStencilSegments(maskSprite.uv)
				.SetStencilFade(0, 1);

			DB.Activty.RaceType raceType = activity.raceDefinition.type;
			switch (raceType)
			{
			// Only drag races get a title; its key is "race.title.drag" plus the raceLengthModiff
			// entry indexed by the race length cast to int.
			case DB.Activty.RaceType.drag:
				{
					this.SetTitle(Localization.GetFormatetString("activity.ladder.titleTemplate", activity.currentStep, activity.totalLength, Localization.GetString("race.title.drag" + raceLengthModiff[(int)activity.raceDefinition.length])));
				}
				break;
			}

			ActionSequence raceInfo = new ActionSequence (20, true);

			Element startButton = new BeginRaceButton(LanteTra.Localization.GetString("activity.action.startRace"), 1, () => 
				{
                    // A rejected car stops here with a message box, before any fuel is checked or
                    // spent.
                    if (!region.CheckSelectedCarAvailable(activity))
                    {
                        new GUI.Popup.MessageBox(Localization.GetString("popup.car_not_allowed.title"), Localization.GetString("popup.car_not_allowed.text"));
                        return;
                    }
                    // One fuel per race, or zero when the character booster is the economy
                    // sponsor.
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
                        region.StartLadderAcivity(activity, new DB.Boosters.Booster[] { booster_car.currentBooster, booster_pers.currentBooster });

                        this.Remove();
                    }
                    else
                    {
                        // The shared flag makes the insufficient-fuel metric fire only while it is
                        // unset; the metric reports the ladder level of region 0, not of the
                        // region passed in.
                        if (!Game.fuelRequestSend)
                        {
                            Game.fuelRequestSend = true;
                            Metrics.LogEvent("res.fuel.insufficiently", new MetricEventParam("ladder", Activty.Region.Get(0).currentLadderLevel));
                        }
                        // The window hides while the fuel window is open and is shown again when
                        // that closes.
                        Action close = new Action(() =>
                            {
                                this.Show();
                            });

                        FuelWindow.Open(close);
                        this.Hide();
                    }
				}).Hide().AppendTo(this.container);

			// The start button stays hidden until this step fades it in over 0.6 s.
			raceInfo.Add (1.22f, delegate {
				startButton.FadeIn(0.6f, null);
			});

			this.CreateRawardHolder(raceInfo, activity);
			this.CreateBoosterHolder(raceInfo, Cars.Car.selected, activity);
			this.CreateDifficultyHolder(raceInfo, Cars.Car.selected, activity, -1);

			raceInfo.CalculateDeleys();


			// On disappear the button drops and fades over 0.4 s and the picture fades over 0.375
			// s.
			this.onDesapear += delegate { 
				float time = 0.5f;
					startButton.Animate(time * 0.8f, new LanteTra.UI.Animations.Bottom(-0.08f), new LanteTra.UI.Animations.Color(1, 1, 1, 0))
								.FadeOutChildrenRecursively(time * 0.8f);
					this.windowPicture.FadeOut(time * 0.75f);
			};

		}

		override public void Update()
		{
			base.Update();
			switch(this.routine)
			{
			case Routine.fadeIn:
				this.routineProgress += Time.deltaTime * 1;
				if (this.routineProgress >= 1)
				{
					this.routineProgress = 1;
					this.routine = Routine.idle;
				}
				{
					float width = this.windowPicture.v2Size.y;
					Vector2 pos = this.windowPicture.v2Position;
					// With screen width 1920 and picture height 400, x moves from -1360 to +1360
					// over about one second while alpha goes from 0.2 to 1; the mask is twice as
					// wide as it is tall.
					pos.x = (Screen.width + width * 2) * (this.routineProgress - 0.5f);

					this.windowPicture.SetStencilProjection(new Vector4(pos.x, pos.y, width * 2, width));
					this.windowPicture.color = new Color(1, 1, 1, 0.2f + 0.8f * this.routineProgress);
				}
				break;
			}
		}
	}
}
