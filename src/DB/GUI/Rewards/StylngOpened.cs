/*
 * Plays the reward screen for an unlocked styling tier. Execute locks a temporary atlas, builds a
 * glow, two brackets, an icon holder and labels on the parent, unlocks the tier and starts a
 * per-frame Update. Update runs a small state machine: initFade animates the elements from curves
 * over 1.2 seconds, idle waits for a tap on the parent, and outFade waits 0.4 seconds for the
 * fades before Remove tears everything down and reports completion. routineProgress is the shared
 * clock; each Update advances it and the switch to outFade resets it.
 */
using System;
using UnityEngine;

using LanteTra.UI;

using Tools = LanteTra.Tools;

namespace DB.GUI.Rewards
{
	public class StylngOpened : Activty.RewardAction
	{
		/// <summary>
		/// Static, so it holds whichever atlas the latest Execute locked; Remove releases it by the
		/// same "stylingOpened" key.
		/// </summary>
		static public Atlas atlas;
		TexturedRect backGlow;
		TexturedRect leftBracket, rightBracket, map, labelBack;
		LanteTra.UpdatableObject upObject;

		Routine currentRoutine;
		AnimationCurve backgroundFade;
		AnimationCurve bracketFade, bracketMove, holderScale;
		AnimationCurve mapFade, mapOffset, branchRotation, featherRotation, featherFade;
		AnimationCurve flagFade, flagRotation;
		AnimationCurve labelBackFade, labelFade, rewardFade, rewardOffset;
		Element mainHolder;
		Label textLabel, continueLabel;

		private int stylingTier;

		/// <summary>
		/// The tier is only stored here; Execute unlocks it in Cars.Styling.
		/// </summary>
		public StylngOpened(int stylingTier)
		{
			this.stylingTier = stylingTier;
		}

