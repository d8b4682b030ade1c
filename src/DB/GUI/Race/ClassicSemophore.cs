/*
 * Builds the three-lamp start light at the top of the race screen and drives it from the race's
 * light-state events. A holder sprite with left and right end caps is the element itself, and
 * three hidden lamps, each a stack of four coloured layers, are added to the parent.
 * onSephoreChanged colours lamps white, yellow one at a time, green or red, and plays a sound for
 * each state except waitLaunch. After green, ChangeToTimer runs a timed sequence that slides the
 * holder, fades the lamps and creates two labels, which Update then fills from
 * race.script.stateTime. Reset undoes that sequence, and race_Starting can finish it early.
 */
#define RELEASE_VERSION

using UnityEngine ;

using LanteTra ;
using LanteTra.UI ;
using Animations = LanteTra.UI.Animations ;

using DB ;
using DB.Race ;
using DB.Environments ;
using DB.GUI.Race.Dashboard;
using DB.GUI;

namespace DB.GUI.Race
{
    public class ClassicSemophore : TexturedRect
    {
        Atlas atlas ;
        Label timerLabel ;
        Label timerLabel2 ;
        TexturedRect timeSplitter ;
        DB.Race.Race race ;
        TexturedRect[] lights ;
		ActionSequence changeToTimerSequense;
        static System.Action alo ;
        
        /// <summary>
        /// Both race handlers are subscribed here, before this.race is set; the handlers use the
        /// lights array, which is filled further down in this constructor.
        /// </summary>
        public ClassicSemophore(DB.Race.Race race , Element parent) {
            this.atlas = Atlas.Get("race") ;
            SetSprite(atlas["topHolder_loop"], SpriteSetMode.textureAndSize).Style("top:-0.065sh;center:0px;width:0.3736sh;").AppendTo(parent) ;

            new TexturedRect().SetSprite(atlas["topHolder_right"], SpriteSetMode.textureAndSize).Style("left:100%;").SetOuter(true).AppendTo(this) ;
            new TexturedRect().SetSprite(atlas["topHolder_left"], SpriteSetMode.textureAndSize).Style("right:100%;").SetOuter(true).AppendTo(this) ;

			race.onSephoreChanged += race_onSephoreChanged ;
			race.onStarting += race_Starting;

            this.race = race ;

            lights = new TexturedRect[3] ;
            for(int i = 0 ; i < lights.Length ; i++) {
                // Lamp i is centred at (i - 1) * 0.14 sh, so i = 0, 1, 2 sit at -0.14, 0 and 0.14
                // sh. Lamps go on the parent, not on the holder, and start hidden.
                lights[i] = new TexturedRect().SetSprite(atlas["semophore.back"], SpriteSetMode.textureAndSize).Style("center:" + ((i - 1) * 0.14f) + "sh;top:0.1855sh;").AppendTo(parent).Hide() as TexturedRect;
                
                // The four layers must be appended in this order: light, glow, a blum variant,
                // then blum. Stady, Ready, Go, Falstart, ChangeToTimer and Reset reach them only
                // through firstChild followed by three nextElement steps. Adding a layer in
                // between shifts which sprite each colour lands on.
                new TexturedRect().SetSprite(atlas["semophore.light"], SpriteSetMode.textureAndSize).Style("center:0.001sh;middle:0.0sh;color:#25252500;z-index:5;").AppendTo(lights[i]) ;
                new TexturedRect().SetSprite(atlas["semophore.glow"], SpriteSetMode.textureAndSize).Style("center:0.001sh;middle:0.0sh;color:#fff0;z-index:1;").AppendTo(lights[i]) ;

                switch(i) {
                    case 0:
                        new TexturedRect().SetSprite(atlas["semophore.blum.side"], SpriteSetMode.textureAndSize).Style("center:0.001sh;middle:0.0sh;color:#fff0;z-index:7;").AppendTo(lights[i]) ;
                        break ;

                    case 1:
                        new TexturedRect().SetSprite(atlas["semophore.blum.center"], SpriteSetMode.textureAndSize).Style("center:0.001sh;middle:0.0sh;color:#fff0;z-index:7;").AppendTo(lights[i]) ;
                        break ;

                    case 2:
                        // The right-hand lamp reuses the side blum sprite flipped in U, so it
                        // mirrors the left lamp.
                        new TexturedRect().SetSprite(atlas["semophore.blum.side"].FlopU() , SpriteSetMode.textureAndSize).Style("center:0.001sh;middle:0.0sh;color:#fff0;z-index:7;").AppendTo(lights[i]) ;
                        break ;
                }

                new TexturedRect().SetSprite(atlas["semophore.blum"], SpriteSetMode.textureAndSize).Style("center:0.001sh;middle:0.0sh;color:#fff0;z-index:8;").AppendTo(lights[i]) ;
            }

            // Queues the lamp fade-ins: a first 0.3 s step does nothing, then lamps 0, 1 and 2
            // fade in at 0.15 s steps, and each fades its light layer as well.
            ActionSequence actionSequence = new ActionSequence(5, true);
            actionSequence.Add(0.3f, () => {
            }).Add(0.15f , () => {
                lights[0].FadeIn(0.40f).firstChild.FadeIn(0.60f) ;
            }).Add(0.15f , () => {
                lights[1].FadeIn(0.40f).firstChild.FadeIn(0.60f) ;
            }).Add(0.15f , () => {
                lights[2].FadeIn(0.40f).firstChild.FadeIn(0.60f) ;
            });
        }

