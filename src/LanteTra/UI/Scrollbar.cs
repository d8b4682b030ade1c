/*
 * Builds a mesh-drawn scrollbar made of a track, two arrows and a three-part thumb, and keeps a
 * value that runs from 0 to the total length minus the slice length. Arrow presses, track presses,
 * the mouse wheel, thumb drags, content drags and inertia all change that value, and each change
 * ends in a change event. When SetAnchorElement has linked an element, that event writes the value
 * into the element's scroll offset, and the element's rebuilds feed the range back through
 * AnchorRebuild. SetSize places the 24 vertices from the style and the current value, and
 * MouseMove hit-tests against that same layout. Update rebuilds the UVs after hover changes and
 * applies inertial motion. Scrollbar_Style holds the pixel geometry and atlas rectangles, and
 * provides a shared default.
 */
using System;

using UnityEngine;

namespace LanteTra.UI {
	/// <summary>
	/// The value is measured in content units. The thumb's pixel size and position are derived from
	/// the value, _sliceLength and _totalLength each time SetSize runs.
	/// </summary>
	public class Scrollbar : MeshRendererElement {
		
		public float totalLength {
			get {
				return _totalLength;
			}
			// This does not re-clamp the current value, so a smaller range takes effect only on
			// the next value assignment or step.
			set {
				_totalLength = value;
				bNeedRebuild = true;
			}
		}
		
		public float value {
			get {
				return _current;
			}
			// The upper bound is applied first, then the lower. With total 10 and slice 3,
			// assigning 9 gives 7 and assigning -2 gives 0. If the slice exceeds the total, the
			// upper bound is negative and the result ends at 0. Every assignment raises a change
			// event, even when the value does not change.
			set {
				_current = value;
				if (_current > _totalLength - _sliceLength) {
					_current = _totalLength - _sliceLength;
				}
				if (_current < 0f) {
					_current = 0f;
				}
				
				
				bNeedRebuild = true;
				
				Event evnt = new Event();
				evnt.eventType = EventType.change;
				this.Event(evnt);
			}
		}
		/// <summary>
		/// Handlers receive this scrollbar as the sender and the change event. OnChange and
		/// OnChange_Remove return the element so that calls can be chained.
		/// </summary>
		private event EventHandler onChange;
		public Element OnChange(EventHandler handler) {
			onChange += handler;
			return this;
		}
		public Element OnChange_Remove(EventHandler handler) {
			onChange -= handler;
			return this;
		}
		/// <summary>
		/// Raises the change event without touching the value, for code paths that write _current
		/// directly.
		/// </summary>
		public Element Change_Emul() {
			Event evnt = new Event();
			evnt.eventType = EventType.change;
			this.Event(evnt);
			return this;
		}
		/// <summary>
		/// Change events go only to the local handlers, and every other event type is passed to the
		/// base class.
		/// </summary>
		public override void Event(Event evnt) {
			switch (evnt.eventType) {
				case EventType.change:
					if (onChange != null) {
						onChange(this, evnt);
					}
					break;
				default:
					base.Event(evnt);
					break;
			}
		}
		
		/// <summary>
		/// Rounding step for thumb drags, used only while descretState is true.
		/// </summary>
		public float		descretStep = 1f;
		/// <summary>
		/// The visible part of the content, in the same units as _totalLength. It also sets the
		/// thumb's share of the track.
		/// </summary>
		private float		_sliceLength;
		/// <summary>
		/// The thumb middle's pixel length and the thumb's pixel offset past the first arrow. Both
		/// are computed in SetSize and reused by MouseMove for hit testing.
		/// </summary>
		private float		sliderWidth;
		private float		sliderOffset;
		private float		_current;
		private float		_totalLength;
		/// <summary>
		/// The bar's pixel length along its scroll axis, as stored by SetSize.
		/// </summary>
		private float 		lastHeight;
		public float		smallStep;
		public float		bigStep;
		/// <summary>
		/// When true, a bar within 5 units of the end stays pinned to the end as the anchor's
		/// content grows.
		/// </summary>
		public bool			allowSnap;
		/// <summary>
		/// Seconds the current press has been held, used for auto-repeat in MousePress.
		/// </summary>
		private float		activeTime;
		/// <summary>
		/// The part under the pointer: 0 is the track before the thumb, 1 the first arrow, 2 the
		/// last arrow, 3 the thumb and 4 the track after the thumb.
		/// </summary>
		private int			elementHover;
		private int			lastElemMdown;
		private float		lastStartDrugPosition;
		private float		lastStartDrugValue;
		/// <summary>
		/// Content units per track pixel, used to turn thumb drags into value changes.
		/// </summary>
		private float		unitByPixel;
		/// <summary>
		/// Units per second for inertial scrolling in Update. Anchor drags set it, while wheel
		/// input and presses reset it to zero.
		/// </summary>
		public  float		scrollingSpeed;
		private Scrollbar_Style	currentStyle;
		/// <summary>
		/// True while the pointer is over the bar, which makes Update pick the Active rectangles
		/// instead of the plain ones.
		/// </summary>
		private bool		hoverHow;
		/// <summary>
		/// Asks the next Update to rebuild the UVs.
		/// </summary>
		private bool		changeTexture;
		public bool			descretState;
		
