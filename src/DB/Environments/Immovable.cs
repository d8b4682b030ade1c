/*
 * Sets up a map environment with its own camera and GUI, registers it as the static current, and
 * closes it on the escape action; SelectImmovable passes the chosen item to the GUI.
 */
using System;
using DB.GUI;
using DB.GUI.Controllers;
using DB.GUI.Tutorial;
using DB.Immovables;
using LanteTra;
using LanteTra.UI;
using UnityEngine;

namespace DB.Environments
{
    public class Immovable : LanteTra.Environment
    {
        public static Immovable current;

        DB.GUI.Controllers.ImmovableGUI mapGUI;
        public Immovable()
        {
            current = this;
            this.camera3d = new MainGameCamera();
            this.gui = mapGUI = new ImmovableGUI(this);
           
            // The escape action plays the click sound, then pops this environment.
            this.PushEscapeAction(() => {
                Helpers.PlayClickSound(SoundActionID.escapeButton);
                PopEnvironment();
                return false;
            });
        }

        public void SelectImmovable(Immovables.Immovable immovable)
        {
            mapGUI.SetImmovable(immovable);
        }
    }
}