		//Обработка начала гонки до переключения семафора в режим таймера
		void race_Starting(Physic.Car.ShiftingState state) {
			// Only best or good shift states complete the pending timer sequence. The work is
			// deferred to before the next update, and the null check covers the case where Go has
			// not yet run ChangeToTimer.
			if(state == Physic.Car.ShiftingState.best || state == Physic.Car.ShiftingState.good) LanteTra.Application.ExecuteBeforeUpdate(() => {
				if(this.changeToTimerSequense != null) changeToTimerSequense.Complite();
			});
		}

        /// <summary>
        /// Maps each light state to a lamp animation and an interface sound at volume 1.3. The
        /// three ready states light lamp 0, 1 and 2 in turn, and states not listed here are
        /// ignored.
        /// </summary>
        void race_onSephoreChanged(SemophoreState state) {
            switch(state) {
            case SemophoreState.waitLaunch:
                Stady();
                break;

            case SemophoreState.folstart:
                Falstart();
                SoundManager.PlayIntarface("race.semophore_fs" , 1.3f) ;
                break ;

            case SemophoreState.ready_1:
                Ready(0);
                SoundManager.PlayIntarface("race.semophore_ready" , 1.3f) ;
                break ;

            case SemophoreState.ready_2:
                Ready(1);
                SoundManager.PlayIntarface("race.semophore_ready" , 1.3f) ;
                break ;

            case SemophoreState.ready_3:
                Ready(2);
                SoundManager.PlayIntarface("race.semophore_ready" , 1.3f) ;
                break ;

            case SemophoreState.go:
                Go();
                SoundManager.PlayIntarface("race.semophore_go" , 1.3f) ;
                break ;
            }
        }

        /// <summary>
        /// Turns all three lamps white. The light layer goes fully opaque, the glow fades in from
        /// alpha 0 to 0.33, and both blum layers fade in to alpha 1.
        /// </summary>
        public void Stady() {
            for(int i = 0 ; i < 3 ; i++) {
                var lamp = lights[i] ;
                var mask = lamp.firstChild as TexturedRect ;
                mask.Animate(0.1f, new Animations.Color(new Color(1.0f, 1.0f, 1.0f, 1.0f)));

                mask = mask.nextElement as TexturedRect ;
                mask.Animate(0.3f, new Animations.Color(new Color(1.0f, 1.0f, 1.0f, 0.00f), new Color(1.0f, 1.0f, 1.0f, 0.33f)));

                mask = mask.nextElement as TexturedRect ;
                mask.Animate(0.3f, new Animations.Color(new Color(1.0f, 1.0f, 1.0f, 0.00f), new Color(1.0f, 1.0f, 1.0f, 1.0f)));

                mask = mask.nextElement as TexturedRect ;
                mask.Animate(0.3f, new Animations.Color(new Color(1.0f, 1.0f, 1.0f, 0.00f), new Color(1.0f, 1.0f, 1.0f, 1.0f)));
            }
        }