		/// <summary>
		/// Six quads of four vertices each, in this order: track, first arrow, last arrow, thumb
		/// start cap, thumb middle, thumb end cap. The uv array follows the same order.
		/// </summary>
		UnityEngine.Vector3[]	vertex;
		UnityEngine.Vector2[]	uv;
		
		/// <summary>
		/// Builds the mesh topology once. Vertex positions stay at zero until SetSize lays them
		/// out, and setting changeTexture makes the first Update fill in the UVs.
		/// </summary>
		public	Scrollbar(Scrollbar_Style style) {
			cashedObject.meshRenderer.sharedMaterial = 
				material = GetMaterial(shaderNormal);
			elementHover = 0;
			material.SetTexture("_MainTex", style.texture);
			
			material.SetFloat("_TopCrop", -1);
			material.SetFloat("_BotCrop", 9999);
			material.SetFloat("_LeftCrop", -1);
			material.SetFloat("_RightCrop", 9999);
			
			lastHeight = 0;
			_totalLength = 10;
			_sliceLength = 3;
			_current = 0;
			
			smallStep = 0.5f;
			// A page step starts as one slice, and AnchorRebuild later replaces both step sizes.
			bigStep = _sliceLength;
			
			currentStyle = style;
			vertex	= new UnityEngine.Vector3[24];
			uv		= new UnityEngine.Vector2[24];
			// Each quad gets two triangles, (n, n+1, n+2) and (n, n+2, n+3), so the six quads need
			// 36 indices.
			int[] triangles	= new int[36];
			allowSnap = true;
			hoverHow = false;
			
			triangles[0]	= 0;
			triangles[1]	= 1;
			triangles[2]	= 2;
			
			triangles[3]	= 0;
			triangles[4]	= 2;
			triangles[5]	= 3;
			
			triangles[6]	= 4;
			triangles[7]	= 5;
			triangles[8]	= 6;
			
			triangles[9]	= 4;
			triangles[10]	= 6;
			triangles[11]	= 7;
			
			triangles[12]	= 8;
			triangles[13]	= 9;
			triangles[14]	= 10;
			
			triangles[15]	= 8;
			triangles[16]	= 10;
			triangles[17]	= 11;
			
			triangles[18]	= 12;
			triangles[19]	= 13;
			triangles[20]	= 14;
			
			triangles[21]	= 12;
			triangles[22]	= 14;
			triangles[23]	= 15;
			
			//центральный слайдер
			triangles[24]	= 16;
			triangles[25]	= 17;
			triangles[26]	= 18;
			
			triangles[27]	= 16;
			triangles[28]	= 18;
			triangles[29]	= 19;
			
			triangles[30]	= 20;
			triangles[31]	= 21;
			triangles[32]	= 22;
			
			triangles[33]	= 20;
			triangles[34]	= 22;
			triangles[35]	= 23;
			
			UnityEngine.Mesh msh = cashedObject.mesh;
			
			msh.vertices	= vertex;
			msh.triangles	= triangles;
			msh.uv			= uv;
			msh.RecalculateBounds();
			msh.RecalculateNormals();
			
			changeTexture	= true;
			RenderMode_Reset();
		}

		/// <summary>
		/// The anchor's content bounds and size as last seen by AnchorRebuild, used to skip the
		/// work when neither has changed.
		/// </summary>
		UnityEngine.Vector2 anchorCurrentBounds;
		UnityEngine.Vector2 anchorCurrentSize;
		Element anchor;
		
		public Scrollbar SetSnapAllow(bool allow = true) {
			allowSnap = allow;
			
			return this;
		}
		
