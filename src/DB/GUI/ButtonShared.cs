/*
 * Builds sprite-backed buttons that highlight under a finger, tilt toward it in perspective, and
 * run their tap callback after a short delay. The abstract ButtonShared constructor picks sprite
 * names and sizes from the texture variant. It then builds a label and a hidden highlight child,
 * wires the four finger handlers and calls the CreateAdditionContent hook. FingerDown and
 * FingerOver set fingerOver, FingerOut clears it, and Update reads that flag each frame to ease
 * the tilt in and out. FingerDown and FingerUp share lastTapTime, so presses and releases within
 * 0.75 s of an accepted tap are dropped. FlatButton repeats the highlight handling on a flat
 * sprite, with no throttle, sound or tilt.
 */
using LanteTra;
using LanteTra.UI;
using System;
using UnityEngine;
using LanteTra.DataProcess;
using Event = LanteTra.UI.Event;
using Animations = LanteTra.UI.Animations;
namespace DB.GUI
{
    public abstract class ButtonShared : Panel
    {

        /// <summary>
        /// Chooses the sprite pair, border and height that the constructor applies; Disable also
        /// reads it to give the green variant a darker grey label.
        /// </summary>
        protected enum TextureSprite
        {
            roundSmall,
            roundBig,
            roundBig_Blue,
            roundBig_Green,
            roundBig_Orange,
            flatSmall,
        }

        /// <summary>
        /// Shared by every ButtonShared and loaded from the "shared" atlas on first use, or again
        /// once the cached atlas reports it was unloaded.
        /// </summary>
        static Atlas atlas;

        /// <summary>
        /// Overlay child that starts hidden; HiglightOn and HiglightOff fade it, and HideAction
        /// hides it at once.
        /// </summary>
        protected Panel hightlight;
        /// <summary>
        /// The touch that last passed FingerDown; FingerUp and FingerOver ignore events from any
        /// other touch.
        /// </summary>
        protected FingerTouchState fingerTouch;
        protected Label label;
        /// <summary>
        /// Run through a 0.16 s Timer when an accepted release happens in FingerUp.
        /// </summary>
        System.Action tapAction;
        /// <summary>
        /// Subclasses set this to skip the click sound in FingerDown.
        /// </summary>
        protected bool muteSound = false;
        public bool isDisabled { get; private set; }

        TextureSprite textureType;

        /// <summary>
        /// The base panel gets a zero border here because the real border is only known after the
        /// switch; SetBordrSize applies it further down.
        /// </summary>
        protected ButtonShared(string title, System.Action tapAction, TextureSprite textureType)
            : base(new Unit(0f, SUnit.screenHeight))
        {
            string txtSprite = string.Empty, txtHighlightSprite = string.Empty;

            int textureSize = 0; // Размер текстуры в пикселях
            Unit borderSize = new Unit(); // Размер рамки в реальных еденицах

            this.textureType = textureType;


            // The four big variants share a 22 px texture, a 0.0289 sh border and a 0.095 sh
            // height, and differ only in their sprite names.
            switch (textureType)
            {
                case TextureSprite.roundBig:
                    txtSprite = "button.big";
                    txtHighlightSprite = "button.big.highlight";
                    textureSize = 22;
                    borderSize = new Unit(0.0289f, SUnit.screenHeight); ;
                    height = new Unit(0.095f, SUnit.screenHeight);
                    break;
                case TextureSprite.roundBig_Blue:
                    txtSprite = "button.big.blue";
                    txtHighlightSprite = "button.big.blue.highlight";
                    textureSize = 22;
                    borderSize = new Unit(0.0289f, SUnit.screenHeight); ;
                    height = new Unit(0.095f, SUnit.screenHeight);
                    break;
                case TextureSprite.roundBig_Green:
                    txtSprite = "button.big.green";
                    txtHighlightSprite = "button.big.green.highlight";
                    textureSize = 22;
                    borderSize = new Unit(0.0289f, SUnit.screenHeight); ;
                    height = new Unit(0.095f, SUnit.screenHeight);
                    break;
                case TextureSprite.roundBig_Orange:
                    txtSprite = "button.big.orange";
                    txtHighlightSprite = "button.big.orange.highlight";
                    textureSize = 22;
                    borderSize = new Unit(0.0289f, SUnit.screenHeight); ;
                    height = new Unit(0.095f, SUnit.screenHeight);
                    break;
            }

            if (atlas == null || atlas.unloaded)
                atlas = LanteTra.UI.Atlas.Get("shared");

            SetSprite(atlas[txtSprite], new Unit(textureSize, SUnit.pixel));

            // The label is only built when a title is given, which is why every later use of label
            // checks it for null.
            if (title != null)
                label = new Label(0.1f.screenHeight(), TextAlign.center, TextVAlign.top)
                    .SetEmbedProcess(Helpers.DescIconDrow_50)
                        .SetLineHeight(1f)
                        .SDF_SetThreshold(0.05f, 0.5f)
                        .SetText(title)
                        .Style("width:100%;height:0.05sh;z-index:5;")
                        .AppendTo(this) as Label;

            // The highlight ignores events, so touches reach the button itself, and stays hidden
            // until HiglightOn fades it in.
            hightlight = new Panel(borderSize)
                .SetSprite(atlas[txtHighlightSprite], new Unit(textureSize, SUnit.pixel))
                .Style("width:100%;height:100%;")
                .AppendTo(this)
                .IgnoreEvents()
                .SetOuter()
                .Hide() as Panel;


            SetBordrSize(borderSize);

            OnFingerDown(FingerDown).OnFingerOver(FingerOver).OnFingerOut(FingerOut).OnFingerUp(FingerUp);
            this.tapAction = tapAction;

            // Runs after the label and highlight exist, so overrides can use them, but before any
            // derived constructor body, so fields a subclass sets in its own constructor are not
            // yet assigned.
            CreateAdditionContent();

            PrepareToPerspective();

			// Starting 10 s in the past lets the very first press and release pass both 0.75 s
			// gates.
			lastTapTime = DateTime.Now - new TimeSpan (0,0,10);
        }

        

