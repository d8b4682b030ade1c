/*
 * Shows the tutorial form of the illegal-race window: an illegal-race picture swept in behind a
 * stencil mask, a title, and a difficulty panel. A hidden start button is revealed through a timed
 * action sequence. Pressing start runs the caller's begin action and then removes the window, with
 * no car or fuel check. Update animates only the fade-in, which starts from construction because
 * routine defaults to fadeIn.
 */
using LanteTra;
using LanteTra.UI;
using System;
using UnityEngine;

namespace DB.GUI.CityMap
{
	public class TutorialIllegalRaceWindow : BeginRaceWindow
	{
		enum Routine
		{
			fadeIn,
			fadeOut,
			idle
		}
		Routine routine;
		float routineProgress;

		Action beginAction;
		TexturedRect windowPicture;

		public TutorialIllegalRaceWindow(DB.Activty.Region region, DB.Activty.Activity activity, Action beginAction) : base(region)
		{
			Atlas atlasCity = Atlas.Get("cityMap");
			Atlas atlasShared = Atlas.Get("shared");

			ActionSequence raceInfo = new ActionSequence (20, true);

			this.beginAction = beginAction;

			Texture windowPictureTexture = DB.Environments.MapViewNew.textureAsset.GetObject<Texture>("begin_race.illegal");
			this.windowPicture = new TexturedRect()
				.SetTexture(windowPictureTexture)
				.Style("width:0.7368sh;height:0.4210sh;left:0px;top:0.0px;")
				.AppendTo(this.container) as TexturedRect;

			AtlasSprite maskSprite = atlasShared["window.container.fade"];
			this.windowPicture
				.Render_Mask(RMode_Mask.stensil)
				.SetStencilTexture(maskSprite.texture)
				.SetStencilProjection(new Vector4(0, 0, Screen.width, Screen.height))
				.SetStencilSegments(maskSprite.uv)
				.SetStencilFade(0, 1);

			this.SetTitle(Localization.GetString("race.title.illegal"));

			Element startButton = new BeginRaceButton(LanteTra.Localization.GetString("activity.action.startRace"), 1, delegate
				{
					// The caller's action runs first; the window is removed only after it returns.
					this.beginAction();
					this.Remove();
				}).Hide().AppendTo(this.container);
			
			raceInfo.Add (1.22f, delegate {
				startButton.FadeIn(0.6f, null);
			});

			// Only a difficulty panel is added here, with 2 as its last argument where the other
			// windows pass -1.
			this.CreateDifficultyHolder(raceInfo, Cars.Car.selected, activity, 2);

			raceInfo.CalculateDeleys();


			// On disappear the button drops and fades over 0.4 s while the picture fades over
			// 0.375 s.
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
					// Runs from -(Screen.width + 2·height)/2 at progress 0 to the same value
					// positive at 1; for example, 1920 wide with height 400 gives -1360 to 1360.
					pos.x = (Screen.width + width * 2) * (this.routineProgress - 0.5f);

					this.windowPicture.SetStencilProjection(new Vector4(pos.x, pos.y, width * 2, width));
					this.windowPicture.color = new Color(1, 1, 1, 0.2f + 0.8f * this.routineProgress);
				}
				break;
			}
		}
	}
}