		public Scrollbar AddScrollZone(Element anchor) {
			return this;
		}
		/// <summary>
		/// Links the bar both ways: anchor rebuilds resize the range, and this bar's change events
		/// write the value into the anchor's scroll offset. Each call adds both handlers again.
		/// </summary>
		public Scrollbar SetAnchorElement(Element anchor) {
			this.anchor = anchor;
			anchor.OnRebuild(AnchorRebuild);
			
			OnChange(ListOnScroll);
			return this;
		}
		public float sliceLength {
			get {
				return _sliceLength;
			}
			set {
				_sliceLength = value;
				bNeedRebuild = true;
			}
		}
		
		
		/// <summary>
		/// The viewport size becomes the slice and the content bounds become the total, so the
		/// value range is the content length minus the viewport length. For a viewport of 200,
		/// bigStep becomes 195 and smallStep 15.6.
		/// </summary>
		public void AnchorRebuild(Element sender, Event evnt) {
			//проверяем сколько можно будет скролить
			UnityEngine.Vector2 chBounds = anchor.childBounds;
			UnityEngine.Vector2 panel = anchor.v2Size;
			
			// Uses exact vector equality, so any change in either vector re-derives the steps and
			// the range.
			if (anchorCurrentBounds == chBounds && anchorCurrentSize == panel) return;
			
			anchorCurrentBounds = chBounds;
			anchorCurrentSize = panel;

			if (currentStyle.orientation == Scrollbar_Style.Orientation.vertical) {//vertical
				// Evaluated before the new sizes are applied. With total 500, slice 200 and value
				// 297, 297 >= 295, so the bar counts as at the end, and after the content grows to
				// 600 the value becomes 400.
				bool scrollDown = _current >= _totalLength - _sliceLength - 5f && allowSnap;

				bigStep = (sliceLength = anchor.v2Size.y) - 5f;
				smallStep = bigStep * 0.08f;
				totalLength = chBounds.y;
				
				// The bar is shown only when the content is longer than the viewport.
				if (sliceLength < totalLength) {
					Show();
				} else {
					Hide();
				}
				
				// Runs after the new total and slice are stored, so the value setter clamps
				// against the new range.
				if (scrollDown) {
					value = _totalLength - _sliceLength;
				}
			}  else if (currentStyle.orientation == Scrollbar_Style.Orientation.horizontal) {
	//horizontal
				bool scrollDown = _current >= _totalLength - _sliceLength - 5f && allowSnap;

				bigStep = (sliceLength = anchor.v2Size.x) - 5f;
				smallStep = bigStep * 0.08f;

				totalLength = chBounds.x;
				
				if (sliceLength < totalLength) {
					Show();
				} else {
					Hide();
				}
				
				if (scrollDown) {
					value = _totalLength - _sliceLength;
				}
			}
		}
		
		//устанавливаем значения скрола листу, к которому привязаны 
		//положение скрола
		void ListOnScroll(Element sender, Event evnt) {
			// Writes the value along the style's axis, and does nothing until SetAnchorElement has
			// supplied an anchor.
			if (anchor != null) {
				if (currentStyle.orientation == Scrollbar_Style.Orientation.vertical) {
					anchor.scrollY = this.value;
				} else if (currentStyle.orientation == Scrollbar_Style.Orientation.horizontal) {
					anchor.scrollX = this.value;
				}
			}
		}
		//прокрутка колесом
		void ListOnMouseWheel(Element sender, Event evnt) {
			owner.CaptureScroll();
			// Setting the speed to zero stops any inertial scroll already in progress.
			scrollingSpeed = 0;
			
			// Each wheel unit moves ten small steps against the sign of addParams. With smallStep
			// 15.6 and addParams 1, the value drops by 156.
			_current -= smallStep * (float)evnt.addParams * 10f;
			bNeedRebuild = true;
			if (_current > _totalLength - _sliceLength) {
				_current = _totalLength - _sliceLength;
			}
			if (_current < 0f) {
				_current = 0f;
			}
			// Assigning through value clamps again and raises the change event that updates the
			// anchor.
			value = _current;
		}

		/// <summary>
		/// While true, Update skips inertial motion. It is set during an anchor drag and cleared on
		/// release.
		/// </summary>
		bool blockInertial;
		
