/*
 * Shows the pre-race window for a boss activity. The window has a boss picture loaded from a
 * region bundle and swept in behind a stencil mask, and a title showing progress. A start button
 * and reward, booster and difficulty panels are revealed through one timed action sequence. Update
 * runs the sweep-in from construction, and runs the reverse sweep once Close switches the routine.
 * The start button checks the selected car before starting the boss activity with the car and
 * character boosters.
 */
using LanteTra;
using LanteTra.UI;
using UnityEngine;

namespace DB.GUI.CityMap
{
	public class BeginBossRaceWindows : BeginRaceWindow
	{
        enum Routine
        {
            fadeIn,
            fadeOut,
            idle
        }
        /// <summary>
        /// Fields start at their defaults, fadeIn with progress 0, so the sweep begins on the first
        /// Update without being set anywhere.
        /// </summary>
        Routine routine;
        float routineProgress;

        TexturedRect windowPicture;
        /// <summary>
        /// Shared by all instances and filled once, on the first construction; both arrays are set
        /// together, so checking iconNames alone guards both.
        /// </summary>
        static string [] iconNames;
        static string [] regionNames;
        Activty.Activity_Boss activity;
        ActionSequence showActionSequence;

		public BeginBossRaceWindows(Activty.Region region, Activty.Activity_Boss activity)
			: base(region)
		{
            if(iconNames == null)
            {
                iconNames = new string[]
                {
                    string.Empty, 
                    "back_1",
                    "back_2",
                    "back_3",
                    "back_4",
                    "back_5",
                    "back_6",
                };

                regionNames = new string[]{"boss_r_0", "boss_r_1", "boss_r_2", "boss_r_3", "boss_r_4", "boss_r_5", "boss_r_6"};
            }


			Atlas atlasCity = Atlas.Get("cityMap");
			Atlas atlasShared = Atlas.Get("shared");
            this.activity = activity;

            this.windowPicture = new TexturedRect()
				.Style("width:0.7368sh;height:0.4210sh;left:0px;top:0.0px;")
				.AppendTo(this.container) as TexturedRect;

            // The bundle is picked by region id cast to int and the icon by boss id, where index 0
            // has an empty name; the picture gets its texture only when the callback hands over
            // the bundle.
            BundleManager.GetBundle(regionNames[(int)region.id], (bundle)=>
                {
                    this.windowPicture.SetTexture(bundle.GetObject<Texture>(iconNames[(int)activity.bossId]));
                });

			AtlasSprite maskSprite = atlasShared["window.container.fade"];
			this.windowPicture
				.Render_Mask(RMode_Mask.stensil)
				.SetStencilTexture(maskSprite.texture)
				.SetStencilProjection(new Vector4(0, 0, Screen.width, Screen.height))
				.SetStencilSegments(maskSprite.uv)
				.SetStencilFade(0, 1);

			this.SetTitle(LanteTra.Localization.GetString("race.title.boss") + " " + this.activity.progress_current + "/" + this.activity.progress_length); 

			this.showActionSequence = new ActionSequence (20, true);

            CreateStartButton(this.showActionSequence, activity, 2, 
                ()=> 
                {
                    // A car the region rejects for this activity raises a message box and returns
                    // false; true lets the check pass.
                    if (!region.CheckSelectedCarAvailable(activity))
                    {
                        new GUI.Popup.MessageBox(Localization.GetString("popup.car_not_allowed.title"), Localization.GetString("popup.car_not_allowed.text"));
                        return false;
                    }
                    return true;
                },
                ()=>
                {
                    region.StartBossActivity(activity, new Boosters.Booster[] { booster_car.currentBooster, booster_pers.currentBooster });
                });
            CreateRawardHolder(this.showActionSequence, activity);
            CreateBoosterHolder(this.showActionSequence, Cars.Car.selected, activity);
            CreateDifficultyHolder(this.showActionSequence, Cars.Car.selected, activity, -1);

			this.showActionSequence.CalculateDeleys();

			// This final step clears the field, so Close removes the sequence only while that step
			// has not yet run.
			this.showActionSequence.Add (0.1f, delegate { this.showActionSequence = null; });

		}

		override public void Close()
		{
			base.Close();
			Atlas atlas = Atlas.Get("shared");
			AtlasSprite fadeSprite = atlas["window.container.fadeOut"];
			// Progress starts at 1 and counts down in Update, and the stencil swaps to the
			// fade-out sprite for the reverse sweep.
			this.routine = Routine.fadeOut;
			this.routineProgress = 1;
			this.windowPicture.SetStencilTexture(fadeSprite.texture).SetStencilSegments(fadeSprite.uv);
			if (this.showActionSequence != null)
			{
				this.showActionSequence.Remove();
			}
		}

		override public void Update()
		{
			base.Update();
			switch(this.routine)
			{
			case Routine.fadeIn:
				// About one second from 0 to 1. With Screen.width 1920 and picture height 400, the
				// mask x runs from (1920+800)*(0-0.5) = -1360 to +1360 and alpha from 0.2 to 1;
				// pos is a struct copy, so only the stencil moves.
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

					this.windowPicture.color = new Color(1, 1, 1, 0.2f + 0.8f * this.routineProgress);
					this.windowPicture.SetStencilProjection(new Vector4(pos.x, pos.y, width * 2, width));
				}
				break;
			case Routine.fadeOut:
				// At 1.5 per second this lasts about 0.67 s; mask x goes from minus the picture
				// width at progress 1 to plus it at 0, while alpha drops to 0.
				this.routineProgress -= Time.deltaTime * 1.5f;
				if (this.routineProgress <= 0)
				{
					this.routineProgress = 0;
					this.routine = Routine.idle;
				}
				{
					float width = this.windowPicture.v2Size.y;
					Vector2 pos = this.windowPicture.v2Position;
					pos.x = this.windowPicture.v2Size.x * (0.5f - this.routineProgress) * 2;
					this.windowPicture.color = new Color(1, 1, 1, this.routineProgress);
					this.windowPicture.SetStencilProjection(new Vector4(pos.x, pos.y, width * 2, width));
				}
				break;
			}
		}
	}
}