        /// <summary>
        /// Lights only lamp step, so step must be 0 to 2. It uses the same layer pattern as Stady
        /// in yellow, and the last layer gets a blue tint of 0.25.
        /// </summary>
        public void Ready(int step) {
            var lamp = lights[step] ;
            var mask = lamp.firstChild as TexturedRect ;
            mask.Animate(0.1f, new Animations.Color(new Color(1.0f, 1.0f, 0.0f, 1.0f)));

            mask = mask.nextElement as TexturedRect ;
            mask.Animate(0.3f, new Animations.Color(new Color(1.0f, 1.0f, 0.0f, 0.00f), new Color(1.0f, 1.0f, 0.0f, 0.33f)));

            mask = mask.nextElement as TexturedRect ;
            mask.Animate(0.3f, new Animations.Color(new Color(1.0f, 1.0f, 0.0f, 0.00f), new Color(1.0f, 1.0f, 0.0f, 1.0f)));

            mask = mask.nextElement as TexturedRect ;
            mask.Animate(0.3f, new Animations.Color(new Color(1.0f, 1.0f, 0.0f, 0.00f), new Color(1.0f, 1.0f, 0.25f, 1.0f)));
        }

        public void Go() {
            for(int i = 0 ; i < 3 ; i++) {
                var lamp = lights[i] ;
                var mask = lamp.firstChild as TexturedRect ;
                // Stopping each layer's running animation before starting the green one lets green
                // take over from a ready fade that has not finished.
                mask.StopAnimation(false).Animate(0.1f, new Animations.Color(new Color(0.0f, 1.0f, 0.0f, 1.0f)));

                mask = mask.nextElement as TexturedRect ;
                mask.Animate(0.3f, new Animations.Color(new Color(0.0f, 1.0f, 0.0f, 0.00f), new Color(0.0f, 1.0f, 0.0f, 0.33f)));

                mask = mask.nextElement as TexturedRect ;
                mask.StopAnimation(false).Animate(0.3f, new Animations.Color(new Color(0.0f, 1.0f, 0.0f, 0.00f), new Color(0.0f, 1.0f, 0.0f, 1.0f)));

                mask = mask.nextElement as TexturedRect ;
                mask.StopAnimation(false).Animate(0.3f, new Animations.Color(new Color(0.0f, 1.0f, 0.0f, 0.00f), new Color(0.0f, 1.0f, 0.25f, 1.0f)));
            }

            // The switch to the timer starts on the same call that turns the lamps green.
            ChangeToTimer();
        }

        /// <summary>
        /// Uses the same four-layer pattern as Go, in red, with every layer's running animation
        /// stopped first. It does not start the timer.
        /// </summary>
        public void Falstart() {
            for(int i = 0 ; i < 3 ; i++) {
                var lamp = lights[i] ;
                var mask = lamp.firstChild as TexturedRect ;
                mask.StopAnimation(false).Animate(0.1f, new Animations.Color(new Color(1.0f, 0.0f, 0.0f, 1.0f)));

                mask = mask.nextElement as TexturedRect ;
                mask.StopAnimation(false).Animate(0.3f, new Animations.Color(new Color(1.0f, 0.0f, 0.0f, 0.00f), new Color(1.0f, 0.0f, 0.0f, 0.33f)));

                mask = mask.nextElement as TexturedRect ;
                mask.StopAnimation(false).Animate(0.3f, new Animations.Color(new Color(1.0f, 0.0f, 0.0f, 0.00f), new Color(1.0f, 0.0f, 0.0f, 1.0f)));

                mask = mask.nextElement as TexturedRect ;
                mask.StopAnimation(false).Animate(0.3f, new Animations.Color(new Color(1.0f, 0.0f, 0.0f, 0.00f), new Color(1.0f, 0.0f, 0.25f, 1.0f)));
            }
        }