        /// <summary>
        /// Disabling stops finger events, greys the label (0.3 for green, 0.5 otherwise) and drops
        /// saturation to 0. Enabling restores a white label and switches the correction mode to
        /// disabled. Returns this so calls can be chained.
        /// </summary>
        public virtual ButtonShared Disable(bool disabled = true)
        {
            IgnoreEvents(disabled);
            isDisabled = disabled;

            if (disabled)
            {
                switch (textureType)
                {
                    case TextureSprite.roundBig_Green:
                        if (label != null) label.color = new Color(0.3f,0.3f,0.3f);
                        break;
                    default:
                        if (label != null) label.color = new Color(0.5f, 0.5f, 0.5f);
                        break;
                }
                Render_Correction(RMode_Correction.saturation);
                saturation = 0f;
            }
            else
            {
                if (label != null) label.color = new Color(1f, 1f, 1f);
                Render_Correction(RMode_Correction.disabled);
            }

            return this;
        }

        /// <summary>
        /// Empty hook for subclasses that add children once the base layout exists.
        /// </summary>
        protected virtual void CreateAdditionContent()
        {

        }

        /// <summary>
        /// Does nothing for buttons built without a title.
        /// </summary>
        public void SetLabelText(string text)
        {
            if (this.label != null) this.label.SetText(text);
        }

        /// <summary>
        /// A press within 0.75 s of the last accepted tap returns before fingerTouch is set. For
        /// example, with a tap accepted at t=0, a press at t=0.5 is ignored, so its release fails
        /// FingerUp's touch check and fires nothing.
        /// </summary>
        void FingerDown(Element s, Event e)
        {
			DateTime now = DateTime.Now;
			float delta = (float)(now - lastTapTime).TotalSeconds;
			if (delta < 0.75f) return;
            FingerTouchState touch = e.addParams as FingerTouchState;
            fingerTouch = touch;

            HiglightOn();
            if (!muteSound)
            {
                Helpers.PlayClickSound(DB.SoundActionID.tap_common);
            }
            // Following the touch's own updates keeps the tilt tracking the finger while it moves;
            // the direct call right after sets the first tilt without waiting for a move.
            touch.onUpdate+= finger_onUpdate;
            fingerOver = true;
            finger_onUpdate(touch);
        }

        /// <summary>
        /// Builds the tilt from the finger's offset to the button centre, scaled by half the
        /// inverse width, with vertical offset weighted four times more. For a 200-wide button, kw
        /// is 0.0025: a finger 50 right of centre gives an angle of (0, -0.125), and one 20 off
        /// vertically gives an x component of -0.2.
        /// </summary>
        void finger_onUpdate(FingerTouchState finger)
        {
            if (fingerOver)
            {
                Vector2 center = v2Position + v2Size * 0.5f;
                Vector2 nearToCenter = finger.position - center;
                float kw = (1f / v2Size.x) * 0.5f;
                Vector2 fenomAngle = new Vector2(-nearToCenter.y * kw * 4f, -nearToCenter.x * kw);
                currentPerspective = new PerspectiveParams(center, fenomAngle, 1f ,0.96f);
                
            }
        }

