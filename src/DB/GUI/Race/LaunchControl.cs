/*
 * A press-and-hold launch button for drag races. Depending on the race mode, a finger down asks
 * race.dragScript to begin an expert or roll-on launch, and lifting that finger ends it. A Reset
 * call made between press and release cancels the end call. buisy blocks a second touch while one
 * launch is held.
 */
using DB.Race.Drag;
using LanteTra.UI;

namespace DB.GUI.Race
{
    public class LaunchControl : Rect
    {
        TexturedRect botton;
        Drag_Base race;
        bool buisy;
        bool reseted;

        public LaunchControl(Physic.Car.CarPhysic targetCar, Drag_Base race, Element parent)
        {
            Style("width:0.275sh;height:0.275sh;bottom:0.205sh;left:0.11sh;").SetName("LaunchControl").AppendTo(parent);
            Atlas atlas = Atlas.Get("race");

            botton = new TexturedRect().SetSprite(atlas["controller.launch.base"], SpriteSetMode.textureAndSize).AppendTo(this) as TexturedRect;

            this.race = race;
            // Only the expert and roll-on modes get a handler; for any other mode the button
            // ignores touches.
            switch (this.race.mode)
            {
                case DragRaceMode.expert:
                    botton.OnFingerDown(FingerDownExpert);
                    break;
                case DragRaceMode.rollon:
                    botton.OnFingerDown(FingerDownRollon);
                    break;
            }
        }

        void FingerDownExpert(Element sender, Event evnt)
        {
            if (buisy) return;
            // When Begin returns false nothing is marked busy and no end callback is attached.
            if (!race.dragScript.BeginExpertLaunch()) return;

            buisy = true;
            // Each accepted press clears the reset flag, so a Reset from an earlier press does not
            // carry over.
            reseted = false;

            var finger = evnt.touchState;

            // Releasing always frees the button, but the launch end call is skipped if Reset ran
            // while the finger was down.
            finger.onEnded += (f) =>
            {
                buisy = false;
                if (!reseted)
                {
                    race.dragScript.EndExpertLaunch();
                }
            };
        }

        void FingerDownRollon(Element sender, Event evnt)
        {
            if (buisy) return;
            if (!race.dragScript.BeginRollonLaunch()) return;

            buisy = true;
            reseted = false;
            var finger = evnt.touchState;

            finger.onEnded += (f) =>
            {
                buisy = false;
                if (!reseted)
                {
                    race.dragScript.EndRollonLaunch();
                }
            };
        }

        /// <summary>
        /// Only suppresses the pending end call for the current press, and returns this for
        /// chaining.
        /// </summary>
        public LaunchControl Reset()
        {
            reseted = true;
            return this;
        }

        public override void Update()
        {
            base.Update();
        }
    }
}
