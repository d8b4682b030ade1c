/*
 * Draws a map marker for a region's boss activity and animates it when a boss is beaten. The
 * constructor builds either the finished look (a stamp and plain title) or the active look (a pin,
 * a background texture loaded from a region bundle, and a progress label). A boss-completed event
 * stores the next boss and starts a small state machine run by Update. After a 1.5 s wait,
 * ChangeIcon picks either a flip (rotate out, swap the texture, rotate in) or a fade into the
 * finished look. routine and routineProgress are the shared state, and Update runs the base
 * per-frame work only while routine is idle.
 */
using System.Collections.Generic;
using LanteTra;
using LanteTra.UI;
using UnityEngine;
using DB.Activty;
using DB.Environments;

namespace DB.GUI.CityMap
{
	public class BossActivityIcon : ActivitiIcon
	{
		/// <summary>
		/// Curves for the finished-state animation, sampled with routineProgress in 0..1 during
		/// fadeComplited; the static constructor builds them once for the type.
		/// </summary>
		private static AnimationCurve complitedLabelScale;
		private static AnimationCurve complitedAngle;
		private static AnimationCurve complitedAlpha;

		static BossActivityIcon()
		{
			complitedLabelScale = LanteTra.Tools.Unity.Common.CurveDeserealize("0.003156403:1.910411:-1.27056:-1.27056;0.821882:1.002011:0.6101797:0.6101797;1:1:-0.7987335:-0.7987335");
			complitedAngle = LanteTra.Tools.Unity.Common.CurveDeserealize("0.4:0:1.217267:1.217267;1:1.55:3.542591:3.542591");
			complitedAlpha = LanteTra.Tools.Unity.Common.CurveDeserealize("0.65:1:-0.02745144:-0.02745144;1:0:-8.086101:-8.086101");
		}

		/// <summary>
		/// pin and background are created only for an unfinished boss; on the finished path they
		/// stay null and complitedLabel is set instead.
		/// </summary>
		private TexturedRect pin;
		private TexturedRect background;
		private Label label;
		private LanteTra.UI.Rect complitedLabel;
		private Activity_Boss bossActivity;
		private DB.Activty.Region region;
		/// <summary>
		/// Tables shared by all instances: regionNames is indexed by region.id to pick the bundle,
		/// and iconNames by bossId to pick the texture inside it. Each holds seven entries, so ids
		/// must fall in 0..6, and iconNames[0] is empty.
		/// </summary>
		private static string[] iconNames;
		private static string[] regionNames;

		/// <summary>
		/// Clock of the current routine: a 0..1 fraction for the rotations and the fade, but
		/// seconds up to 1.5 for waitStartRotation.
		/// </summary>
		private float routineProgress;
		private Routine routine;
		private bool complited;

		/// <summary>
		/// Update has no case for wait, so nothing moves while the next texture loads.
		/// </summary>
		private enum Routine
		{
			idle,
			rotateOut,
			rotateIn,
			wait,
			waitStartRotation,
			fadeComplited
		}