		private float lastStartDrugAnchorPosition = 0f;
		private float lastStartDrugAnchorValue = 0f;
		private float tapLastValue;
		/// <summary>
		/// Starts a content drag when addParams is 0: it records the pointer coordinate and the
		/// value, and freezes inertia. Movement stays off until the pointer travels more than 10
		/// pixels, so a tap does not scroll.
		/// </summary>
		void MouseDownOnAnchor(Element sender, Event evnt) {
			if (evnt.defaultCanceled) return;
			
			switch ((int)evnt.addParams) {
				case 0:
					allowmoving = false;
					lastStartDrugAnchorPosition = currentStyle.orientation == Scrollbar_Style.Orientation.vertical ? Cursor.position.y : Cursor.position.x;
					lastStartDrugAnchorValue = this._current;
					tapLastValue = _current;
					blockInertial = true;
				break;
			}
		}
		private bool allowmoving = false;
		void BodyAnchorMouceMove(Element sender, Event evnt) {
			
			float currentPointerPos = currentStyle.orientation == Scrollbar_Style.Orientation.vertical ? Cursor.position.y : Cursor.position.x;

			
			// The threshold test runs even for canceled events, but the value moves only when the
			// event is not canceled.
			if (!allowmoving && Mathf.Abs(lastStartDrugAnchorPosition - currentPointerPos) > 10) {
				allowmoving = true;
			}
			if (!evnt.defaultCanceled && allowmoving) {
				// The value moves one unit per pixel, opposite to the pointer. Starting at value
				// 50 and position 300, a pointer at 270 gives 80.
				float newVal = lastStartDrugAnchorValue + (lastStartDrugAnchorPosition - currentPointerPos);
				value = newVal;

				// Speed is the change since the last sample divided by the frame time.
				// tapLastValue takes the clamped value, so the next sample starts from where the
				// bar actually is.
				scrollingSpeed = (newVal - tapLastValue) / Time.deltaTime;
				tapLastValue = _current;
				Change_Emul();
			}
		}
		/// <summary>
		/// Releasing lets Update carry on with the last measured scrollingSpeed as inertia.
		/// </summary>
		void BodyAnchorMouceUp(Element sender, Event evnt) {
			if (!evnt.defaultCanceled) {
				allowmoving = true;
				blockInertial = false;
			}
		}
		/// <summary>
		/// Forces the cross-axis size to backWidth, then lays out all 24 vertices from the style,
		/// the given length and the current value.
		/// </summary>
		public override Element SetSize(UnityEngine.Vector2 v2NS) {




			// unitV spans the bar's width and secondV its length. A vertical bar uses x across and
			// y along. A horizontal bar runs along x, with its width going down from y = backWidth
			// through zeroV.
			UnityEngine.Vector2 unitV = new UnityEngine.Vector2(0f, -1f);
			UnityEngine.Vector2 secondV = new UnityEngine.Vector2(1f, 0f);
			UnityEngine.Vector2 zeroV = new UnityEngine.Vector2(0f, currentStyle.backWidth);

			if (currentStyle.orientation == Scrollbar_Style.Orientation.vertical) {
				v2NS.x = currentStyle.backWidth;
				unitV = new UnityEngine.Vector2(1f, 0f);
				secondV = new UnityEngine.Vector2(0f, 1f);
				zeroV = Vector2.zero;
				lastHeight = v2NS.y;
			} else  {
				v2NS.y = currentStyle.backWidth;
				
				lastHeight = v2NS.x;
			}
			base.SetSize(v2NS);
			
			
			vertex[0] = unitV * 0f + secondV * currentStyle.arrowHeight + zeroV;
			vertex[1] = unitV * currentStyle.backWidth + secondV * currentStyle.arrowHeight + zeroV;
			vertex[2] = unitV * currentStyle.backWidth + secondV * (lastHeight - currentStyle.arrowHeight) + zeroV;
			vertex[3] = unitV * 0f + secondV * (lastHeight - currentStyle.arrowHeight) + zeroV;
			
			vertex[4] = unitV * currentStyle.arrowOffset + secondV * 0f + zeroV;
			vertex[5] = unitV * (currentStyle.arrowWidth + currentStyle.arrowOffset) + secondV * 0f + zeroV;
			vertex[6] = unitV * (currentStyle.arrowWidth + currentStyle.arrowOffset) + secondV * currentStyle.arrowHeight + zeroV;
			vertex[7] = unitV * currentStyle.arrowOffset + secondV * currentStyle.arrowHeight + zeroV;
			
			vertex[8] = unitV * currentStyle.arrowOffset + secondV * (lastHeight - currentStyle.arrowHeight) + zeroV;
			vertex[9] = unitV * (currentStyle.arrowWidth + currentStyle.arrowOffset) + secondV * (lastHeight - currentStyle.arrowHeight) + zeroV;
			vertex[10] = unitV * (currentStyle.arrowWidth + currentStyle.arrowOffset) + secondV * lastHeight + zeroV;
			vertex[11] = unitV * currentStyle.arrowOffset + secondV * lastHeight + zeroV;

			// Track pixels left for the thumb once both arrows and both caps are taken out: a
			// length of 200 with 27-pixel arrows and 15-pixel caps gives 116.
			float totalSlideDistance = lastHeight - currentStyle.arrowHeight - currentStyle.arrowHeight - currentStyle.sliderCapHeight - currentStyle.sliderCapHeight;
			// The thumb middle gets the visible share of that track, capped at the whole track and
			// held to at least 3 pixels. A slice of 3 out of a total of 10 gives 34.8.
			float homePercent = _sliceLength / _totalLength;
			if (homePercent > 1) homePercent = 1;
			sliderWidth = totalSlideDistance * homePercent;
			if (sliderWidth < 3) sliderWidth = 3;

			float maximumSlideDistance = totalSlideDistance - sliderWidth;
			
			// The offset is proportional to the value within its range, so value 3.5 of range 7
			// with 81.2 free pixels gives 40.6. The result is then clamped into 0 to the free
			// pixels.
			sliderOffset = maximumSlideDistance * _current / (_totalLength - _sliceLength);
			if (sliderOffset < 0) sliderOffset = 0;
			if (sliderOffset > maximumSlideDistance) sliderOffset = maximumSlideDistance;
			
			// Spreads the full total over the track, thumb included: 10 units over 116 pixels is
			// about 0.086 units per pixel.
			unitByPixel = _totalLength / totalSlideDistance;
			//ползунок
			vertex[12] = unitV * currentStyle.arrowOffset + secondV * (currentStyle.arrowHeight + sliderOffset) + zeroV;
			vertex[13] = unitV * (currentStyle.arrowWidth + currentStyle.arrowOffset) + secondV * (currentStyle.arrowHeight + sliderOffset) + zeroV;
			vertex[14] = unitV * (currentStyle.arrowWidth + currentStyle.arrowOffset) + secondV * (currentStyle.arrowHeight + sliderOffset + currentStyle.sliderCapHeight) + zeroV;
			vertex[15] = unitV * currentStyle.arrowOffset + secondV * (currentStyle.arrowHeight + sliderOffset + currentStyle.sliderCapHeight) + zeroV;
			
			// The thumb quads follow one another along the length: the start cap, then the middle
			// of sliderWidth, then the end cap, all shifted by the first arrow and sliderOffset.
			vertex[16] = unitV * currentStyle.arrowOffset + secondV * (currentStyle.arrowHeight + sliderOffset + currentStyle.sliderCapHeight) + zeroV;
			vertex[17] = unitV * (currentStyle.arrowWidth + currentStyle.arrowOffset) + secondV * (currentStyle.arrowHeight + sliderOffset + currentStyle.sliderCapHeight) + zeroV;
			vertex[18] = unitV * (currentStyle.arrowWidth + currentStyle.arrowOffset) + secondV * (currentStyle.arrowHeight + sliderOffset + currentStyle.sliderCapHeight + sliderWidth) + zeroV;
			vertex[19] = unitV * currentStyle.arrowOffset + secondV * (currentStyle.arrowHeight + sliderOffset + currentStyle.sliderCapHeight + sliderWidth) + zeroV;
			
			vertex[20] = unitV * currentStyle.arrowOffset + secondV * (currentStyle.arrowHeight + sliderOffset + currentStyle.sliderCapHeight + sliderWidth) + zeroV;
			vertex[21] = unitV * (currentStyle.arrowWidth + currentStyle.arrowOffset) + secondV * (currentStyle.arrowHeight + sliderOffset + currentStyle.sliderCapHeight + sliderWidth) + zeroV;
			vertex[22] = unitV * (currentStyle.arrowWidth + currentStyle.arrowOffset) + secondV * (currentStyle.arrowHeight + sliderOffset + currentStyle.sliderCapHeight + currentStyle.sliderCapHeight + sliderWidth) + zeroV;
			vertex[23] = unitV * currentStyle.arrowOffset + secondV * (currentStyle.arrowHeight + sliderOffset + currentStyle.sliderCapHeight + currentStyle.sliderCapHeight + sliderWidth) + zeroV;
		
			// Only the vertices are replaced here. The triangles stay as the constructor set them,
			// and Update handles the UVs.
			UnityEngine.Mesh msh = cashedObject.mesh;
			msh.vertices = vertex;
			msh.RecalculateBounds();
			msh.RecalculateNormals();
			
			return this;
		}
		void MouseOver(Element sender, Event evnt) {
			if (evnt.defaultCanceled) return;
			// A hover change only marks the UVs for rebuild, and Update applies it.
			changeTexture = true;
			hoverHow = true;
		}
		void MouseOut(Element sender, Event evnt ) {
			if (evnt.defaultCanceled) return;
			changeTexture = true;
			hoverHow = false;
			elementHover = 0;
		}
		/// <summary>
		/// When addParams is 0, this stops inertia, restarts the repeat timer and remembers the
		/// pressed part. On the thumb it also records the drag start for BodyMouceMove.
		/// </summary>
		void MouseDown(Element sender, Event evnt) {
			if (evnt.defaultCanceled) return;
			
			switch ((int)evnt.addParams) {
				case 0:
					scrollingSpeed = 0;
					activeTime = 0;
					lastElemMdown = elementHover;
					if (elementHover == 3) {
						lastStartDrugPosition = currentStyle.orientation == Scrollbar_Style.Orientation.vertical ? Cursor.position.y : Cursor.position.x;
						lastStartDrugValue = this._current;
					}
					break;
				default:
					break;
			}		
		}
		/// <summary>
		/// Acts only while the pointer stays on the part first pressed, and never for the thumb,
		/// which BodyMouceMove drags instead.
		/// </summary>
		void MousePress(Element sender, Event evnt) {
			if (evnt.defaultCanceled) return;
			if (lastElemMdown != elementHover) return;
			if (lastElemMdown == 3) return;
			
			// On the track the thumb moves under the pointer, so hover is refreshed first. Once
			// the thumb reaches the pointer the part no longer matches, and paging stops on the
			// next call.
			if (elementHover == 0 || elementHover == 4) {
				MouseMove(sender, evnt);
			}

			switch ((int)evnt.addParams) {
				case 0:
				// Auto-repeat: the first call steps at once, and the next waits until 0.3 s of
				// held time. The timer is then set back to 0.23, so later steps come about every
				// 0.07 s.
				if (activeTime == 0 || activeTime > 0.3f) {
					if (activeTime > 0.2f) activeTime = 0.23f;
					
					// Arrows move by smallStep and track presses by bigStep, toward the pressed
					// side.
					if (elementHover == 1) {
						_current -= smallStep;
					} else if (elementHover == 2) {
						_current += smallStep;
					} else if (elementHover == 0) {
						_current -= bigStep;
					} else if (elementHover == 4) {
						_current += bigStep;
					}
					bNeedRebuild = true;

					if (_current > _totalLength - _sliceLength) {
						_current = _totalLength - _sliceLength;
					}
					if (_current < 0f) {
						_current = 0f;
					}
					Change_Emul();
				}
				
				activeTime += Time.deltaTime;
				
				break;
			}
			
			
		}
		/// <summary>
		/// Hit-tests the pointer along the axis using the last SetSize layout. With 27-pixel
		/// arrows, length 200, offset 40.6, thumb 34.8 and 15-pixel caps, the thumb covers 67.6 to
		/// 132.4, and 173 or more is the last arrow. Positions between the first arrow and the
		/// thumb fall through to 0.
		/// </summary>
		void MouseMove(Element sender, Event evnt) {
			if (evnt.defaultCanceled) return;
			
			float cThumb = currentStyle.orientation == Scrollbar_Style.Orientation.vertical ? 
					evnt.relCursorPoint.y : evnt.relCursorPoint.x;
			int newHover = 0;
			if (cThumb <= currentStyle.arrowHeight) {
				newHover = 1;
			} else if (cThumb >= lastHeight - currentStyle.arrowHeight) {
				newHover = 2;
			} else if (cThumb >= sliderOffset + currentStyle.arrowHeight 
				&& cThumb <= sliderWidth + sliderOffset + currentStyle.arrowHeight + currentStyle.sliderCapHeight * 2) {
					newHover = 3;
			} else if (cThumb > sliderWidth + sliderOffset + currentStyle.arrowHeight + currentStyle.sliderCapHeight * 2) {
				newHover = 4;
			}
			
			// Only a real change of part asks for a UV rebuild.
			if (newHover != elementHover) {
				elementHover = newHover;
				changeTexture = true;
			}
		}
		
