/*
 * Builds the garage perk list: a vertical scrolling zone with one row per perk. Each row shows an
 * icon, a localized title and description, and an upgrade button whose look follows the perk's
 * learned, available and ready flags. The list listens for perk-point changes and asks every row
 * to refresh its button, and it drops that subscription in Remove. Tapping a ready button tries
 * the upgrade and restyles the row as learned. It then plays a reveal: the old look is captured
 * into a texture and wiped away, while Update runs a tilt, hold and slide-out sequence with swoosh
 * particles. SwooshParticles loads its prefab through PrewardObjects, which has to run before any
 * particle object is created.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using LanteTra;
using LanteTra.UI;

using LanteTra.Tools.Unity;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI.Garage.Perks
{
	public class PerksList : ScrollingZoneVertical
	{
		/// <summary>
		/// Rows are kept in the same order as the perk list, so index 0 is the first perk;
		/// BlockToTraining relies on that to leave the first row open.
		/// </summary>
		PerkElement[] elements;
		public PerksList(List<DB.Progress.Perk> list)
		{
			Style("width:100%;height:100%;pixel-correction:0,0.0605,0,0.0605#sh;");
			// Rows are spaced at 14.6% of screen height but styled 13.81% tall, which leaves a
			// small gap; on a 1000 px screen row i has top 146*i.
			float height = (LanteTra.UI.GUI.active.screenHeight * 0.146f);
			elements = new PerkElement[list.Count];

			for (int i = 0; i < list.Count; i++)
			{
				PerkElement e = new PerkElement(list[i]).AppendTo(this) as PerkElement;
				e.top = new Unit(height * i);
				elements[i] = e;
			}

			// The scroll extent covers every row at that spacing, e.g. 10 perks at 146 px give
			// 1460.
			_maxScroll = height * list.Count;

			// A change in points can change which perks are ready, so every row re-evaluates its
			// button.
			DB.Events.Manager.onCharacterPerkPointsChanged += SkillPointsChanged;
		}

		void SkillPointsChanged(DB.Events.Character_Perk_PointsChanged evnt)
		{
			for (int i = 0; i < elements.Length; i++)
			{
				elements[i].UpdateButtonState();
			}
		}

		public void BlockToTraining()
		{
			// Starting at 1 leaves only the first perk usable, and freezing scrolling keeps the
			// other rows out of reach.
			for (int i = 1; i < elements.Length; i++)
			{
				elements[i].BlockToTraining();
			}
			BlockScrilling(true);
		}

		public override void Remove()
		{
			DB.Events.Manager.onCharacterPerkPointsChanged -= SkillPointsChanged;
			base.Remove();
		}
	}

	public class SwooshParticles : LanteTra.UI.Particles
	{
		/// <summary>
		/// One prefab is shared by every swoosh instance; InitGO instantiates it, so PrewardObjects
		/// must have run first.
		/// </summary>
		private static UnityEngine.Object asset;

		public SwooshParticles()
		{
			// Sizes are in screen-height units so the effect scales with resolution; it is placed
			// at half the parent's height and starts stopped.
			SetParticleSize(new Unit(0.03f, SUnit.screenHeight));
			SetParticleSpeed(new Unit(0.5f, SUnit.screenHeight));

			height = new Unit(0.1318f, SUnit.screenHeight);
			width = new Unit(0.07f, SUnit.screenHeight);

			top = new Unit(50, SUnit.percent);

			Stop();
		}

		protected override CashedObject InitGO()
		{
			GameObject go = UnityEngine.Object.Instantiate(asset) as GameObject;

			CashedObject co = new CashedObject(go);
			return co;
		}

		public static void PrewardObjects()
		{
			asset = Resources.Load("ui/particles/perk_lern_swoosh");
		}
	}

	public class PerkElement : TexturedRect
	{
		/// <summary>
		/// These curves are shared by all rows and built on the first constructor call; in Update,
		/// scale drives the 0 to 3% zoom and angle drives the tilt.
		/// </summary>
		static AnimationCurve curveFadeInScale;
		static AnimationCurve curveFadeInAngle;

		DB.Progress.Perk perk;
		TexturedRect icon;
		TexturedRect button;
		Label title;

		Label description;

		enum ButtonState
		{
			undef,
			locked,
			available,
			ready,
			lerned
		}

		/// <summary>
		/// undef makes the first UpdateButtonState apply a sprite and style; lerned is terminal,
		/// and after it all updates are ignored.
		/// </summary>
		ButtonState buttonState = ButtonState.undef;

		/// <summary>
		/// Set while TapOnUpgrade runs TryUpgrade, so any UpdateButtonState call made meanwhile
		/// returns at once.
		/// </summary>
		bool blockedUpdating = false;

		RenderTexture shapshotTexture;
		Element snapshotHolder;
		TexturedRect upBlick;

		SwooshParticles swooshParticles;

		public PerkElement(DB.Progress.Perk perk)
		{
			if (curveFadeInScale == null)
			{
				curveFadeInScale = Common.CurveDeserealize("0:0:0:0;1:1:0:0");
				curveFadeInAngle = Common.CurveDeserealize("0:0:-0.0:-0.0;0.4986432:-0.3129643:-1.185096E-05:-1.185096E-05;1:0:0.0:0.0");
			}

			this.perk = perk;

			Atlas atlas = Atlas.Get("perks");
			float screenHeight = LanteTra.UI.GUI.active.screenHeight;


			Style("width:100%;height:0.1381sh;");

			Element back = new TexturedRect().SetSprite(atlas["perk.back"]).Style("width:100%;height:100%;").AppendTo(this);
			// The row height in whole pixels, rounded to nearest: at 1080 px, 149.148 + 0.5
			// truncates to 149.
			float correctionCoef = (int)(screenHeight * 0.1381f + 0.5f);
			back.pixelSizeCorrect = new StyleRect(correctionCoef, 3, correctionCoef, 3, SUnit.pixel);

			icon = new TexturedRect().Style("width:0.1381sh;height:0.1381sh;pixel-correction:3;saturation:0;").
				Render_Correction(RMode_Correction.saturation).AppendTo(this) as TexturedRect;


			button = new TexturedRect().
				Style("width:0.1381sh;height:0.1381sh;pixel-correction:3;right:0px;").AppendTo(this) as TexturedRect;


			title = new Label(new Unit(0.052f, SUnit.screenHeight), TextAlign.left, TextVAlign.top).
				SDF_Effect_Stroke(new Color(0.512f, 0.512f, 0.512f), 0.5f, 0.8f).
				SetText("НАЗВАНИЕ ПЕРКА").Style("width:100%;height:0.07sh;top:0.0sh;left:0.025sh;").AppendTo(back) as Label;

			description = new Label(new Unit(0.045f, SUnit.screenHeight), TextAlign.left, TextVAlign.top).
				SetColorFilling(new Color(0.85f, 0.85f, 0.85f), FontColorFilling.solid).
				SetText("Описание перка делает что-то на <* c:0f0;>сколько-то</> лучше").
				Style("width:100%;height:0.07sh;top:0.058sh;left:0.025sh;").AppendTo(back) as Label;

			icon.SetSprite(atlas["perk.icon." + perk.icon]);
			title.SetText(Localization.GetString("perks." + perk.id + ".title"));
			description.SetText(Localization.GetString("perks." + perk.id + ".desc"));

			// Starting from undef ensures UpdateButtonState takes none of its early returns and
			// applies the initial look.
			buttonState = ButtonState.undef;
			UpdateButtonState();

			button.OnTap((Element s, Event e) =>
			{
				TapOnUpgrade();
			});


		}

		public void UpdateButtonState()
		{
			if (blockedUpdating)
				return;

			if (buttonState == ButtonState.lerned)
				return;

			Atlas atlas = Atlas.Get("perks");

			if (perk.learned)
			{
				icon.saturation = 1;
				color = new Color(0f, 0.369f, 0.125f);
				title.SetColorFilling(new Color(0.767f, 0.875f, 0.608f), new Color(0.224f, 0.71f, 0.29f), FontColorFilling.verticalGradient);
				buttonState = ButtonState.lerned;

				button.SetSprite(atlas["perk.ready"]);
			}
			else
			{
				if (perk.available)
				{

					// Price is truncated to int; only 1, 2 and 3 have upgrade sprites, and any
					// other price leaves the current sprite.
					switch ((int)perk.price)
					{
						case 1:
							button.SetSprite(atlas["perk.upgrade.1"]);
							break;
						case 2:
							button.SetSprite(atlas["perk.upgrade.2"]);
							break;
						case 3:
							button.SetSprite(atlas["perk.upgrade.3"]);
							break;
					}

					if (perk.ready)
					{
						// An early return on an unchanged state also skips the icon and color
						// reset below, so that reset runs only on a transition.
						if (buttonState == ButtonState.ready)
							return;

						buttonState = ButtonState.ready;
						// ready draws the button in full color; available draws it desaturated to
						// grey.
						button.Render_Correction(RMode_Correction.disabled).saturation = 1;
					}
					else
					{
						if (buttonState == ButtonState.available)
							return;

						buttonState = ButtonState.available;
						button.Render_Correction(RMode_Correction.saturation).saturation = 0;
					}
				}
				else
				{
					if (buttonState == ButtonState.locked)
						return;

					buttonState = ButtonState.locked;
					button.SetSprite(atlas["perk.locked"]);
				}

				icon.saturation = 0;
				color = new Color(0.157f, 0.196f, 0.212f);
				title.SetColorFilling(Color.white, new Color(0.55f, 0.75f, 0.98f), FontColorFilling.verticalGradient);

			}
		}

		/// <summary>
		/// Only the state and sprite are forced; the next UpdateButtonState derives the state again
		/// from the perk, and locked survives only while the perk is unavailable.
		/// </summary>
		public void BlockToTraining()
		{
			buttonState = ButtonState.locked;
			Atlas atlas = Atlas.Get("perks");
			button.SetSprite(atlas["perk.locked"]);
		}



		void TapOnUpgrade()
		{
			// Only a ready button reacts; taps in any other state do nothing.
			if (buttonState == ButtonState.ready)
			{
				blockedUpdating = true;
				if (perk.TryUpgrade())
				{
					// The snapshot is taken before restyling, so it holds the old look and covers
					// the new one until it is wiped away.
					shapshotTexture = GetSnapshot(null);

					Atlas atlas = Atlas.Get("perks");

					button.SetSprite(atlas["perk.ready"]);

					buttonState = ButtonState.lerned;
					color = new Color(0f, 0.369f, 0.125f);
					title.SetColorFilling(new Color(0.767f, 0.875f, 0.608f), new Color(0.224f, 0.71f, 0.29f), FontColorFilling.verticalGradient);
					icon.saturation = 1;

					// The holder is 115% wide, anchored right and drawn above the row; shrinking
					// its width to 0 over 0.8 s uncovers the learned style from left to right.
					snapshotHolder = new Element().Style("width:115%;height:100%;right:0px;z-index:50;").AppendTo(this).SetName("snapshot");
					// The image has the row's fixed pixel size and the same right anchor as the
					// holder.
					new TexturedRect().SetTexture(shapshotTexture).Style("width:" + v2Size.x + "px;height:" + v2Size.y + "px;right:0px;").AppendTo(snapshotHolder);
					// The glint starts half its width left of the holder and fades out 0.18 s
					// before the wipe ends.
					upBlick = new TexturedRect().SetSprite(atlas["perk.up.blik"]).
						Style("width:0.3767sh;height:0.1381sh;left:-0.1883sh;z-index:5;tint:overlay;color:#fff;").SetOuter(true).AppendTo(snapshotHolder) as TexturedRect;

					// Resetting the timer lets Update run upgradeIn from zero.
					currentRoutine = Routine.upgradeIn;
					routineProgress = 0;

					PrepareToPerspective();
					swooshParticles = new SwooshParticles().Style("right:0.13sh;z-index:50;").AppendTo(upBlick) as SwooshParticles;
					swooshParticles.renderQueue = 3015;

					// This local wipe duration is separate from the class-level fadeTime used by
					// Update's phases.
					const float fadeTime = 0.8f;

					snapshotHolder.Animate(fadeTime, CurvesPrefab.smoothStartMiddle, new Animations.Width(0));
					upBlick.Animate(fadeTime - 0.18f, CurvesPrefab.smoothStartMiddle, new Animations.Color(new Color(1, 1, 1, 0)));

					// The sound plays only when the bundle exists and is already loaded; the pitch
					// varies by up to 2% per tap.
					if (BundleManager.BundleExists("misk-snd"))
					{
						BundleDescription sndBundle = BundleManager.GetBundle("misk-snd");

						if (sndBundle.loaded)
						{
							AudioClip audioClip = sndBundle.GetObject<AudioClip>("skill.upgrade");
							float volume = 0.7f;
							float pich = UnityEngine.Random.Range(0.98f, 1.02f);

							SoundManager.PlayIntarface(audioClip, volume, false, 0.0f, pich);
						}
					}
				}
				// Cleared whether TryUpgrade succeeds or not; on failure the row stays ready.
				blockedUpdating = false;
			}
		}

		/// <summary>
		/// Seconds spent in the current phase; Update adds deltaTime every frame, even when idle,
		/// and each phase resets it on exit.
		/// </summary>
		float routineProgress;

		enum Routine
		{
			idle,
			upgradeIn,
			upgradeLoop,
			upgradeOut
		}

		Routine currentRoutine;

		/// <summary>
		/// The phases are a 0.35 s tilt in, a 0.45 s hold and a 0.35 s slide out, 1.15 s in total
		/// after a successful tap.
		/// </summary>
		const float fadeTime = 0.35f;
		const float stayTime = 0.45f;

		public override void Update()
		{
			base.Update();

			routineProgress += Time.deltaTime;

			switch (currentRoutine)
			{
				case Routine.upgradeIn:
					{
						// Progress runs from 0 to 1 and is clamped on the frame the phase ends;
						// the pivot is the row center, and the scale goes from 1 up to 1.03.
						float progress = routineProgress / fadeTime;


						if (progress >= 1)
						{
							progress = 1;

							routineProgress = 0;
							currentRoutine = Routine.upgradeLoop;
						}

						SetPerspectiveRotation(new PerspectiveParams(v2Position + v2Size * 0.5f,
							new Vector2(curveFadeInAngle.Evaluate(progress), 0),
							0.5f, curveFadeInScale.Evaluate(progress) * 0.03f + 1));
					}
					break;
				case Routine.upgradeLoop:
					{
						float progress = routineProgress / stayTime;

						if (progress >= 1)
						{
							progress = 1;

							routineProgress = 0;
							currentRoutine = Routine.upgradeOut;

							// Particle emission ends when the hold ends.
							swooshParticles.Stop().DetachParticles(2.5f).Cut();
						}
					}
					break;
				case Routine.upgradeOut:
					{
						// The snapshot slides out to the right, e.g. right is -17.5% at progress
						// 0.5, while the scale falls back from 1.03 toward 1.
						float progress = routineProgress / fadeTime;


						if (progress >= 1)
						{
							progress = 1;

							routineProgress = 0;
							currentRoutine = Routine.idle;

							// Holder, perspective and the snapshot texture created by TapOnUpgrade
							// for this one transition are all released here.
							snapshotHolder.Remove();
							RemoveParspective();

							UnityEngine.Object.Destroy(shapshotTexture);
						}
						else
						{
							snapshotHolder.right = new Unit(-35 * progress, SUnit.percent);

							SetPerspectiveRotation(new PerspectiveParams(v2Position + v2Size * 0.5f,
								new Vector2(0, 0), 0.5f, 1.030f - curveFadeInScale.Evaluate(progress) * 0.03f));

						}
					}
					break;
			}
		}

	}
}