		public BossActivityIcon(
			DB.Activty.Region region,
			Activity_Boss activity
		) : base(activity)
		{
			// Fills both tables on the first construction only; one null check guards both because
			// they are assigned together.
			if (iconNames == null)
			{
				iconNames = new string[]{
					string.Empty,
					"icon_1",
					"icon_2",
					"icon_3",
					"icon_4",
					"icon_5",
					"icon_6"
				};
				regionNames = new string[]{
					"boss_r_0",
					"boss_r_1",
					"boss_r_2",
					"boss_r_3",
					"boss_r_4",
					"boss_r_5",	
					"boss_r_6"	

				};
			}

			this.Style("width:0.2934sh;height:0.42sh;top:0.08sh;right:0px;");
			iconPerspectiveSenterOffset = new Vector2(0.5f, 0.93f);
			iconPerspectiveAnglesKoef = new Vector2(0.2f, 0.6f);

			this.region = region;
			this.bossActivity = activity;
			Atlas mapAtlas = MapViewNew.mapAtlas;

			this.label = new Label(
				new Unit(0.047f, SUnit.screenHeight),
				TextAlign.center,
				TextVAlign.top)
				.SDF_Effect_DropShadow(new Color(0.7137f, 0.9764f, 1f, 0.31f), 0.1f, 0.33f)
				.SetColorFilling(Color.white, new Color(0.55f, 0.75f, 0.98f), FontColorFilling.verticalGradient)
				.Style("width:100%;height:0.045sh;top:0.02sh;z-index:3;")
				.AppendTo(this) as Label;

			// A finished boss gets only the stamp and the title, and the return skips the pin, the
			// background, the bundle load and the boss-completed subscription.
			if(activity.complited)
			{
				complitedLabel = new LanteTra.UI.Rect()
					.Style("center:0px;bottom:0.275sh;z-index:15;")
					.AppendTo(this)
					.Append(new TexturedRect()
						.SetSprite(MapViewNew.mapAtlas["activity.complited." + Localization.prefix], SpriteSetMode.textureAndSize, 0, 0)
						.Style("middle:0px;center:0px;")
						.DesableCroping(true)
					) as LanteTra.UI.Rect;
				
				blockStandartBehavior = true;
				SetRaceName(Localization.GetString("activity.boss"));
				complited = true;
				return;
			}

			this.pin = new TexturedRect()
				.SetSprite(mapAtlas["activity.pin"], SpriteSetMode.textureAndSize, 0, 0)
				.Style("center:0px;bottom:0px;")
				.AppendTo(this) as TexturedRect;
			this.background = new TexturedRect()
				.Style("center:0px;bottom:0.08sh;width:0.2934sh;height:0.2763sh;")
				.AppendTo(this) as TexturedRect;

			// The icon stays hidden until the bundle callback has put the boss texture on the
			// background.
			Hide();
			LanteTra.BundleManager.GetBundle(regionNames[region.id], bundle => {
				background.SetTexture(bundle.GetObject<Texture>(iconNames[activity.bossId]));
				Show();
			});
			
			// The label shows the title followed by the progress, so current 2 and length 5 give
			// "... 2/5".
			label.SetText(
				string.Format(
					"{0} {1}/{2}", 
					Localization.GetString("activity.boss"), 
					activity.progress_current, 
					activity.progress_length
				)
			);

			PrepareToPerspective();
			this.routineProgress = 0f;
			this.routine = Routine.idle;
        
            // This subscription is made only on the unfinished path, and Remove detaches it.
            Events.Manager.onBossComplited+=BossComplited;
        }

		public override void SetIconAlpha(float alpha)
		{
            if(this.removed) return;
			base.SetIconAlpha(alpha);
            
            var color = new Color(1f, 1f, 1f, alpha);

            this.label.color = color;
            // The shadow alpha follows the icon alpha from its 0.31 base, so alpha 0.5 gives
            // 0.155.
            this.label.SDF_Effect_DropShadow(new Color(0.7137f, 0.9764f, 1f, 0.31f * alpha), 0.1f, 0.33f);

            // Once the stamp exists, pin and background may be null, so the method tints only the
            // stamp and returns.
            if(this.complitedLabel != null)
            {
                this.complitedLabel.color = color;
                return;
            }

            this.background.color = color;
			this.pin.color = color;

        }

        /// <summary>
        /// Swaps in the next boss from the event and arms waitStartRotation; the visible change
        /// comes later from Update. If the next boss is already finished, the finished flags are
        /// set here so that ChangeIcon will fade.
        /// </summary>
        void BossComplited(Events.Region_Boss_Complited param)
        {
            Debug.Log("Boss activity complited "+Time.frameCount);
            bossActivity = param.nextBoss;
            if (bossActivity.complited)
            {
                complited = true;
                blockStandartBehavior = true;
                SetRaceName(Localization.GetString("activity.boss"));
            }
            routine = Routine.waitStartRotation;
            routineProgress = 0f;
        }
		public override void TapAction()
		{
			base.TapAction();
			// Finished icons and a missing activity open nothing.
			if(complited || bossActivity == null) return;
			new BeginBossRaceWindows(region, bossActivity);
		}

		protected void SetRaceName(string name)
		{
			label.SetText(name);
		}

		/// <summary>
		/// Fades into the finished look when either the tracked boss or this icon is finished, and
		/// otherwise starts the flip. Update calls it when the waitStartRotation delay ends.
		/// </summary>
		public void ChangeIcon()
		{
			routineProgress = 0f;
            if (bossActivity.complited || complited)
            {
                routine = Routine.fadeComplited;
                routineProgress = 0f;
                // Perspective comes off the label because fadeComplited rotates the whole icon
                // instead.
                label.RemoveParspective();
                complitedLabel = new LanteTra.UI.Rect()
                    .Style("center:0px;bottom:0.275sh;z-index:15;")
                    .AppendTo(this)
                    .Append(new TexturedRect()
                        .SetSprite(MapViewNew.mapAtlas["activity.complited." + Localization.prefix], SpriteSetMode.textureAndSize, 0, 0)
                        .Style("middle:0px;center:0px;")
                        .DesableCroping(true)
                    ) as LanteTra.UI.Rect;
            }
            else
            {
			    routine = Routine.rotateOut;
            }
		}

		public override void Remove()
		{
			base.Remove();
            
			Events.Manager.onBossComplited-=BossComplited;
		}
		