		/// <summary>
		/// Converts pointer travel since the thumb press into units, so moving 58 pixels at 0.086
		/// units per pixel adds about 5 to the start value.
		/// </summary>
		void BodyMouceMove(Element sender, Event evnt) {
			if (evnt.defaultCanceled) return;
			
			float currentPointerPos = currentStyle.orientation == Scrollbar_Style.Orientation.vertical ? 
				Cursor.position.y : Cursor.position.x;

			float newVal = lastStartDrugValue + (currentPointerPos - lastStartDrugPosition) * unitByPixel;
			
			// With descretStep 1, a computed 4.6 becomes 5.
			if (descretState) {
				newVal = Mathf.Round(newVal / descretStep) * descretStep;
			}
			
			value = newVal;
		}
		void BodyMouceUp(Element sender, Event evnt) {
			if (evnt.defaultCanceled) return;
			
		}
		 
		public override void Update() {
			base.Update();
			
			// UVs are rebuilt only after hover or part changes, not on every frame.
			if (changeTexture) {
				changeTexture = false;
				
				// This local _current hides the value field and holds the rectangle chosen for
				// each quad in turn.
				StyleRect _current = currentStyle.trackerRect;
				float pw = 1f, 
					ph = 1f;
					
				// Dividing by the texture size turns pixel rectangles into 0-to-1 texture
				// coordinates. Without a texture both factors stay 1.
				if (currentStyle.texture != null) pw = 1f / currentStyle.texture.width;
				if (currentStyle.texture != null) ph = 1f / currentStyle.texture.height;
					
				if (!hoverHow) {
					_current = currentStyle.trackerRect;
				}
					
				//фон трекера
				uv[0] = new UnityEngine.Vector2(_current.left * pw, 1f - _current.bottom * ph);
				// Rows are flipped as 1 minus the scaled value, which measures the rectangles'
				// rows from the top of the texture.
				uv[1] = new UnityEngine.Vector2(_current.left * pw, 1f - _current.top * ph);
				uv[2] = new UnityEngine.Vector2(_current.right * pw, 1f - _current.top * ph);
				uv[3] = new UnityEngine.Vector2(_current.right * pw, 1f - _current.bottom * ph);
					
				//кнопки вверх
				if (!hoverHow) {
					_current = currentStyle.upBtnRect;
				} else {
					_current = currentStyle.upBtnRectActive;
				}
				// The Hover rectangle overrides both the plain and the Active choice while this
				// part is under the pointer.
				if (elementHover == 1) {
					_current = currentStyle.upBtnRectHover;
				}
				
				uv[4] = new UnityEngine.Vector2(_current.left * pw, 1f - _current.bottom * ph);
				uv[5] = new UnityEngine.Vector2(_current.left * pw, 1f - _current.top * ph);
				uv[6] = new UnityEngine.Vector2(_current.right * pw, 1f - _current.top * ph);
				uv[7] = new UnityEngine.Vector2(_current.right * pw, 1f - _current.bottom * ph);

				//кнопки вниз
				if (!hoverHow) {
					_current = currentStyle.dwnBtnRect;
				} else {
					_current = currentStyle.dwnBtnRectActive;
				}
				if (elementHover == 2) {
					_current = currentStyle.dwnBtnRectHover;
				}
				
				uv[8] = new UnityEngine.Vector2(_current.left * pw, 1f - _current.bottom * ph);
				uv[9] = new UnityEngine.Vector2(_current.left * pw, 1f - _current.top * ph);
				uv[10] = new UnityEngine.Vector2(_current.right * pw, 1f - _current.top * ph);
				uv[11] = new UnityEngine.Vector2(_current.right * pw, 1f - _current.bottom * ph);
				
				//ползунок верх
				if (!hoverHow) {
					_current = currentStyle.sliderTop;
				} else {
					_current = currentStyle.sliderTopActive;
				}
				// All three thumb sections switch to their Hover rectangles together while the
				// thumb is hovered.
				if (elementHover == 3) {
					_current = currentStyle.sliderTopHover;
				}
				
				uv[12] = new UnityEngine.Vector2(_current.left * pw, 1f - _current.bottom * ph);
				uv[13] = new UnityEngine.Vector2(_current.left * pw, 1f - _current.top * ph);
				uv[14] = new UnityEngine.Vector2(_current.right * pw, 1f - _current.top * ph);
				uv[15] = new UnityEngine.Vector2(_current.right * pw, 1f - _current.bottom * ph);
				
				//ползунок середина
				if (!hoverHow) {
					_current = currentStyle.sliderMiddle;
				} else {
					_current = currentStyle.sliderMiddleActive;
				}
				if (elementHover == 3) {
					_current = currentStyle.sliderMiddleHover;
				}
				
				uv[16] = new UnityEngine.Vector2(_current.left * pw, 1f - _current.bottom * ph);
				uv[17] = new UnityEngine.Vector2(_current.left * pw, 1f - _current.top * ph);
				uv[18] = new UnityEngine.Vector2(_current.right * pw, 1f - _current.top * ph);
				uv[19] = new UnityEngine.Vector2(_current.right * pw, 1f - _current.bottom * ph);
				
				//ползунок низ
				if (!hoverHow) {
					_current = currentStyle.sliderBottom;
				} else {
					_current = currentStyle.sliderBottomActive;
				}
				if (elementHover == 3) {
					_current = currentStyle.sliderBottomHover;
				}
				uv[20] = new UnityEngine.Vector2(_current.left * pw, 1f - _current.bottom * ph);
				uv[21] = new UnityEngine.Vector2(_current.left * pw, 1f - _current.top * ph);
				uv[22] = new UnityEngine.Vector2(_current.right * pw, 1f - _current.top * ph);
				uv[23] = new UnityEngine.Vector2(_current.right * pw, 1f - _current.bottom * ph);
				
				// Only the UVs are pushed, and the vertex layout from SetSize is left as it is.
				cashedObject.mesh.uv = uv;
			}


			//инерционная прокрутка тогда работает когда блокер Inertion выключен
			if (!blockInertial) {
				// Inertia runs only above 1 unit per second in either direction. Each frame moves
				// the value by speed times frame time and decays the speed toward zero. At 60 fps
				// a speed of 600 drops to about 550, and each step goes through the clamping,
				// event-raising setter.
				if (scrollingSpeed < -1 || scrollingSpeed > 1) {
				
					value += scrollingSpeed * Time.deltaTime;
					scrollingSpeed = Mathf.Lerp(scrollingSpeed, 0, Time.deltaTime * 5f);
				}
			}
			
		}
	}
	