		/// <summary>
		/// Time of the last accepted tap, read by FingerDown and written by FingerUp.
		/// </summary>
		DateTime lastTapTime;

        /// <summary>
        /// Fires only for the touch that went down and only if more than 0.75 s has passed since
        /// the last accepted tap; the action then runs 0.16 s later and the tap time is updated.
        /// </summary>
        void FingerUp(Element s, Event e)
        {
            FingerTouchState touch = e.addParams as FingerTouchState;
            if (fingerTouch != touch) return;
			DateTime now = DateTime.Now;
			float delta = (float)(now - lastTapTime).TotalSeconds;
			if (delta > 0.75f) {
				new Timer (0.16f, tapAction, "ButtonShared.FingerUp");
				lastTapTime = now;
			}
        }

        /// <summary>
        /// Re-highlights when the tracked finger slides back onto the button; other touches are
        /// ignored.
        /// </summary>
        void FingerOver(Element s, Event e)
        {
            FingerTouchState touch = e.addParams as FingerTouchState;
            //it's optional test to
            if (fingerTouch != touch) return;
            HiglightOn();
            fingerOver = true;
        }

        /// <summary>
        /// Has no touch check, so any out event clears the highlight and lets Update ease the tilt
        /// back.
        /// </summary>
        void FingerOut(Element s, Event e)
        {
            HiglightOff();
            fingerOver = false;
            needUpdatePersp = true;
        }

        bool fingerOver = false;
        bool needUpdatePersp = false;
        /// <summary>
        /// StopAnimation runs first so a running fade-out cannot fight the new fade-in. The
        /// highlight fades in over 0.1 s while the label and its first child turn black over 0.07
        /// s.
        /// </summary>
        protected virtual void HiglightOn()
        {
            hightlight.StopAnimation().FadeIn(0.1f);
            if (label != null)
            {
                label.StopAnimation(false).Animate(0.07f,
                        new Animations.Color(Color.black));
                if (label.firstChild != null)
                {
                    label.firstChild.StopAnimation(false).Animate(0.07f,
                            new Animations.Color(Color.black));
                }
            }
            
            
        }

        /// <summary>
        /// Mirror of HiglightOn: fades the highlight out and turns the label and its first child
        /// back to white.
        /// </summary>
        protected virtual void HiglightOff()
        {
            hightlight.StopAnimation().FadeOut(0.1f);
            if (label != null)
            {
                label.StopAnimation(false).Animate(0.07f,
                        new Animations.Color(Color.white));
                if (label.firstChild != null)
                {
                    label.firstChild.StopAnimation(false).Animate(0.07f,
                            new Animations.Color(Color.white));
                }
            }
        }

        /// <summary>
        /// Resets the highlight and label colours instantly rather than animating them, so the
        /// button shows unhighlighted when it appears again.
        /// </summary>
        protected override void HideAction()
        {
            base.HideAction();
            hightlight.Hide();
            if (label == null) return;
            label.color = Color.white;

            if (label.firstChild != null)
            {
                label.firstChild.color = Color.white;
            }
        }

        /// <summary>
        /// Progress moves at 8 per second, so a full tilt takes 0.125 s; at 0.016 s per frame that
        /// is 0.128 per frame, or about 8 frames. Once it falls back to 0, the rotation is reset to
        /// identity and needUpdatePersp is cleared, so the ease-out stops.
        /// </summary>
        public override void Update()
        {
            base.Update();
            if (fingerOver)
            {
                perapectiveProgress += Time.deltaTime * 8f;
                if (perapectiveProgress > 1f) perapectiveProgress = 1f;
            }
            else
                if (needUpdatePersp)
                {
                    perapectiveProgress -= Time.deltaTime * 8f;
                    if (perapectiveProgress < 0f)
                    {
                        perapectiveProgress = 0f;
                        needUpdatePersp = false;
                        SetPerspectiveRotation(PerspectiveParams.identity);
                    }
                }

            if (perapectiveProgress > 0f)
            {
                SetPerspectiveRotation(currentPerspective * perapectiveProgress);
            }
            
        }
        /// <summary>
        /// Kept between 0 and 1, and used to scale currentPerspective.
        /// </summary>
        float perapectiveProgress = 0f;
        /// <summary>
        /// The last tilt computed in finger_onUpdate, scaled by perapectiveProgress in Update.
        /// </summary>
        PerspectiveParams currentPerspective;
    }