		public override void Update()
		{
            // Only idle runs base.Update; every animation state replaces it for that frame.
            switch (routine)
            {
                case Routine.idle:
                {
                    base.Update();
                    break;
                }
                case Routine.rotateOut:
                {
                    routineProgress += Time.deltaTime * 1.8f;
                    // At a rate of 1.8 per second, turning out takes about 0.56 s. At the full
                    // turn the label gets the new boss's progress and the texture is requested,
                    // and the routine waits until the callback sets rotateIn at progress 1. The
                    // swap therefore happens while the icon is held at its most turned angle.
                    if (routineProgress >= 1f)
                    {
                        routineProgress = 1f;
                        routine = Routine.wait;
                        label.SetText(string.Format(
                        "{0} {1}/{2}",
                        Localization.GetString("activity.boss"),
                        bossActivity.progress_current,
                        bossActivity.progress_length
                        ));
                        label.Update();
                        BundleManager.GetBundle(regionNames[region.id], bundle => {
                            background.SetTexture(
                                bundle
                                .GetObject<Texture>(iconNames[bossActivity.bossId])
                            );
                            routine = Routine.rotateIn;
                            routineProgress = 1f;
                        });
                    }
                        
                        // Background and label turn about the icon's middle by the eased progress
                        // times 1.57 on the second angle axis.
                        var sin_K_routineProgress = CurvesPrefab.smoothStart.Evaluate(routineProgress);
                        var rotationCenter = v2Position;
                        rotationCenter.x += v2Size.x * 0.5f;
                        rotationCenter.y += v2Size.y * 0.5f;
                        var angles = new Vector2(0f , sin_K_routineProgress * 1.57f);
                        var perparams = new PerspectiveParams(rotationCenter, angles, 1.0f, 1.0f);
                        background.SetPerspectiveRotation(perparams);
                        label.SetPerspectiveRotation(perparams);
                    break;
                }
                case Routine.rotateIn:
                {
                    // Progress runs back from 1 to 0 with the angle negated, so the icon turns in
                    // from the opposite side and ends at idle with no rotation.
                    routineProgress -= Time.deltaTime * 1.8f;
                    if (routineProgress <= 0f)
                    {
                        routineProgress = 0f;
                        routine = Routine.idle;
                    }
                        
                        var sin_K_routineProgress = CurvesPrefab.smoothStart.Evaluate(routineProgress);
                        var rotationCenter = v2Position;
                        rotationCenter.x += v2Size.x * 0.5f;
                        rotationCenter.y += v2Size.y * 0.5f;
                        var angles = new Vector2(0f,-sin_K_routineProgress * 1.57f);
                        var perparams = new PerspectiveParams(rotationCenter, angles, 1.0f, 1.0f);
                        background.SetPerspectiveRotation(perparams);
                        label.SetPerspectiveRotation(perparams);
                    break;
                }
                case Routine.waitStartRotation:
                {
                    // This counts seconds; ChangeIcon resets the progress and switches the
                    // routine, so it fires once.
                    routineProgress += Time.deltaTime;
                    if (routineProgress >= 1.5f)
                    {
                        ChangeIcon();
                    }
                    break;
                }
                case Routine.fadeComplited:
                {
                    // At a rate of 1.2 the fade takes about 0.83 s; at the end pin and background
                    // are hidden.
                    routineProgress += Time.deltaTime * 1.2f;
                    if (routineProgress >= 1f)
                    {
                        routineProgress = 1f;
                        routine = Routine.idle;
                        pin.Hide();
                        background.Hide();
                    }
                    
                    // Unlike the flip, the whole icon turns, about the point given by
                    // iconPerspectiveSenterOffset (0.5, 0.93 of the size).
                    var rotationCenter = v2Position;
                    rotationCenter.x += v2Size.x * iconPerspectiveSenterOffset.x;
                    rotationCenter.y += v2Size.y * iconPerspectiveSenterOffset.y;
                    var angles = new Vector2(complitedAngle.Evaluate(routineProgress),0);
                    var perparams = new PerspectiveParams(rotationCenter, angles, 1.0f, 1.0f);
                    this.SetPerspectiveRotation(perparams);

                    var labelScale = complitedLabelScale.Evaluate(routineProgress);
                    complitedLabel.scale = new Vector2(labelScale, labelScale);
                    // The stamp's alpha is the inverse of its scale: a scale of 2 gives alpha 0.5,
                    // and the stamp reaches full opacity as it shrinks to scale 1.
                    complitedLabel.color = new Color(1f, 1f, 1f, 1f / labelScale); 

                    var iconAlpha = complitedAlpha.Evaluate(routineProgress);
                    var color = new Color(1f, 1f, 1f, iconAlpha);

                    this.pin.color = color;
                    this.background.color = color;

                    break;
                }
            }
		}
	}
}