	/// <summary>
	/// Pixel geometry and atlas rectangles for each part and state. standart is a shared default
	/// built once by the static constructor, with no texture assigned.
	/// </summary>
	public class Scrollbar_Style {
		static Scrollbar_Style() {
			standart = new Scrollbar_Style();
			standart.backWidth = 		27;
			standart.arrowWidth =	 		27;
			standart.arrowHeight =			27;
			standart.arrowOffset =			0;
			
			standart.sliderWidth =			27;
			standart.sliderCapHeight	=	15;
			standart.sliderOffset =			0;
			
			
			standart.orientation			= Scrollbar_Style.Orientation.vertical;


			standart.upBtnRect				= new StyleRect(34, 183, 61, 210, SUnit.pixel);
			standart.trackerRect			= new StyleRect(65, 183, 70, 210, SUnit.pixel);
			standart.dwnBtnRect				= new StyleRect(111, 183, 137, 210, SUnit.pixel);

			standart.sliderTop				= new StyleRect(75, 183, 90, 210, SUnit.pixel);
			standart.sliderMiddle			= new StyleRect(90, 183, 92, 210, SUnit.pixel);
			standart.sliderBottom			= new StyleRect(92, 183, 107, 210, SUnit.pixel);


			standart.upBtnRectActive		= new StyleRect(34, 183, 61, 210, SUnit.pixel);
			standart.trackerRectActive		= new StyleRect(65, 183, 70, 210, SUnit.pixel);
			standart.dwnBtnRectActive		= new StyleRect(111, 183, 137, 210, SUnit.pixel);

			standart.sliderTopActive		= new StyleRect(75, 183, 90, 210, SUnit.pixel);
			standart.sliderMiddleActive		= new StyleRect(90, 183, 92, 210, SUnit.pixel);
			standart.sliderBottomActive		= new StyleRect(92, 183, 107, 210, SUnit.pixel);
			
			standart.upBtnRectHover			= new StyleRect(34, 183, 61, 210, SUnit.pixel);
			standart.dwnBtnRectHover		= new StyleRect(111, 183, 137, 210, SUnit.pixel);

			standart.sliderTopHover			= new StyleRect(75, 183, 90, 210, SUnit.pixel);
			standart.sliderMiddleHover		= new StyleRect(90, 183, 92, 210, SUnit.pixel);
			standart.sliderBottomHover		= new StyleRect(92, 183, 107, 210, SUnit.pixel);
		}
		