	/// <summary>
	/// A flat-sprite button with the same highlight feedback as ButtonShared, inlined into its
	/// handlers, but with no tap throttle, sound, tilt or disable support.
	/// </summary>
	public class FlatButton : Panel
	{

		static Atlas atlas;

        Panel hightlight;
        FingerTouchState fingerTouch;
        Label label;
        System.Action tapAction;


		/// <summary>
		/// The button and its highlight both use a 0.0118 sh border with a 9 px texture, so the
		/// overlay matches the button's frame; the button's height is 0.075 sh.
		/// </summary>
		public FlatButton(string title, System.Action tapAction) : base(new Unit(0.0118f, SUnit.screenHeight)){
            if (atlas == null || atlas.unloaded)
                atlas = LanteTra.UI.Atlas.Get("shared");

			
            SetSprite(atlas["button.flat"], new Unit(9, SUnit.pixel)).height = new Unit(0.075f, SUnit.screenHeight);


            // Unlike ButtonShared, the label is always built, and the handlers use it without null
            // checks.
            label = new Label(0.043f.screenHeight(), TextAlign.center, TextVAlign.top)
				.SetEmbedProcess(Helpers.DescIconDrow_StartRace)
                .SetLineHeight(1f)
                .SDF_SetThreshold(0.1f, 0.5f)
                .SetText(title)
                .Style("width:100%;height:0.05sh;top:0.0075sh;z-index:5;")
                .AppendTo(this) as Label;

			
            hightlight = new Panel(new Unit(0.0118f, SUnit.screenHeight))
                .SetSprite(atlas["button.flat.highlight"], new Unit(9, SUnit.pixel))
                .Style("width:100%;height:100%;")
                .AppendTo(this)
                .IgnoreEvents()
                .SetOuter()
                .Hide() as Panel;
				
            
            OnFingerDown(FingerDown).OnFingerOver(FingerOver).OnFingerOut(FingerOut).OnFingerUp(FingerUp);
            this.tapAction = tapAction;
		}
		
		/// <summary>
		/// Has no time gate, so every press records its touch and highlights at once.
		/// </summary>
		void FingerDown(Element s, Event e)
		{
            FingerTouchState touch = e.addParams as FingerTouchState ;
            fingerTouch = touch;

            hightlight.StopAnimation().FadeIn(0.1f);
            label.StopAnimation(false).Animate(0.07f,
                    new Animations.Color(Color.black));
            if (label.firstChild != null)
            {
                label.firstChild.StopAnimation(false).Animate(0.07f,
                        new Animations.Color(Color.black));
            }

		}

        /// <summary>
        /// Every release by the tracked touch runs the action 0.16 s later, so rapid taps can queue
        /// several calls.
        /// </summary>
        void FingerUp(Element s, Event e)
        {
            FingerTouchState touch = e.addParams as FingerTouchState;
            if (fingerTouch != touch) return;
            new Timer(0.16f, tapAction, "FlatButton.FingerUp");
        }

        void FingerOver(Element s, Event e)
        {
            FingerTouchState touch = e.addParams as FingerTouchState;
            //it's optional test to
            if (fingerTouch != touch) return;
            
            hightlight.StopAnimation().FadeIn(0.1f);
            label.StopAnimation(false).Animate(0.07f,
                    new Animations.Color(Color.black));
            if (label.firstChild != null)
            {
                label.firstChild.StopAnimation(false).Animate(0.07f,
                        new Animations.Color(Color.black));
            }
        }

        /// <summary>
        /// Like ButtonShared's FingerOut, this has no touch check, so any out event removes the
        /// highlight.
        /// </summary>
        void FingerOut(Element s, Event e)
        {
            hightlight.StopAnimation().FadeOut(0.1f);
            label.StopAnimation(false).Animate(0.07f,
                    new Animations.Color(Color.white));
            if (label.firstChild != null)
            {
                label.firstChild.StopAnimation(false).Animate(0.07f,
                        new Animations.Color(Color.white));
            }
        }

  
				
	}
}
