/*
 * Lays out a tree of UI elements, turns touch input into bubbling events and tracks which element
 * has keyboard focus. Each Update first refreshes the screen size from CameraGUI and rebuilds
 * dirty elements through RebuildChild and RebuildElem, which work out size, position, z-index and
 * clip rect from units relative to the parent. Then, for each active finger, FingerHoverOnElement
 * walks the tree to find the element with the highest z-index under the finger. Down, move, drag,
 * hover, up and tap events go from that element up the parent chain through one shared Event
 * object. Roots can be stacked with PushRoot and PopRoot, string ids map to elements, and the
 * static active field holds the last instance constructed or activated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanteTra.Develop;

namespace LanteTra.UI{
	public class GUI{
		/// <summary>
		/// Largest distance in pixels between where a touch starts and ends for the release to also
		/// raise a tap event; static, so every instance shares it.
		/// </summary>
		public static float tapZoneSize;

		/// <summary>
		/// GetNextId pre-increments, so the first id handed out is 1.
		/// </summary>
		protected static int iIDGen = 0;
		
		/// <summary>
		/// Indexed by Unity touch fingerId; the list grows to cover the highest id seen and is
		/// cleared when no touches remain.
		/// </summary>
		private List< FingerTouchState > fingersState;

		/// <summary>
		/// Element that receives keyboard input; while non-null, KeyboardLocked and
		/// IsControlCaptured report true.
		/// </summary>
		protected Element focusElement;
		/// <summary>
		/// When set, the next Update calls rootNode.Update right after touch handling and returns,
		/// skipping focus input and the final rebuilds; the flag resets itself.
		/// </summary>
		public bool onlyUpdate;
		/// <summary>
		/// Compared with CameraGUI.version each Update; a mismatch triggers resize handling, and
		/// the constructor starts it at -99.
		/// </summary>
		private int cameraVersion;
		
		public float screenHeight;
		public float screenWidth;
		public float aspectRation;
		
		/// <summary>
		/// Highest curentZIndex seen in the current hover walk; reset to 0 before each finger.
		/// </summary>
		private int maxDeep;
		/// <summary>
		/// Result of the hover walk: the element with the highest z-index under the finger, or its
		/// eventReference.
		/// </summary>
		private Element _topElement;
		protected float hintDelay;
		/// <summary>
		/// Grows by frame time while bFlagMouseMove is false and resets to zero when it is true.
		/// </summary>
		private float currentHoverTime;
		protected int iLastHoverUID;
		public CursorType forcedCursor;
		public bool forseCursor;
		
		public Element rootNode;
		/// <summary>
		/// Separate root for 3D-space elements; eventReference sends its out-events to rootNode.
		/// </summary>
		public Element pRoot3dGUI;
		public Camera3D camera3d;

		public Environment environment;
		
		/// <summary>
		/// Maps string ids to elements; a second registration of an id is refused with a warning,
		/// so the first element stays.
		/// </summary>
		protected Dictionary<string, Element> htIdTable;

		protected Vector2 v2PastMouse;
		protected bool[] bMouseButtons;
		protected bool[] bMouseButtonsUp;
		protected bool[] bMouseButtonsDown;
		protected Vector2[] v2MDownPosition;
		protected bool[] bMouseClick;
		protected float mouseWheelOffset;
		protected bool bFlagMouseMove;

		/// <summary>
		/// Crop margins in pixels from each screen edge; the setters mark the camera pixel rect as
		/// stale so the next Update reapplies it.
		/// </summary>
		protected int _screenCropLeft;
		protected int _screenCropTop;
		protected int _screenCropRight;
		protected int _screenCropBottom;
		
		
		/// <summary>
		/// Set by CaptureScroll and cleared at the start of every Update.
		/// </summary>
		private bool scrollCaptured;
		
		protected bool needUpdateCameraCrop;
		
		protected Ray _mouseLookRay;

		/// <summary>
		/// Created lazily by PushRoot and set back to null when PopRoot empties it, so null means
		/// no saved roots.
		/// </summary>
		Stack< GUI_Stack_Layer > layersStack;
	
		/// <summary>
		/// Holds a hidden root saved by PushRoot until PopRoot or Remove.
		/// </summary>
		private class GUI_Stack_Layer{
			public Element root;
		}
		
		/// <summary>
		/// A single Event reused by every dispatch; each one overwrites its fields, so handlers see
		/// only the values for the current call.
		/// </summary>
		protected Event currentEvent;

		/// <summary>
		/// Set just before the release hover-out pass, so outer children are forced out even when
		/// the finger is still over them.
		/// </summary>
		private bool forcedFingerOut;
		/// <summary>
		/// Set by SetFocus and cleared at the start of Update.
		/// </summary>
		private bool focusWasSeted;

		/// <summary>
		/// environment must be assigned before CreateRootNode, which puts environment.ToString()
		/// into the root's name.
		/// </summary>
		public GUI(Environment plte){
			fingersState = new List< FingerTouchState >(10);
			currentEvent = new Event();
			
			environment = plte;

			rootNode = CreateRootNode();
			
			pRoot3dGUI = new Element( this );
			pRoot3dGUI.SetName( "GUI " + plte + " 3d" ).haveOuterElement = true;
			pRoot3dGUI.eventReference = rootNode;

			// maxDeep is reset to 0 per finger and the walk keeps an element only if curentZIndex
			// >= maxDeep, so a root at -999 never becomes the top element itself.
			pRoot3dGUI.zIndex = -99;
			pRoot3dGUI.curentZIndex = -999;

			camera3d = plte.GetCamera();
			pRoot3dGUI.cursor = CursorType.arrow;
			
			cameraVersion = -99;
			screenHeight = CameraGUI.height;
			screenWidth = CameraGUI.width;
			// Width over height, for example 1920 / 1080 ≈ 1.78.
			aspectRation = screenWidth / screenHeight;
			
			htIdTable = new Dictionary< string, Element >(300);
			
			bMouseButtons = new bool[3];
			bMouseButtonsUp = new bool[3];
			bMouseButtonsDown = new bool[3];
			bMouseClick = new bool[3];
			v2MDownPosition = new Vector2[3];
			
			hintDelay = 0.25f;
			currentHoverTime = 0.0f;
			
			active = this;
		}

		/// <summary>
		/// Returns the live list, which Update changes every frame.
		/// </summary>
		public List< FingerTouchState > GetTouhes(){
			return fingersState;
		}
		public bool KeyboardLocked(){
			return focusElement != null ? true : false;
		}
		
		public Element topElement{
			get{return _topElement;}
			set{}
		}

		public static int GetNextId(){return ++iIDGen;}
			
		/// <summary>
		/// False when the walk found nothing, and also when the top element is the root itself,
		/// meaning no element of its own is under the finger.
		/// </summary>
		public bool cursorOnGUI{
			get{
				if(_topElement == null){
					return false;
				}
				if(!_topElement.Equals( rootNode )){
					return true;
				}
				return false;
			}
		}
		
		public Vector2 mousePosition{
			get{
				 return Vector2.zero;
			}
		}
		
		public bool flagMouseMove{
			get{return bFlagMouseMove;}
		}

		public int screenCropLeft{
			get{
				return _screenCropLeft;
			}
			set{
				_screenCropLeft = value;	
				needUpdateCameraCrop = true;
			}
		}
		
		public int screenCropTop{
			get{
				return _screenCropTop;
			}
			set{
				_screenCropTop = value;	
				needUpdateCameraCrop = true;
			}
		}
		
		public int screenCropRight{
			get{
				return _screenCropRight;
			}
			set{
				_screenCropRight = value;	
				needUpdateCameraCrop = true;
			}
		}
		
		public int screenCropBottom{
			get{
				return _screenCropBottom;
			}
			set{
				_screenCropBottom = value;	
				needUpdateCameraCrop = true;
			}
		}
		
		public void CaptureScroll(){
			scrollCaptured = true;
		}
		
		
		/// <summary>
		/// Unity pixel rects start at the bottom-left, so y takes the bottom crop. For a 1920x1080
		/// screen with left 100, right 20, top 50 and bottom 30, the rect is (100, 30, 1800, 1000).
		/// The stale flag is cleared only when a camera exists.
		/// </summary>
		protected void UpdateCameraCrop(){
			if(camera3d != null){
				if(camera3d.removed){
					throw new Exception( "Update pixel rect for removed camera" );
				}
				camera3d.unityCamera.pixelRect = new UnityEngine.Rect( _screenCropLeft, _screenCropBottom, CameraGUI.width - (_screenCropLeft + _screenCropRight), CameraGUI.height - (_screenCropTop + _screenCropBottom));
				needUpdateCameraCrop = false;
			}
		}
		
		public Ray mouseLookRay{
			get{return _mouseLookRay;}
		}
		
		/// <summary>
		/// The root is two pixels larger than the screen and placed at (-1,-1), so it reaches one
		/// pixel past each edge. obstruct3D is false so touches over bare root also reach the 3D
		/// root.
		/// </summary>
		private Element CreateRootNode(){
			Rect root = new Rect( this );
			root.gameObject.name = "GUI " + environment.ToString();
			root.obstruct3D = false;
			root.width = new Unit(100f, SUnit.percent);
			root.height = new Unit(100.0f, SUnit.percent);
			root.position = EPosition.absolute;
			root.SetSize(new Vector2(CameraGUI.width + 2.0f, CameraGUI.height + 2.0f));//2 pix for test-border drawing

			root.SetPosition(-Vector2.one);//2 pix for test-border drawing
			
			// The root clips to its own client rect; children's crop rects are intersected with it
			// in RebuildElem.
			root.cropRect = root.clientRect;
			root.cursor = CursorType.arrow;
			
			return root;
		}
		
		private Element GetAbsPositionAnchor( Element target ){
			if( target.parentNode == null){
				return null;
			}
			return target.parentNode;
		}
		
		public Ray GetCursorRay(){
			return new Ray();
		}
		
		/// <summary>
		/// Counts the target itself, so a root with no parent returns 1.
		/// </summary>
		private int GetDeepLevel(Element target){
			int ret = 0;
			Element container = target;
			while( container != null ){
				container = container.parentNode;
				ret++;
			}
			return ret;
		}
		
		/// <summary>
		/// Walks up while the cursor is inherit and stops at the top ancestor, returning that one's
		/// cursor even if it is still inherit.
		/// </summary>
		private CursorType GetInheritedCursor(Element target){
			Element container = target;
			while(container.cursor == CursorType.inherit){
				if(container.parentNode == null){
					break;
				}
				container = container.parentNode;
			}
			return container.cursor;
		}

		
		/// <summary>
		/// Rebuilds every child whatever its flags are, then sends the rebuild event to the target
		/// once its children are laid out.
		/// </summary>
		private void ForcedRebuildChild( Element target){
			for(Element child = target.firstChild; child != null; child = child.nextElement ){
				RebuildElem(child);	
			}
			target.bChildNeedRebuild = false;
			currentEvent.eventType = EventType.rebuild;
			target.Event( currentEvent );
		}

		/// <summary>
		/// Rebuilds only children flagged dirty and descends into children whose subtree is dirty.
		/// The target gets a rebuild event only if one of its direct children was rebuilt.
		/// </summary>
		private void RebuildChild( Element target){
			Element child = target.firstChild;
			bool eventFlag = false;
			while( child != null ){
				if(child.bNeedRebuild){
					RebuildElem( child );
					eventFlag = true;
				}else if( child.bChildNeedRebuild){
					RebuildChild( child );
				}
				child = child.nextElement;
			}
			target.bChildNeedRebuild = false;
			if(eventFlag){
				currentEvent.eventType = EventType.rebuild;
				target.Event( currentEvent );
			}
		}

		public void ForcedRebuildElement (Element target){
			if(target.bNeedRebuild){
				RebuildElem(target);
			}
			else 
				if(target.bChildNeedRebuild){
					RebuildChild(target);
				}
		}
		
		/// <summary>
		/// Hidden elements return before the dirty flag is cleared, so they are rebuilt once
		/// visible again. The target's parentNode must be non-null because its client rect is read.
		/// </summary>
		private void RebuildElem( Element target ){
				if(!target.realVisible){
				return;
				}
			target.bNeedRebuild = false;
			Vector2 compSize = new Vector2(0, 0);
			
			StyleRect parentCRect;
			StyleRect brd = target.pixelSizeCorrect;
			SUnit unit = brd.unitType;
			// Border corrections in screenHeight units become pixels, for example 0.01 on a
			// 1080-pixel screen gives 10.8.
			if(unit == SUnit.screenHeight){
				brd.left = brd.left * screenHeight;
				brd.right = brd.right * screenHeight;
				brd.top = brd.top * screenHeight;
				brd.bottom = brd.bottom * screenHeight;
			}
			// Reset here because the children rebuilt at the end of this method add to them while
			// calculatedTop children stack downward.
			target.calcelatedOffsetLeft = 0;
			target.calcelatedOffsetTop = 0;

			Element posElem = null;
			parentCRect = target.parentNode.clientRect;
			// pixel is used as given, percent is a share of the parent's client width and
			// screenHeight is a fraction of screen height. A 25% width in a 400-wide parent gives
			// 100; 0.1 on a 1080 screen gives 108. Other types keep the current size and report
			// the element's GameObject path.
			switch( target.width.type ){
			case SUnit.pixel:
				Unit un = target.width;
				compSize.x = un.value;
				break;
			case SUnit.percent:
				float ln = parentCRect.right - parentCRect.left;
				Unit un2 = target.width;
				compSize.x = ln * un2.value * 0.01f;
				break;
			case SUnit.screenHeight:
				float r1 = screenHeight;
				Unit un3 = target.width;
				compSize.x = r1 * un3.value;
				break;
			default:
				compSize.x = target.v2Size.x;
				string hierarhy = string.Empty;
				if(target.gameObject != null){
					hierarhy = target.gameObject.name;
					Transform container = target.goTransform.parent;
					while(container != null){
						hierarhy = container.gameObject.name + "/" + hierarhy;
						container = container.parent;
					}
				}
				DevTools.Report( "GUI-> Invalid width of element " + target.name, "hierarhy: " + hierarhy, ReportLevel.warning );
				break;
			}
			switch (target.height.type ){
			case SUnit.pixel:
				compSize.y = target.height.value;
				break;
			case SUnit.percent:
				compSize.y = ( parentCRect.bottom - parentCRect.top ) * target.height.value * 0.01f;
				break;
			case SUnit.screenHeight:
				compSize.y = screenHeight * target.height.value;
				break;
			default:
				compSize.y = target.v2Size.y;
				DevTools.Report( "GUI-> Invalid height of element " + target.name, "hierarhy: ", ReportLevel.warning );
				break;
			}
			
			// Border corrections shrink the box before rounding: 100 wide with 5 on each side
			// becomes 90.
			compSize.x = Mathf.Round( compSize.x - brd.left - brd.right);
			compSize.y = Mathf.Round( compSize.y - brd.top - brd.bottom);
			target.SetSize( compSize );
			

			// Despite its name this holds the computed position; positions other than absolute and
			// calculatedTop leave it at zero.
			Vector2 size = Vector2.zero;
			StyleRect anchorCRect;
			anchorCRect = new StyleRect ();
			// Absolute offsets are measured inside the anchor's client size. With a parent 400
			// wide, a 90-wide element, right = 10 px and a right border of 5: 400 - 10 - 90 - 5 =
			// 295. Centered with offset 0: 200 - 45 = 155.
			switch(target.position){
				case EPosition.absolute:
					posElem = GetAbsPositionAnchor(target);
				
					anchorCRect = posElem.clientRect;
					Vector2 parentSize2 = new Vector2(anchorCRect.right - anchorCRect.left, anchorCRect.bottom - anchorCRect.top);
	
					switch( target.GetAlignH() ){
						case ElementAlignH.left:
							switch( target.left.type ){
								case SUnit.pixel:
									size.x = target.left.value + brd.left;
									break;
								case  SUnit.percent:
									size.x = parentSize2.x * target.left.value * 0.01f + brd.left;
									break;
								case SUnit.screenHeight:
									size.x = screenHeight * target.left.value + brd.left;
									break;
								default:
									DevTools.Report( "GUI-> Invalid unit type for left of element " + target.name, string.Empty, ReportLevel.warning );
									break;
									
							}
							break;
						case ElementAlignH.right:
							switch(target.right.type){
								
								case SUnit.pixel:
									size.x = parentSize2.x - target.right.value - target.v2Size.x - brd.right;
									break;
								case SUnit.percent:
									size.x = parentSize2.x - (parentSize2.x * target.right.value * 0.01f) - target.v2Size.x - brd.right;
									break;
								case SUnit.screenHeight:
									size.x = parentSize2.x - target.right.value * screenHeight - target.v2Size.x - brd.right;
									break;
								default:
									DevTools.Report( "GUI-> Invalid unit type for right of element " + target.name, string.Empty, ReportLevel.warning );
									break;
							}
							break;
						case ElementAlignH.center:
							switch(target.center.type){
								case SUnit.pixel:
									size.x = parentSize2.x * 0.5f - target.v2Size.x * 0.5f + target.center.value;
									break;
								case SUnit.percent:
									size.x = parentSize2.x * 0.5f - target.v2Size.x * 0.5f + (parentSize2.x * target.center.value * 0.01f);
									break;
								case SUnit.screenHeight:
									size.x = parentSize2.x * 0.5f - target.v2Size.x * 0.5f + target.center.value * screenHeight ;
									break;
								default:
									DevTools.Report( "GUI-> Invalid unit type for center of element " + target.name, string.Empty, ReportLevel.warning );
									break;
							}
							break;
					}
					switch( target.GetAlignV() ){
						case ElementAlignV.top:
							switch(target.top.type){
								case SUnit.pixel:
									size.y = target.top.value + brd.top;
									break;
								case SUnit.percent:
									size.y = parentSize2.y * target.top.value * 0.01f + brd.top;
									break;
								case SUnit.screenHeight:
									size.y = target.top.value * screenHeight + brd.top;
									break;
								default:
									DevTools.Report( "GUI-> Invalid unit type for top of element " + target.name, string.Empty, ReportLevel.warning );
									break;
							}
							break;
						case ElementAlignV.bottom:
							switch(target.bottom.type){
								
								case SUnit.pixel:
									size.y = parentSize2.y - target.bottom.value - target.v2Size.y - brd.bottom;
									break;
								case SUnit.percent:
									size.y = parentSize2.y - parentSize2.y * target.bottom.value * 0.01f - target.v2Size.y - brd.bottom;
									break;
								case SUnit.screenHeight:
									size.y = parentSize2.y - target.bottom.value * screenHeight - target.v2Size.y - brd.bottom;
									break;
								default:
									DevTools.Report( "GUI-> Invalid unit type for bottom of element " + target.name, string.Empty, ReportLevel.warning );
									break;
							}
							break;
						case ElementAlignV.middle:
							switch(target.middle.type){
								case SUnit.pixel:
									size.y = parentSize2.y * 0.5f + target.middle.value - target.v2Size.y * 0.5f;
									break;
								case SUnit.percent:
									size.y = parentSize2.y * 0.5f - target.v2Size.y * 0.5f + (parentSize2.y * target.middle.value * 0.01f);
									break;
								case SUnit.screenHeight:
									size.y = parentSize2.y * 0.5f + target.middle.value * screenHeight - target.v2Size.y * 0.5f;
									break;
								default:
									DevTools.Report( "GUI-> Invalid unit type for middle of element " + target.name, string.Empty, ReportLevel.warning );
									break;
							}
							break;
					}
					break;
				// x uses the anchor's absolute left and right edges, and percentages are shares of
				// the anchor's v2Size. y ignores top, bottom and middle and puts the element below
				// earlier calculatedTop siblings through the parent's running offset; screenHeight
				// units are only reported.
				case EPosition.calculatedTop:
					posElem = GetAbsPositionAnchor( target );
					anchorCRect = posElem.clientRect;
	
					switch( target.GetAlignH() ){
						case ElementAlignH.left:
							switch( target.left.type ){
									case SUnit.pixel:
									size.x =  anchorCRect.left + target.left.value + brd.left;
									break;
								case  SUnit.percent:
									size.x = anchorCRect.left + posElem.v2Size.x * target.left.value * 0.01f + brd.left;
									break;
								default:
									DevTools.Report( "GUI-> Invalid unit type for left of element " + target.name, string.Empty, ReportLevel.warning );
									break;
									
							}
							break;
						case ElementAlignH.right:
							switch(target.right.type){
								
								case SUnit.pixel:
									size.x = anchorCRect.right - target.right.value - target.v2Size.x + brd.right;
									break;
								case SUnit.percent:
									size.x = anchorCRect.right - posElem.v2Size.x * target.right.value * 0.01f - target.v2Size.x + brd.left;
									break;
								default:
									
									DevTools.Report( "GUI-> Invalid unit type for right of element " + target.name, string.Empty, ReportLevel.warning );
									break;
							}
							break;
						case ElementAlignH.center:
							switch(target.center.type){
								case SUnit.pixel:
									size.x = ( anchorCRect.left + anchorCRect.right ) * 0.5f - target.v2Size.x * 0.5f + target.center.value + brd.left;
									break;
								case SUnit.percent:
									size.x = ( anchorCRect.left + anchorCRect.right ) * 0.5f - target.v2Size.x * 0.5f + posElem.v2Size.x * target.center.value * 0.01f + brd.left;
									break;
								default:
									DevTools.Report( "GUI-> Invalid unit type for center of element " + target.name, string.Empty, ReportLevel.warning );
									break;
							}
							break;
					}
					size.y = anchorCRect.top + target.parentNode.calcelatedOffsetTop + brd.top;
					break;
			}
			
			if(target.parentNode != null){
				if(target.position == EPosition.calculatedTop){
					// The parent keeps the largest bottom extent. With anchor top 100, offset 0
					// and top border 4, y is 104; height 40 and bottom correction 4 give 104 - 100
					// + 40 + 4 = 48, so the next sibling starts at 148 plus its own top border.
					float tempf = size.y - anchorCRect.top + compSize.y + target.pixelSizeCorrect.bottom;
					if(target.parentNode.calcelatedOffsetTop < tempf){
						target.parentNode.calcelatedOffsetTop = tempf;
					}
				}
				
				// Far corner of the element relative to the anchor, measured before scrolling is
				// applied.
				target.boundsInParent = new Vector2(size.x + target.v2Size.x - anchorCRect.left, size.y + target.v2Size.y - anchorCRect.top);
				
				size.x -= target.parentNode.scrollX;
				size.y -= target.parentNode.scrollY;
				
			}
			
			if(posElem != null){
				// z-indices add down the tree: anchor at 10 plus own zIndex 2 gives 12.
				target.curentZIndex = posElem.curentZIndex + target.zIndex;
			}
			
			
			// Positions are floored to whole pixels after scroll is subtracted.
			size.x = Mathf.Floor(size.x);
			size.y = Mathf.Floor(size.y);
			target.SetPosition( size );
			
			
			

			// The clip rect is normally the parent's crop. Outer elements skip their parent: they
			// use the nearest ancestor above it that is not itself outer (or the parent when there
			// is no grandparent), unless clippingBy names a clip element.
			Element cropAnchor = target.parentNode;
			
			StyleRect parentRect = cropAnchor.cropRect;
			if(target.isOuterElement){
				if(target.clippingBy == null){
					posElem = target.parentNode.parentNode;
					if(posElem == null){
						posElem = target.parentNode;
					}else{
						while(posElem.isOuterElement){
							posElem = posElem.parentNode;
						}
					}
					parentRect = posElem.cropRect;
				}else{
					parentRect = target.clippingBy.cropRect;
				}
			}
			StyleRect currentCRect = target.clientRect;
			
			// Scale stretches the right and bottom edges away from the fixed left and top.
			Vector2 scale = target._scale;
			if(scale.x != 1.0f){
				currentCRect.right = (currentCRect.right - currentCRect.left) * scale.x + currentCRect.left;
			}
			if(scale.y != 1.0f){
				currentCRect.bottom = (currentCRect.bottom - currentCRect.top) * scale.y + currentCRect.top;
			}
			target.cropRect = currentCRect;
			
			// Intersects the scaled rect with the clip rect, so an element never claims area
			// outside its clipping ancestor.
			if(target.cropRect.left < parentRect.left){
				target.cropRect.left = parentRect.left;
			}	
			if(target.cropRect.top < parentRect.top){
				target.cropRect.top = parentRect.top;
			}
			if(target.cropRect.right > parentRect.right){
				target.cropRect.right = parentRect.right;
			}
			if(target.cropRect.bottom > parentRect.bottom){
				target.cropRect.bottom = parentRect.bottom;
			}
			
			target.Crop( parentRect );
			
			// Children are rebuilt after this element's crop rect is set, so they clip against it.
			ForcedRebuildChild( target);
		}
		/// <summary>
		/// Outer children are tested first, then the target gets its events, then ordinary
		/// children. One bit per fingerId (finger 3 is bit 8) makes fingerOver fire once until a
		/// matching out. The target is compared with maxDeep after its children, so an ancestor
		/// with an equal curentZIndex takes the top slot over a descendant.
		/// </summary>
		private void FingerHoverOnElement( Element target, FingerTouchState finger ){
			if(target.notGeneratingEvent){
				return;
			}
			Element child = target.firstChild;
			if(target.haveOuterElement){
				while( child != null ){
					
					if(child.isOuterElement){
						if(child.realVisible && child.TestPoint( finger.position) ){
							FingerHoverOnElement( child, finger );
						}else{
							FingerHoverOutElement( child, finger );
						}
					}
					child = child.nextElement;
				}
			}
			
			currentEvent.relCursorPoint = finger.position - target.v2Position;
			currentEvent.addParams = finger;
			
			if((target.fingerHoverState & ( 1 << finger.fingerId )) == 0){
				target.fingerHoverState |= 1 << finger.fingerId;
				currentEvent.eventType = EventType.fingerOver;
				target.Event( currentEvent );
			}
			if(finger.state == FingerState.touchMoving){
				currentEvent.eventType = EventType.fingerMove;
				target.Event( currentEvent );
			}
			currentEvent.eventType = EventType.fingerHover;
			
			target.Event(currentEvent);
			
			//CALL CHILDREN ON MOUSE HOVER
			child = target.firstChild;
			while( child != null ){
				
				if(!child.isOuterElement){
					if(child.realVisible && child.TestPoint(finger.position)){
						FingerHoverOnElement(child, finger);
					}else{
						FingerHoverOutElement(child, finger);
					}
				}
				child = child.nextElement;
			}
			if(target.curentZIndex >= maxDeep){
				
				maxDeep = target.curentZIndex;
				_topElement = target;
				if(target.eventReference != null){
					_topElement = target.eventReference;
				}
			}
		}
		
		/// <summary>
		/// Outer children are tested again unless the release pass forced them out. fingerOut goes
		/// to eventReference when set and fires only if this finger's bit is set. Ordinary children
		/// are visited only when the target itself was hovered, and only those still holding the
		/// bit.
		/// </summary>
		private void FingerHoverOutElement( Element target, FingerTouchState finger ){
			if(target.notGeneratingEvent){
				return;
			}
			Element child;
			child = target.firstChild;
			if(target.haveOuterElement){
				while( child != null ){
					
					if(child.isOuterElement){
						if(child.realVisible && child.TestPoint( finger.position ) && !forcedFingerOut){
							FingerHoverOnElement( child, finger );
						}else{
							FingerHoverOutElement( child, finger );
						}
					}
					child = child.nextElement;
				}
			}
			
			if((target.fingerHoverState & ( 1 << finger.fingerId )) != 0){
				currentEvent.relCursorPoint = finger.position - target.v2Position;
				currentEvent.eventType = EventType.fingerOut;
				if(target.eventReference == null){
					target.Event( currentEvent );
				}else{
					target.eventReference.Event( currentEvent );

				}
				target.fingerHoverState &= ~(1 << finger.fingerId);
				
				
				//CALL CHILDREN ON MOUSE OUT
				child = target.firstChild;
				while( child != null ){
					
					if(!child.isOuterElement){
						if((child.fingerHoverState & ( 1 << finger.fingerId )) != 0){
							FingerHoverOutElement(child, finger);
						}
					}
					child = child.nextElement;
				}
			}
		}
		
		

		
		/// <summary>
		/// Duplicate ids are reported and ignored rather than replacing the first element.
		/// </summary>
		public void RegisterId( string strID, Element target ){
			if( htIdTable.ContainsKey( strID ) ){
				Console.Warrning( "there is alrady contain gui element with id " + strID);
			}else{
				htIdTable.Add( strID, target);
			}
		}
		public void RemoveId( string strID){
			htIdTable.Remove(strID);
		}
		
		/// <summary>
		/// Returns null for an unknown id.
		/// </summary>
		public Element GetElementById( string strID ){

			if(htIdTable.ContainsKey(strID)){
				return htIdTable[strID];
			}
			return null;
		}
		
		/// <summary>
		/// Hides the current root and replaces it with a fresh one, so layout, the hover walk and
		/// updates in Update work on the new root while the saved one waits on the stack.
		/// </summary>
		public void PushRoot(){
			if(layersStack == null){
				layersStack = new Stack< GUI_Stack_Layer >( 5 );
			}
			GUI_Stack_Layer layer = new GUI_Stack_Layer();
			layer.root = rootNode;
			rootNode.Hide();
			rootNode = CreateRootNode();
			layersStack.Push(layer);
		}
		
		/// <summary>
		/// Throws if nothing was pushed. If the current root is already removed it returns without
		/// popping; otherwise the saved root is restored and shown before the current one is
		/// removed.
		/// </summary>
		public void PopRoot(){
			if(layersStack == null){
				throw new Exception("Try pop root element without push");
			}

			Element toRemoveRoot = rootNode;
			
			if(toRemoveRoot.removed){
				return;
			}
			
			GUI_Stack_Layer layer = layersStack.Pop();
			if(layersStack.Count == 0){
				layersStack = null;
			}
			
				
			rootNode = layer.root;
			rootNode.Show();
			
			toRemoveRoot.Remove();
		
		}
		
		/// <summary>
		/// Order per frame: focus tab, resize handling, camera crop or rebuild, per-finger hover
		/// and event dispatch, then focus input, rebuilds around rootNode.Update, and the 3D camera
		/// update.
		/// </summary>
		public virtual void Update(){
			focusWasSeted = false;
			Element.UpdateCash();
			if(Input.GetKeyDown( KeyCode.Tab ) && focusElement != null){
				focusElement.FocusOnNextTabElement();
			}
			maxDeep = 0;
			_topElement = null;
			scrollCaptured = false;
			
			// On resize the root is given explicit pixel width and height, all children are
			// force-rebuilt, the camera crop is marked stale and the ScreenSizeChanged hook runs.
			if(cameraVersion != CameraGUI.version){
				cameraVersion = CameraGUI.version;
				screenHeight = CameraGUI.height;
				screenWidth = CameraGUI.width;
				aspectRation = screenWidth / screenHeight;
				rootNode.SetSize(new Vector2(CameraGUI.width + 2.0f, CameraGUI.height + 2.0f));
				rootNode.SetPosition(-Vector2.one);
				rootNode.bNeedRebuild = true;
				rootNode.width = new Unit(CameraGUI.width, SUnit.pixel);
				rootNode.height = new Unit(CameraGUI.height, SUnit.pixel);
				rootNode.cropRect = rootNode.clientRect;
				ForcedRebuildChild( rootNode );
				needUpdateCameraCrop = true;
				
				ScreenSizeChanged();
			}
			
			// While a crop update is pending, this rebuild is skipped; dirty children are still
			// rebuilt later in the same Update.
			if(needUpdateCameraCrop){
				UpdateCameraCrop();
			}else if(rootNode.bChildNeedRebuild) {
				RebuildChild( rootNode );
				rootNode.bNeedRebuild = false;
			}
			
			
			if(bFlagMouseMove){
				currentHoverTime = 0.0f;
			}else{
				currentHoverTime += Time.deltaTime;
			}
			
			
			mouseWheelOffset = Input.GetAxis("Mouse ScrollWheel");
			
			// States for every id up to touch.fingerId are created at once, and the last one
			// created is the state used. y is flipped to a top-left origin: on a 1080-high screen,
			// touch y 1000 becomes 80.
			Touch[] touches = Input.touches;
			if(Input.touchCount == 0){
				fingersState.Clear();
			}
			for(int i=0;i<touches.Length;i++){
				Touch touch = touches[i];
				
				FingerTouchState fingerState = null;
				if(touch.fingerId >= fingersState.Count){
					for(int j=fingersState.Count;j<=touch.fingerId;j++){
						fingersState.Add(fingerState = new FingerTouchState(j));
					}
				}else{
					fingerState = fingersState[touch.fingerId];
				}
				Vector2 position = touch.position;
				position.y = screenHeight - position.y;
				// Delta is computed before the phase check; Began then zeroes it and records the
				// start position.
				fingerState.deltaPosition =  position - fingerState.position;
				fingerState.position = position;
				if(touch.phase == TouchPhase.Began){
					fingerState.state = FingerState.touchBegin;
					fingerState.startPosition = fingerState.position;
					fingerState.deltaPosition = Vector2.zero;
				}else if(touch.phase == TouchPhase.Ended){
					fingerState.state = FingerState.touchEnded;
				}else if(touch.phase == TouchPhase.Moved){
					fingerState.state = FingerState.touchMoving;
				}else if(touch.phase == TouchPhase.Stationary){
					fingerState.state = FingerState.touchStanding;
				}else if(touch.phase == TouchPhase.Canceled){
					fingerState.state = FingerState.touchEnded;
				}else{
					DevTools.Report("Unknown finger phase " + touch.phase + " for touch " + fingerState.fingerId, string.Empty, ReportLevel.warning);
				}
			}
			
			// Each active finger gets its own hover walk, so _topElement and maxDeep are reset for
			// every finger.
			Element root = rootNode;
			foreach( FingerTouchState finger in fingersState){
				if(finger.state == FingerState.inactive){
					continue;
				}
				
				forcedFingerOut = false;
				maxDeep = 0;
				_topElement = null;
				//Определяем какие блоки активны для текущего состояния мыши
				FingerHoverOnElement( root, finger );
				
				
				
				if(_topElement != null){
					
					// The 3D root is hovered only when the top element does not obstruct 3D;
					// otherwise it gets a hover-out for this finger.
					if(camera3d != null){
						if(_topElement.obstruct3D){
							FingerHoverOutElement(pRoot3dGUI, finger);
						}else{
							FingerHoverOnElement(pRoot3dGUI, finger);	
						}
					}
					finger.topElement = _topElement;	
					finger.Update();
		//Рассылаем События
					Element t;
					// Each event bubbles from the top element through its parents, going to
					// eventReference where set, and stops as soon as a handler sets
					// propagationStoped.
					if(finger.state == FingerState.touchBegin){
						t = _topElement;
						currentEvent.addParams = finger;
						currentEvent.eventType = EventType.fingerDown;
						currentEvent.sourceElement = t;
						while( t != null){
							
							currentEvent.relCursorPoint = finger.position - t.v2Position;
							if(t.eventReference == null){
								t.Event( currentEvent );
							}else{
								t.eventReference.Event( currentEvent );
							}
							if(currentEvent.propagationStoped){
								break;
							}
							t = t.parentNode;
						}
					}
					
					if(finger.state == FingerState.touchMoving){
						t = _topElement;
						currentEvent.addParams = finger;
						currentEvent.eventType = EventType.fingerMove;
						currentEvent.sourceElement = t;
						while( t != null){
							
							currentEvent.relCursorPoint = finger.position - t.v2Position;
							if(t.eventReference == null){
								t.Event( currentEvent );
							}else{
								t.eventReference.Event( currentEvent );
							}
							if(currentEvent.propagationStoped){
								break;
							}
							t = t.parentNode;
						}
						
						// Dragging starts once the finger moves more than 0.8% of screen height
						// from its start. On a 1080 screen that is 8.64 px, compared squared
						// (about 74.6) to avoid a square root.
						if(!finger.dragStarted){
							float diff = (finger.position - finger.startPosition).sqrMagnitude;
							float maximumDiff = screenHeight * 0.008f;
							maximumDiff *= maximumDiff;
							if ( diff > maximumDiff){
								finger.dragStarted = true;
								finger.dragStartPosition = finger.position;
								
								t = _topElement;
								currentEvent.addParams = finger;
								currentEvent.eventType = EventType.fingerDragStart;
								currentEvent.sourceElement = t;
								while( t != null){
									
									currentEvent.relCursorPoint = finger.position - t.v2Position;
									if(t.eventReference == null){
										t.Event( currentEvent );
									}else{
										t.eventReference.Event( currentEvent );
									}
									if(currentEvent.propagationStoped){
										break;
									}
									t = t.parentNode;
								}
							}
						}
					}
					
					
	
					// Hover bubbles every frame the finger is down and not beginning or ending.
					if(finger.state == FingerState.touchMoving || finger.state == FingerState.touchStanding){
						t = _topElement;
						currentEvent.addParams = finger;
						currentEvent.eventType = EventType.fingerHover;
						currentEvent.sourceElement = t;
						while( t != null){
							
							currentEvent.relCursorPoint = finger.position - t.v2Position;
							if(t.eventReference == null){
								t.Event( currentEvent );
							}else{
								t.eventReference.Event( currentEvent );
							}
							if(currentEvent.propagationStoped){
								break;
							}
							t = t.parentNode;
						}
					}
					// On release: fingerUp bubbles, a forced hover-out clears every hover bit, and
					// a tap bubbles if the finger ended within tapZoneSize of its start. The
					// finger is then marked inactive so later frames skip it.
					if(finger.state == FingerState.touchEnded){
						t = _topElement;
						currentEvent.addParams = finger;
						currentEvent.eventType = EventType.fingerUp;
						currentEvent.sourceElement = t;
						while( t != null){
							
							currentEvent.relCursorPoint = finger.position - t.v2Position;
							if(t.eventReference == null){
								t.Event( currentEvent );
							}else{
								t.eventReference.Event( currentEvent );
							}
							if(currentEvent.propagationStoped){
								break;
							}
							t = t.parentNode;
						}
						forcedFingerOut = true;
						FingerHoverOutElement( root, finger);
						// The hover-out pass does not change _topElement, so the tap goes to the
						// element found by this frame's hover walk.
						if( (finger.position - finger.startPosition).magnitude < tapZoneSize){
							t = _topElement;
							currentEvent.addParams = finger;
							currentEvent.eventType = EventType.tap;
							currentEvent.sourceElement = t;
							while( t != null){
								
								currentEvent.relCursorPoint = finger.position - t.v2Position;
								if(t.eventReference == null){
									t.Event( currentEvent );
								}else{
									t.eventReference.Event( currentEvent );
								}
								if(currentEvent.propagationStoped){
									break;
								}
								t = t.parentNode;
							}
						}
						finger.state = FingerState.inactive;
						finger.Ended();
						
					}
				}//end if MouseOnGUI
			}
			if(onlyUpdate){
				onlyUpdate = false;
				rootNode.Update();
				return;
			}
			//Проверяем есть ли сфокусированный элемент ввода и меняем его состояния
			IFocusElement fe = focusElement as IFocusElement;
			if(fe != null){
				if(focusElement.realVisible){
					fe.UpdateInput();
					string sinput = Input.inputString;
					if(sinput != null && sinput.Length > 0){
						fe.InsertString( sinput );
					}
				}else{
					SetFocus(null);
				}
			}
			
			// Rebuilding both before and after rootNode.Update lays out changes made during the
			// update in the same frame.
			if(rootNode.bChildNeedRebuild){
				RebuildChild(rootNode);
				rootNode.bNeedRebuild = false;
			}
			rootNode.Update();
			if(rootNode.bChildNeedRebuild){
				RebuildChild(rootNode);
				rootNode.bNeedRebuild = false;
			}
						
				if(camera3d != null){
					camera3d.Update();
				}
		}
		
		public bool IsControlCaptured(){
			return focusElement != null ? true : false;
		}
		
		/// <summary>
		/// Elements are compared by iUID. Focusing the already focused element does nothing; a
		/// different one makes the previous element lose focus before the new one gains it; null
		/// clears focus.
		/// </summary>
		public void SetFocus( IFocusElement target ){
			focusWasSeted = true;
			IFocusElement lastFocused = focusElement as IFocusElement;
			bool tempb = true;
			if(focusElement != null){
				if(focusElement.iUID != (target != null ? target.Element().iUID : -1)){
					if(lastFocused != null){
						lastFocused.SetFocus(false);
					}
				}else{
					tempb = false;
				}
			}
			if(target != null && tempb){
				focusElement = target.Element();
				target.SetFocus(true);
			}else if(target == null){
				focusElement = null;
			}
			
		}
		
		
		
		
		public virtual void ScreenSizeChanged(){
			
		}
		
		/// <summary>
		/// Set by the constructor and by Activation, so it names the last instance to do either.
		/// </summary>
		public static GUI active;
		
		/// <summary>
		/// Sets active, reapplies the camera crop (which throws for a removed camera), and shows
		/// both roots.
		/// </summary>
		public virtual void Activation(){
			active = this;
			UpdateCameraCrop();
			rootNode.Show();
			pRoot3dGUI.Show();
		}
		
		public virtual void Deactivation(){
			rootNode.Hide();
			pRoot3dGUI.Hide();
		}
		
		/// <summary>
		/// Removes the current root, every saved root on the stack and the 3D root, then forgets
		/// all registered ids.
		/// </summary>
		public virtual void Remove(){
			rootNode.Remove();
			if(layersStack != null){
				while(layersStack.Count > 0){
					
					
					GUI_Stack_Layer layer = layersStack.Pop();
					layer.root.Remove();
				}
			}
			pRoot3dGUI.Remove();
			htIdTable.Clear();
		}
		
		private Texture2D freezeTexture;
		private TexturedRect freezRect;
		
		public Element Freeze(){
			return freezRect;
		}
		
		/// <summary>
		/// Removes the overlay and destroys its texture; does nothing when no overlay exists.
		/// </summary>
		public void Unfreeze(){
			if(freezRect != null){
				freezRect.Remove();
				freezRect = null;
				
				UnityEngine.Object.Destroy(freezeTexture);
				freezeTexture = null;
			}
		}
	}
}