		public enum Orientation {
			horizontal,
			vertical,
		}
		/// <summary>
		/// Sets the axis used for layout, hit testing, dragging and the anchor scroll offset that
		/// is written.
		/// </summary>
		public Orientation orientation;
		
		/// <summary>
		/// The cross-axis thickness that SetSize forces onto the element. arrowWidth and
		/// arrowOffset place the arrows and thumb across it, and arrowHeight is each arrow's length
		/// along the bar.
		/// </summary>
		public float backWidth;
		public float arrowWidth;
		public float arrowHeight;
		public float arrowOffset;
		
		public float sliderWidth;
		/// <summary>
		/// The length of each thumb end cap; the thumb's middle section stretches between the two
		/// caps.
		/// </summary>
		public float sliderCapHeight;
		public float sliderOffset;
		
		/// <summary>
		/// The atlas sampled by every part, whose size turns the pixel rectangles into texture
		/// coordinates.
		/// </summary>
		public UnityEngine.Texture texture;
		
		public StyleRect trackerRect;
		public StyleRect trackerRectActive;
	
		public StyleRect upBtnRect;
		public StyleRect dwnBtnRect;
	
		public StyleRect upBtnRectActive;
		public StyleRect dwnBtnRectActive;
	
		public StyleRect upBtnRectHover;
		public StyleRect dwnBtnRectHover;
	
		public StyleRect sliderTop;
    	public StyleRect sliderTopActive;
    	public StyleRect sliderTopHover;
    	
    	public StyleRect sliderMiddle;
    	public StyleRect sliderMiddleActive;
    	public StyleRect sliderMiddleHover;
    	
    	public StyleRect sliderBottom;
    	public StyleRect sliderBottomActive;
    	public StyleRect sliderBottomHover;
		
		public static Scrollbar_Style standart;
	}
}
