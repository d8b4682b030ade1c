/*
 * Shows a horizontal carousel of paint-type names with five label slots: the current name in the
 * centre, one neighbour on each side, and two hidden slots beyond the sides that scroll into view.
 * A horizontal drag starts a scroll routine. Update then animates each slot's scale, position and
 * grey level every frame. When progress reaches 1, Update steps currentIndex, rebuilds the labels
 * around it, raises onPaintPartitionChanged with the matching partition and brings the arrows
 * back. ChangePartition sets the index directly and does not raise the event.
 */
using System;
using LanteTra.UI;
using DB.Cars;
using LanteTra;
using LanteTra.Tools.Unity;
using DB.Environments;
using UnityEngine;
using static LanteTra.Tools.Unity.Assert;
using Rect = LanteTra.UI.Rect;
using Event = LanteTra.UI.Event;
using Application = LanteTra.Application;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI.Garage.Painting {
	public class PaintTypeSwitched : TexturedRect {
		/// <summary>
		/// idle means no animation is running; the two scroll states are set by TurnNext and
		/// TurnPrev and cleared by Update when progress reaches 1.
		/// </summary>
		enum Routine { idle, scrollNext, scrollPrev }

		private Routine routine = Routine.idle;
		/// <summary>
		/// Advances by scrollAnimationSpeed per second in Update, so a scroll from 0 to 1 takes
		/// about half a second.
		/// </summary>
		private float routineProgress = 0.0f;
		
		private Element[] typesHolder;
		private Label   [] typesLable;

		TexturedRect[] arrows;
		string[] paintNames;
		PaintPartition[] paintPartition;
		/// <summary>
		/// Both curves are sampled with routineProgress in Update; osin drives motion towards the
		/// new layout and ocos drives motion away from the old one.
		/// </summary>
		static AnimationCurve curveSin = Common.CurveDeserealize("0:0:2:2;1:1:0:0");
		static AnimationCurve curveCos = Common.CurveDeserealize("0:1:0:0;1:0:-2.0:-2.0");

		const float scrollAnimationSpeed = 2.0f;
		const float sideLabelOffset = 0.3f;
		const float sideLabelScale = 0.7f;
		const float sideLabelDownScale = 0.30f;

		const float sideColor = 0.5f;
		/// <summary>
		/// The amount added to the side grey level to reach full white for the centred label: 0.5 +
		/// 0.5 = 1.
		/// </summary>
		const float sideColorOffset = 1 - sideColor;

		/// <summary>
		/// Indexes both paintNames and paintPartition, which are parallel arrays of seven entries,
		/// so it must stay in 0..6.
		/// </summary>
		int currentIndex =0;

		public event Action<PaintPartition> onPaintPartitionChanged;
		
		/// <summary>
		/// The enum's numeric value is used directly as the index into paintNames, so this assumes
		/// its values follow the order of the paintPartition array.
		/// </summary>
		public void ChangePartition(PaintPartition partition) {
			currentIndex = (int)partition;
			RebuildLables();
		}

		public PaintTypeSwitched () {
            Style("width:100%;height:0.2276sh;color:#000a;center:0px;top:0px;").AppendToRoot();

			// Slot 2 is the centre and slots 1 and 3 are the sides; slots 0 and 4 stay hidden
			// except while a scroll brings them in.
			typesHolder = new Element[5];
			typesLable = new Label  [5];
			paintNames = new string[7]
			{
				Localization.GetString("painting.base"), 
				Localization.GetString("painting.gloss"), 
				Localization.GetString("painting.mat"), 
				Localization.GetString("painting.metallic"),
				Localization.GetString("painting.pearl"), 
				Localization.GetString("painting.chamel"), 
				Localization.GetString("painting.anodized")
			};
			paintPartition = new PaintPartition[]
			{
				PaintPartition.standart, 
				PaintPartition.polish, 
				PaintPartition.mate, 
				PaintPartition.matallic,
				PaintPartition.pearl, 
				PaintPartition.chamelion, 
				PaintPartition.anodized
			};

			// Each slot is a zero-size anchor rect with its label as the only child, which
			// RebuildLables and Update reach through firstChild.
			for (var i=0;i<5;i++) {
				typesHolder[i] = new Rect().Style("width:0px;height:0px;top:0.15sh;").AppendTo(this);
				typesLable[i] = new Label(new Unit(0.07f, SUnit.screenHeight), TextAlign.center, TextVAlign.top, null)
								.Style("center:0px;middle:-0.0451sh;").SetOuter(parentNode).AppendTo(typesHolder[i]) as Label;
			}

			// The hidden outer slots sit on the same spot as the side slots, so a scroll grows
			// them in place from zero scale.
			typesHolder[0].Hide().center = new Unit(-sideLabelOffset,SUnit.screenHeight);
			typesHolder[1].         center = new Unit(-sideLabelOffset,SUnit.screenHeight);
			typesHolder[2].         center = new Unit(0.0f,SUnit.screenHeight);
			typesHolder[3].         center = new Unit(sideLabelOffset,SUnit.screenHeight);
			typesHolder[4].Hide().center = new Unit(sideLabelOffset,SUnit.screenHeight);

			OnFingerDown(FingerDown);
			routine = Routine.idle;
			var a = Atlas.Get("painting");
			arrows = new TexturedRect[2];
			arrows[0] = new TexturedRect().SetSprite(a["type.switch.arrow"],SpriteSetMode.textureAndSize).Style("top:0.125sh;center:-0.17sh;").AppendTo(this) as TexturedRect;
			arrows[1] = new TexturedRect().SetSprite(a["type.switch.arrow"].FlopU(),SpriteSetMode.textureAndSize).Style("top:0.125sh;center:+0.17sh;").AppendTo(this) as TexturedRect;
			RebuildLables();
		}

		/// <summary>
		/// Resets every slot to its resting layout and relabels all five around currentIndex. Slots
		/// 0 and 4 are hidden here, and Update sets their scale when they are shown again.
		/// </summary>
		void RebuildLables() {
			typesHolder[0].Hide().center = new Unit(-sideLabelOffset,SUnit.screenHeight);	typesHolder[0].firstChild.color = new Color(sideColor,sideColor,sideColor);
			typesHolder[1].     center = new Unit(-sideLabelOffset,SUnit.screenHeight); 	typesHolder[1].      scale = new Vector2(sideLabelScale,sideLabelScale);	typesHolder[1].firstChild.color = new Color(sideColor,sideColor,sideColor);
			typesHolder[2].     center = new Unit(0.0f,SUnit.screenHeight);					typesHolder[2].      scale = new Vector2(1,1);								typesHolder[2].firstChild.color = new Color(1.0f,1.0f,1.0f);
			typesHolder[3].     center = new Unit(sideLabelOffset,SUnit.screenHeight);		typesHolder[3].      scale = new Vector2(sideLabelScale,sideLabelScale);	typesHolder[3].firstChild.color = new Color(sideColor,sideColor,sideColor);
			typesHolder[4].Hide().center = new Unit(sideLabelOffset,SUnit.screenHeight); 	                                                                             typesHolder[4].firstChild.color = new Color(sideColor,sideColor,sideColor);
			var v = paintNames.Length;
			// Adding v keeps the operand non-negative so % yields a valid index; with currentIndex
			// 0 and v 7, the slots get names 5, 6, 0, 1, 2.
			for (int i=0; i<5; i++) typesLable[i].SetText(paintNames[(currentIndex - 2 + i + v) % v], false);
		}

		void HideArrows() {
			// Slides each arrow 0.04 further out while fading it over 0.1 s; ShowArrows returns
			// them to the constructor's ±0.17 positions at full opacity.
			arrows[0].Animate(0.1f, new Animations.Center(-0.16f-0.05f), new Animations.Opacity(0.0f));
			arrows[1].Animate(0.1f, new Animations.Center(+0.16f+0.05f), new Animations.Opacity(0.0f));
		}

		void ShowArrows() {
			arrows[0].Animate(0.1f, new Animations.Center(-0.17f), new Animations.Opacity(1.0f));
			arrows[1].Animate(0.1f, new Animations.Center(+0.17f), new Animations.Opacity(1.0f));
		}

		/// <summary>
		/// Progress restarts from 0, and slot 4 is shown so the incoming name can grow in from the
		/// right.
		/// </summary>
		void TurnNext() {
			routine = Routine.scrollNext;
			routineProgress = 0.0f;
			typesHolder[4].Show();
			HideArrows();
		}

		void TurnPrev() {
			routine = Routine.scrollPrev;
			routineProgress = 0.0f;
			typesHolder[0].Show();
			HideArrows();
		}

		/// <summary>
		/// Each touch gets its own handler and its own releaseFinger flag, so one drag triggers at
		/// most one turn.
		/// </summary>
		void FingerDown(Element sender, Event evnt) {
			var fts = evnt.addParams as FingerTouchState;
			bool releaseFinger = false;

			fts.onUpdate += (f) => {
				if (releaseFinger) return;
				// The drag distance is measured in screen heights; on a 1080-pixel-high screen, a
				// 120-pixel drag left gives -0.111 and calls TurnNext.
				float offset = (f.position.x - f.startPosition.x) / LanteTra.UI.GUI.active.screenHeight;
				if (offset<-0.1f) { TurnNext();  releaseFinger = true; }
				if (offset> 0.1f) { TurnPrev();  releaseFinger = true; }
				return;
			};
		}

		public override void Update () {
			base.Update();

			switch (routine) {
				case Routine.idle: break;

				// Everything shifts left: slot 1 shrinks to nothing, the centre slot moves to the
				// left side, the right slot moves to the centre, and slot 4 grows from 0 to side
				// scale, 0.35 at progress 0.5.
				case Routine.scrollNext: {
					routineProgress += Time.deltaTime * scrollAnimationSpeed;

					if (routineProgress < 1.0f) {
						float osin = curveSin.Evaluate(routineProgress);
						float ocos = curveCos.Evaluate(routineProgress);

						float s,c;
						s = sideLabelScale  * (1-routineProgress);
						c = 1 - sideColorOffset*ocos;
						typesHolder[1].scale = new Vector2(s,s);
						typesHolder[1].     center = new Unit(-sideLabelOffset*ocos,SUnit.screenHeight);

						// When ocos is 1 this gives the full centre scale of 0.7 + 0.3 = 1.0; when
						// it is 0 it gives the side scale of 0.7.
						s = sideLabelScale + sideLabelDownScale*ocos;
						c = 1 - sideColorOffset*osin;
						typesHolder[2].scale = new Vector2(s,s);
						typesHolder[2].     center = new Unit(-sideLabelOffset*osin,SUnit.screenHeight);
						typesHolder[2].firstChild.color = new Color(c,c,c);

						s = sideLabelScale + sideLabelDownScale*osin;
						c = sideColor + sideColorOffset*osin;
						typesHolder[3].scale = new Vector2(s,s);
						typesHolder[3].     center = new Unit(sideLabelOffset*ocos,SUnit.screenHeight);
						typesHolder[3].firstChild.color = new Color(c,c,c);

						s = sideLabelScale  *  routineProgress;
						typesHolder[4].scale = new Vector2(s,s);
						typesHolder[4].     center = new Unit(sideLabelOffset*osin,SUnit.screenHeight);

					} else {
						// The resting layout that RebuildLables restores matches the animation's
						// end state, so the slots can snap back while the labels move up one name;
						// the index wraps from 6 to 0.
						routine = Routine.idle;
						currentIndex = (currentIndex+1) % paintNames.Length;
						Application.ExecuteBeforeUpdate( RebuildLables );
						// Only finished scrolls raise the event, so listeners see each change
						// once, after the animation ends.
						onPaintPartitionChanged?.Invoke( paintPartition[currentIndex] );
						ShowArrows();
					}
					break;
				}

				// Mirrors scrollNext: slot 0 grows in from the left, the left and centre slots
				// move right, and slot 3 shrinks away.
				case Routine.scrollPrev: {
					routineProgress += Time.deltaTime * scrollAnimationSpeed;

					if (routineProgress < 1.0f) {
						float osin = curveSin.Evaluate(routineProgress);
						float ocos = curveCos.Evaluate(routineProgress);

						float s,c;
						s = sideLabelScale  *  routineProgress;
						typesHolder[0].scale = new Vector2(s,s);
						typesHolder[0].     center = new Unit(-sideLabelOffset*osin,SUnit.screenHeight);

						s = sideLabelScale + sideLabelDownScale*osin;
						c = sideColor + sideColorOffset*osin;
						typesHolder[1].scale = new Vector2(s,s);
						typesHolder[1].     center = new Unit(-sideLabelOffset*ocos,SUnit.screenHeight);
						typesHolder[1].firstChild.color = new Color(c,c,c);

						s = sideLabelScale + sideLabelDownScale*ocos;
						c = sideColor + sideColorOffset*ocos;
						typesHolder[2].scale = new Vector2(s,s);
						typesHolder[2].     center = new Unit(sideLabelOffset*osin,SUnit.screenHeight);
						typesHolder[2].firstChild.color = new Color(c,c,c);
	
						s = sideLabelScale * (1-routineProgress);
						typesHolder[3].scale = new Vector2(s,s);
						typesHolder[3].     center = new Unit(sideLabelOffset*ocos,SUnit.screenHeight);
			

					} else {
						routine = Routine.idle;
						// Adding Length before % keeps the index non-negative: from 0 it wraps to
						// (0 - 1 + 7) % 7 = 6.
						currentIndex = (currentIndex-1+paintNames.Length) % paintNames.Length;
						Application.ExecuteBeforeUpdate( RebuildLables );
						onPaintPartitionChanged?.Invoke( paintPartition[currentIndex] );
						ShowArrows();
					}
					break;
				}
			}
		}

		/// <summary>
		/// Clearing the event drops every subscriber, so listeners are no longer referenced once
		/// this element is removed.
		/// </summary>
		public override void Remove () {
			base.Remove();
			onPaintPartitionChanged =  null;
		}
	}
}
