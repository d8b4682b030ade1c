/*
 * Draws a software mouse cursor as one static textured rect that follows the mouse. InitCursor
 * must run before position, type or UpdatePosition are used, and Reset removes the rect. Each
 * Update turns the mouse's bottom-up y into top-down GUI coordinates, clamps it to the screen,
 * stores it as position and moves the quad so its hot point lies on that spot. SetType chooses the
 * texture cell and hot point for a cursor kind.
 */
using UnityEngine;

namespace LanteTra.UI {
	public class Cursor : TexturedRect {
		private Vector2 hotPoint;
		CursorType _currentType;
		public bool hideCursor;

		static Cursor current = null;
		/// <summary>
		/// Private, so only InitCursor creates it; it starts at 30 by 30 pixels, at zIndex 100, and
		/// inactive.
		/// </summary>
		Cursor()  {
			SetSize(new Vector2(30, 30));
			gameObject.name = "cursor";
			hotPoint = Vector2.zero;
			UnityEngine.Cursor.visible = false;
			zIndex = 100;
			gameObject.SetActive(false);
			UnityEngine.Cursor.visible = true;
		}

		internal static void UpdatePosition() {
			current.Update();
		}

		public static Vector2 position {
			get{return current.v2Position;}
		}

		/// <summary>
		/// Setting this only stores the value; unlike SetType it changes neither the texture nor
		/// whether the object is shown.
		/// </summary>
		public static CursorType type {
			get{return current._currentType;}
			set {current._currentType = value;}
		}

		public static void InitCursor(){
			current = new Cursor();
		}

		public static void Reset() {
			// With no cursor it just clears the reference, so calling it twice does no harm.
			if(current != null)
				current.Remove();
			current = null;
		}

	#region interface
		public override void Update() {
			base.Update();

			Vector3 v = Input.mousePosition;
			// With a 600 pixel tall screen, a mouse at y 10 from the bottom becomes y 590 from the
			// top.
			v.y = CameraGUI.height - v.y;

			//bound cursor position inside screen
			if(v.x < 0) v.x = 0;
			// Keeps position on a real pixel, 0 to width-1 and 0 to height-1, even when the mouse
			// leaves the window.
			if(v.x > CameraGUI.width-1) v.x = CameraGUI.width-1;
			if(v.y < 0) v.y = 0;
			if(v.y > CameraGUI.height-1) v.y = CameraGUI.height-1;
			v2Position.x = v.x;
			v2Position.y = v.y;

			v.z = 5;
			// Shift by the hot point so that point, not the corner, sits under the mouse: hot
			// point (3,3) at mouse (100,50) puts the quad at (97,47).
			v.x -= hotPoint.x;
			v.y -= hotPoint.y;
			if(goTransform != null)
				goTransform.position = new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), 99.8f);  //use this option for avoidig artifacts of mesh offsets
		}

		public void SetType(CursorType ncur) {
			// The object is hidden on every call and only shown again when the type changes, so
			// repeating the current type leaves it hidden.
			gameObject.SetActive(false);
			UnityEngine.Cursor.visible = true;

			// hideCursor turns any requested type into none.
			if(hideCursor==true)
				ncur = CursorType.none;

			if(_currentType==ncur) {
				return;
			}else {
				gameObject.SetActive(true);
				_currentType = ncur;
			}
			ncur = CursorType.none;
			switch(ncur) {
			case CursorType.none:
					gameObject.SetActive(false);
					break;
			case CursorType.arrow:
					// Each case takes a 32 by 32 pixel cell of the cursor texture by its two
					// corners and sets the hot point inside that cell, which Update subtracts.
					SetTexture(null, new Vector2(0,0), new Vector2(32,32), SUnit.pixel);
					hotPoint = new Vector2(3,3);
					break;
			case CursorType.text:
					SetTexture(null, new Vector2(32,0), new Vector2(64,32), SUnit.pixel);
					hotPoint = new Vector2(16,16);
					break;
			case CursorType.pointer:
					SetTexture(null, new Vector2(0,32), new Vector2(32,64), SUnit.pixel);
					hotPoint = new Vector2(3,3);
					break;
			case CursorType.hand:
					SetTexture(null, new Vector2(32,32), new Vector2(64,64), SUnit.pixel);
					hotPoint = new Vector2(18,15);
					break;
			case CursorType.scrollLeft:
					SetTexture(null, new Vector2(64,0), new Vector2(96,32), SUnit.pixel);
					hotPoint = new Vector2(3,16);
					break;
			case CursorType.scrollRight:
					SetTexture(null, new Vector2(96,0), new Vector2(128,32), SUnit.pixel);
					hotPoint = new Vector2(30,16);
					break;
			case CursorType.scrollUp:
					SetTexture(null, new Vector2(64,32), new Vector2(96,64), SUnit.pixel);
					hotPoint = new Vector2(17,2);
					break;
			case CursorType.scrollDown:
					SetTexture(null, new Vector2(96,32), new Vector2(128,64), SUnit.pixel);
					hotPoint = new Vector2(17,30);
					break;
			case CursorType.move:
					SetTexture(null, new Vector2(0,64), new Vector2(32,96), SUnit.pixel);
					hotPoint = new Vector2(16,17);
					break;
			case CursorType.rotate:
					SetTexture(null, new Vector2(32,64), new Vector2(64,96), SUnit.pixel);
					hotPoint = new Vector2(16,17);
					break;
			case CursorType.getInfo:
					SetTexture(null, new Vector2(0,96), new Vector2(32,128), SUnit.pixel);
					hotPoint = new Vector2(0,0);
					break;
			case CursorType.useItem:
					SetTexture(null, new Vector2(96,64), new Vector2(128,96), SUnit.pixel);
					hotPoint = new Vector2(0,0);
					break;
			}
		}
	}
	#endregion
}