        /// <summary>
        /// The sequence is kept in changeToTimerSequense so race_Starting can complete it early.
        /// Its steps slide the holder, fade out the lamps and create the timer labels.
        /// </summary>
        public void ChangeToTimer() {
            ActionSequence actSect = new ActionSequence(5, true);
			changeToTimerSequense = actSect;

			actSect.Add (0.4f, () => {
				Animate(0.5f, new Animations.Top(0.00f));
			}).Add (0.25f, () => {
                for(int i = 0 ; i < 3 ; i++) {
                    var lamp = lights[i] ;
                    // lamp is a new local on each pass, so each closure fades its own lamp.
                    // Capturing i would read 3 once the loop ends and index past the array. These
                    // steps are added to actSect while it is already running.
                    actSect.Add(0.15f, () => {
                        // Each lamp moves to top 0.22 while fading to alpha 0, and all four of its
                        // layers fade to transparent green.
                        lamp.Animate(0.5f, new Animations.Top(0.22f), new Animations.Color(1.0f, 1.0f, 1.0f, 0.0f))
                            .firstChild.Animate(0.2f, new Animations.Color(0.0f, 1.0f, 0.0f, 0.0f))
                            .nextElement.Animate(0.2f, new Animations.Color(0.0f, 1.0f, 0.0f, 0.0f))
                            .nextElement.Animate(0.2f, new Animations.Color(0.0f, 1.0f, 0.0f, 0.0f))
                            .nextElement.Animate(0.2f, new Animations.Color(0.0f, 1.0f, 0.0f, 0.0f));
                    });
                }
            }).Add (0.2f, () => {
                // Seconds are right-aligned in a 0.15 sh box starting at 0.013 sh, so they end at
                // 0.163 sh, just left of the splitter at 0.170 sh. Milliseconds are left-aligned
                // from 0.188 sh.
                timerLabel = new Label(LanteTra.UI.Font.Get("EuropeDemiC"), new Unit(0.05f, SUnit.screenHeight), TextAlign.right, TextVAlign.top).MakeDynamic().SDF_SetThreshold(0.09f, 0.5f)
                    .Style("width:0.15sh;height:100%;left:0.013sh;")
                    .AppendTo(this) as Label ;

                timerLabel2 = new Label(LanteTra.UI.Font.Get("EuropeDemiC"), new Unit(0.05f, SUnit.screenHeight), TextAlign.left, TextVAlign.top).MakeDynamic().SDF_SetThreshold(0.09f, 0.5f)
                    .Style("width:0.15sh;height:100%;left:0.188sh;")
                    .AppendTo(this) as Label ;

                timeSplitter = new TexturedRect().SetSprite(atlas["semophore_splitter"], SpriteSetMode.textureAndSize).Style("left:0.170sh;top:0.02sh")
                    .AppendTo(this) as TexturedRect;
            });
        }

        public void Reset() {
            // timerLabel alone stands for all three timer elements, since one step creates them
            // together. Setting it to null also stops Update from writing the time.
            if(timerLabel != null) {
                timerLabel.Remove();
                timerLabel2.Remove() ;
                timeSplitter.Remove() ;

                timerLabel = null;
            }

            // Puts the holder back at the -0.065 sh top set in the constructor, undoing
            // ChangeToTimer's slide.
            top = new Unit(-0.065f, SUnit.screenHeight) ;
            for(int i = 0 ; i < 3 ; i++) {
                var lamp = lights[i] ;
                // Restores each lamp to opaque white and makes all four of its layers transparent,
                // ready for the next Stady.
                lamp.SetColor(new Color(1.0f, 1.0f, 1.0f)).firstChild.SetColor(new Color(0.145f, 0.145f, 0.145f, 0.0f)).nextElement.SetColor(new Color(1.0f, 1.0f, 1.0f, 0.0f)).nextElement.SetColor(new Color(1.0f, 1.0f, 1.0f, 0.0f)).nextElement.SetColor(new Color(1.0f, 1.0f, 1.0f, 0.0f));
            }
        }

        public override void Update()
        {
            base.Update();

            if (timerLabel != null)
            {
                // Splits stateTime into whole seconds and truncated milliseconds. For example,
                // 3.4567 gives seconds 3 and miliseconds 456, and these are used as indices into
                // the cached text tables.
                int seconds = (int)race.script.stateTime;
                int miliseconds = (int)((race.script.stateTime - seconds) * 1000.0f);

                // Any exception raised while looking up or setting the text is logged with both
                // indices, and the frame carries on.
                try { 
                    timerLabel.SetText(DB.Environments.Race.cash00[seconds], false);
                    timerLabel2.SetText(DB.Environments.Race.cash000[miliseconds], false); 
                } catch (System.Exception e) { Debug.Log("SysExp " + e.Message + " " + seconds + " " + miliseconds); }
            }
        }
    }
}
