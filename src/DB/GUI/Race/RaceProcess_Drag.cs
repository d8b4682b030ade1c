/*
 * Builds the drag-race overlay on the UI root and controls which touch inputs are visible in each
 * race phase. The constructor binds the controls to the physics of race member 0 and creates a set
 * that depends on the mode. Classic gets throttle, dashboard, track progress and semaphore; expert
 * gets a semaphore and a hidden launch control; rollon gets dashboard, track progress, launch
 * control and semaphore. The Show/Hide and SwitchTo methods are called per phase and skip controls
 * a mode did not create, while nitroHided keeps an explicit HideNitro in force across phase
 * switches.
 */
using DB.Physic.Car;

namespace DB.GUI.Race
{
    public class RaceProcess_Drag : LanteTra.UI.Rect
    {
        private ThrottleControl throttleControl;
        private GearboxController gearboxController;
        private Race.Dashboard.Dashboard dashboard;
        private ClassicSemophore classicSemophore;
        private RollonSemophore rollonSemophore;
        private TrackProgress trackProgress;
        private ProgressDefference distanceDefference;
        private NitroController nitroController;
        private LaunchControl launchControl;
        private DB.Race.Drag.Drag_Base race;
        private Physic.Car.CarPhysic targetPhys;
        /// <summary>
        /// Stays true after HideNitro until ShowNitro runs; ResetControllers hides nitro without
        /// changing it.
        /// </summary>
        private bool nitroHided;

        public RaceProcess_Drag(DB.Race.Drag.Drag_Base race)
        {
            SetAttribute("allow_swipe");

            this.Style("width:100%;height:100%;")
                .SetName("Drag_interface")
                .AppendToRoot();

            this.race = race;

            // The per-car controls read the first member's physics, so member 0 must be present;
            // member 1 may be null.
            targetPhys = this.race.members[0].physic;
            // The nitro control exists only when the engine reports nitro available, and ShowNitro
            // and HideNitro expect it to exist.
            if(targetPhys.engine.nitroAvailable)
            {
                nitroController = new NitroController(targetPhys, this).Hide() as NitroController;
            }

            // The gearbox is created in every mode and stays hidden until a phase shows it.
            gearboxController = new GearboxController(targetPhys, this).Hide() as GearboxController;

            switch(race.mode)
            {
                case DB.Race.Drag.DragRaceMode.classic:
                {
                    // Only classic mode has a throttle control, so ShowThrottle and HideThrottle
                    // do nothing in the other modes.
                    throttleControl = new ThrottleControl(ThrottleChanged, this).Hide() as ThrottleControl;
                    dashboard = new Race.Dashboard.Dashboard(targetPhys, this);
                    trackProgress = new TrackProgress(race, this);
                    classicSemophore = new ClassicSemophore(race, this);
                    break;
                }

                case DB.Race.Drag.DragRaceMode.expert:
                {
                    classicSemophore = new ClassicSemophore(race, this);
                    launchControl = new LaunchControl(targetPhys, race, this);

                    launchControl.Hide();
                    break;
                }

                case DB.Race.Drag.DragRaceMode.rollon:
                {
                    dashboard = new Race.Dashboard.Dashboard(targetPhys, this);
                    trackProgress = new TrackProgress(race, this);
                    launchControl = new LaunchControl(targetPhys, race, this);
                    classicSemophore = new ClassicSemophore(race, this);
                    break;
                }
            }

            // The distance-gap display needs an opponent, so it is built only when a second member
            // exists.
            if(this.race.members[1] != null)
            {
                distanceDefference = new ProgressDefference(race, this);
            }
        }

        /// <summary>
        /// Gets 1 on press and 0 on release from ThrottleControl. Input is dropped while
        /// race.enableUserControl is false, which leaves the car's throttle at its last value.
        /// </summary>
        void ThrottleChanged(float throttle)
        {
            if(race.enableUserControl)
            {
                targetPhys.control.throttle = throttle;
            }
        }

        void RollonLaunch(float throttle)
        {
            if(throttle >= 0.95f)
            {
                race.dragScript.EndRollonLaunch();
            }
        }

        public void ShowNitro()
        {
            nitroHided = false;
            nitroController.Show();
        }

        public void HideNitro()
        {
            nitroHided = true;
            nitroController.Hide();
        }

        public void ShowGearbox()
        {
            gearboxController.Show();
        }

        public void HideGeatbox()
        {
            gearboxController.Hide();
        }

        /// <summary>
        /// Hides the gearbox before showing the throttle, so this call never leaves both on screen.
        /// </summary>
        public void ShowThrottle()
        {
            gearboxController.Hide();
            if(throttleControl != null)
            {
                throttleControl.Show();
            }
        }

        public void HideThrottle()
        {
            if(throttleControl != null)
            {
                throttleControl.Hide();
            }
        }

        public void ShowLaunch()
        {
            if(launchControl != null)
            {
                launchControl.Show();
            }
        }

        public void HideLaunch()
        {
            if(launchControl != null)
            {
                launchControl.Hide();
            }
        }

        /// <summary>
        /// Returns the overlay to its pre-start state: input controls are hidden, and the
        /// semaphores, gap display, nitro and launch control are reset.
        /// </summary>
        public void ResetControllers()
        {
            gearboxController.Hide();

            if(throttleControl != null)
            {
                throttleControl.Hide();
            }

            if(classicSemophore != null)
            {
                classicSemophore.Reset();
            }

            if(rollonSemophore != null)
            {
                rollonSemophore.Reset();
            }

            if(nitroController != null)
            {
                nitroController.Reset().Hide();
            }

            if(distanceDefference != null)
            {
                distanceDefference.Reset();
            }

            if(launchControl != null)
            {
                launchControl.Reset().Hide();
            }
        }

        /// <summary>
        /// The gearbox is shown but disabled, so no shift can happen before launch. Where a launch
        /// control exists (expert and rollon), nitro is hidden so only launch input is offered;
        /// otherwise nitro shows unless HideNitro was called.
        /// </summary>
        public void SwitchToStarting()
        {
            gearboxController.Show();
            
            if(throttleControl != null)
            {
                throttleControl.Show();
            }

            if(gearboxController != null)
            {
                gearboxController.Desable();
            }

            if(launchControl != null)
            {
                launchControl.Show();

                if(nitroController != null)
                {
                    nitroController.Hide();
                }
            }
            else
            {
                UnityEngine.Debug.Log("SwitchToStarting! " + nitroHided);

                if(nitroController != null && !nitroHided)
                {
                    nitroController.Show();
                }
            }
        }

        /// <summary>
        /// Once racing, the throttle and launch controls go away and the gearbox becomes usable;
        /// nitro returns under the same nitroHided rule.
        /// </summary>
        public void SwitchToRace()
        {
            HideThrottle();
            HideLaunch();

            if(gearboxController != null)
            {
                gearboxController.Enable();
            }

            if(nitroController != null && !nitroHided)
            {
                nitroController.Show();
            }
        }

        /// <summary>
        /// A false start removes every input control and leaves nitro visibility unchanged.
        /// </summary>
        public void SwitchToFalseStart()
        {
            HideThrottle();
            HideLaunch();
            HideGeatbox();
        }

        public void SwitchToTimer()
        {

        }
    }
}