		protected override void Execute(Action onComplited, Element parentElement)
		{
			base.Execute(onComplited, parentElement);

			// The atlas must be locked before any sprite lookup below, and it stays locked until
			// Remove.
			atlas = Atlas.LockTemporary("texture/gui/atlas/stylingOpened/", "stylingOpened");
			backGlow = new TexturedRect()
				.SetSprite(atlas["backGlow"], SpriteSetMode.textureOnly)
				.Style("width:1.0197sh;height:0.5894sh;center:0px;middle:-0.0776sh;")
				.AppendTo(parentElement) as TexturedRect;

			leftBracket = new TexturedRect()
				.SetSprite(atlas["bracket"], SpriteSetMode.textureAndSize)
				.Style("middle:-0.12sh;z-index:10;")
				.AppendTo(parentElement) as TexturedRect;

			// The same bracket sprite flipped horizontally, so the two brackets mirror each other.
			rightBracket = new TexturedRect()
				.SetSprite(atlas["bracket"].FlopU(), SpriteSetMode.textureAndSize)
				.Style("middle:-0.12sh;z-index:10;")
				.AppendTo(parentElement) as TexturedRect;

			mainHolder = new LanteTra.UI.Rect()
				.Style("center:0px;middle:-0.1sh;z-index:10;")
				.AppendTo(parentElement);

			float screenHeight = parentElement.owner.screenHeight;

			map = new TexturedRect()
				.SetSprite(atlas["stylingIcon"], SpriteSetMode.textureAndSize)
				.Style("center:0px;")
				.SetOuter(true, null)
				.AppendTo(mainHolder) as TexturedRect;

			labelBack = new TexturedRect()
				.SetSprite(atlas["textBack"].FlopU(), SpriteSetMode.textureAndSize)
				.Style("width:100%;bottom:0.27sh;z-index:10;")
				.AppendTo(parentElement) as TexturedRect;

			textLabel = new Label(new Unit(0.1f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
				.SetText(LanteTra.Localization.GetString("race.ending.stylingOpened"))
				.Style("width:100%;height:0.0828sh;top:-0.014sh;color:#6dcff6;")
				.AppendTo(labelBack) as Label;

			// Stays hidden until the intro finishes, when Update fades it in to invite the tap.
			continueLabel = new Label(new Unit(0.05f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
				.SetText(LanteTra.Localization.GetString("race.ending.tapToContinue"))
				.Style("width:100%;height:0.06sh;bottom:0.02sh;color:#777;z-index:10;")
				.Hide()
				.AppendTo(parentElement) as Label;

			float atlasKoeff = parentElement.owner.screenHeight;
			float brH = 0.16f * atlasKoeff;

			// From here until Remove disables this object, it feeds Update the frame time.
			upObject = new LanteTra.UpdatableObject(Update);
			upObject.Enable();

			currentRoutine = Routine.initFade;

			// Update evaluates curves from this set at the intro's normalized progress f, which
			// runs from 0 to 1.
			backgroundFade = Tools.Unity.Common.CurveDeserealize("0:0:14.03215:14.03215;0.167:1:0.03061099:0.03061099;0.75:0:0.0286694:0.0286694");
			bracketFade = Tools.Unity.Common.CurveDeserealize("0:0:2.382092:2.382092;0.5:1:0.5147092:0.5147092");
			bracketMove = Tools.Unity.Common.CurveDeserealize("0:0:1.619823:1.619823;1:1:0.1322295:0.1322295");
			holderScale = Tools.Unity.Common.CurveDeserealize("0:0.65:0.1445784:0.1445784;1:1:0.3660065:0.3660065");

			mapFade = Tools.Unity.Common.CurveDeserealize("0:0:0:0;1:1:0.386245:0.386245");
			mapOffset = Tools.Unity.Common.CurveDeserealize("0.09999999:0.01:0.004187979:0.004187979;0.995:-0.03:-0.003814205:-0.003814205");
			branchRotation = Tools.Unity.Common.CurveDeserealize("-0.001316209:60.06721:48.59604:48.59604;0.5923995:89.52569:1:1");

			flagFade = Tools.Unity.Common.CurveDeserealize("0.25:0:1:1;0.565:1:7.079188:7.079188");
			flagRotation = Tools.Unity.Common.CurveDeserealize("0.25:44.87406:-152.1636:-152.1636;0.55:0:-34.39232:-34.39232");
			featherRotation = Tools.Unity.Common.CurveDeserealize("0.333:-10:166.0991:166.0991;0.666:30:1:1");
			featherFade = Tools.Unity.Common.CurveDeserealize("0.33:0:0.0814249:0.0814249;0.66:1:4.90855:4.90855");

			labelBackFade = Tools.Unity.Common.CurveDeserealize("0.5:0:5:5;0.7:1:5:5");
			labelFade = Tools.Unity.Common.CurveDeserealize("0.8:0:1:4.999999;1:1:4.999999:1");

			rewardFade = Tools.Unity.Common.CurveDeserealize("0.45:0:2.016691:2.016691;0.6:1:17.69769:17.69769");
			rewardOffset = Tools.Unity.Common.CurveDeserealize("0.45:0.09:0.5638691:0.5638691;0.615:0.13:0.02480083:0.02480083");

			// Applies the f = 0 frame at once, so the elements start in their intro pose rather
			// than with their default look until the first tick.
			Update(0f);

			// Taps outside the idle state are ignored and leave this handler attached.
			parentElement.onTap += ParentFingerTap;

			Cars.Styling.UnlockTier(stylingTier);
		}

		void ParentFingerTap(Element pSender, LanteTra.UI.Event pEvent)
		{
			if(currentRoutine == Routine.idle)
			{
				// Unsubscribing makes the exit run only once, even if more taps arrive during the
				// fade.
				pSender.onTap -= ParentFingerTap;
				currentRoutine = Routine.outFade;
				routineProgress = 0.0f;

				leftBracket.FadeOut(0.4f);
				rightBracket.FadeOut(0.4f);
				mainHolder.FadeOutRecursively(0.4f);
				labelBack.FadeOutRecursively(0.4f);
				continueLabel.FadeOut(0.4f);
			}
		}

		float routineProgress = 0.0f;

		public void Update(float dT)
		{
			routineProgress += dT;
			switch(currentRoutine)
			{
				case Routine.initFade:
				{
					// The intro lasts 1.2 seconds, so after 0.6 seconds f is 0.5. When f reaches 1
					// it is clamped, the state switches to idle and the continue prompt fades in;
					// the final frame is still applied below.
					float f = routineProgress / 1.2f;
					if(f >= 1.0f)
					{
						f = 1.0f;
						currentRoutine = Routine.idle;
						continueLabel.FadeIn(0.2f);
					}
					
					float t = backgroundFade.Evaluate(f);
					backGlow.color = new Color(1, 1, 1, t);
					
					t = bracketFade.Evaluate(f);
					Color currColor = new Color(1, 1, 1, t);
					leftBracket.color = currColor;
					rightBracket.color = currColor;
					
					// The brackets move symmetrically from the centre by 0.38 times the curve
					// value; a value of 0.5 puts them 0.19 screen heights to the left and right.
					t = bracketMove.Evaluate(f) * 0.38f;
					leftBracket.center = new Unit(-t, SUnit.screenHeight);
					rightBracket.center = new Unit(t, SUnit.screenHeight);
					
					t = holderScale.Evaluate(f);
					mainHolder.scale = new Vector2(t, t);
			
					t = mapFade.Evaluate(f);
					currColor = new Color(1, 1, 1, t);
					map.color = currColor;
					map.middle = new Unit(mapOffset.Evaluate(f), SUnit.screenHeight);
			
					labelBack.color = new Color(1, 1, 1, labelBackFade.Evaluate(f));
					// The RGB matches the #6dcff6 colour in textLabel's style, so only the alpha
					// animates.
					textLabel.color = new Color(0.427f, 0.811f, 0.964f, labelFade.Evaluate(f));
					
					break;
				}

				case Routine.outFade:
				{
					// The 0.4 seconds matches the fades started in ParentFingerTap, which reset
					// routineProgress to 0.
					if(routineProgress >= 0.4f)
					{
						Remove();
						// Returns straight after Remove because the elements are gone.
						return;
					}
					break;
				}
			}
		}

		/// <summary>
		/// Disables updates first so no later frame touches the removed elements. It then releases
		/// the atlas, detaches each element built in Execute and calls Complited last.
		/// </summary>
		public void Remove()
		{
			upObject.Disable();
			Atlas.UnlockTemporary("stylingOpened");

			mainHolder.Remove();

			leftBracket.Remove();
			rightBracket.Remove();

			backGlow.Remove();
			labelBack.Remove();
			continueLabel.Remove();

			Complited();
		}

		enum Routine { idle, initFade, outFade }
	}
}
