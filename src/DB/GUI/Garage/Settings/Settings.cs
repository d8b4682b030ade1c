/*
 * Base for garage settings screens. The constructor temporarily locks the settings atlas, records
 * itself as current, picks up the selected car and saves the garage camera controller; Remove
 * undoes these steps. Applay and Cansel forward to the car's settings-edit calls. Deactivation
 * also refreshes the car thumbnail and saves progress.
 */
using System;
using LanteTra.UI;
using DB.Cars;
using DB.Environments;
using DB.GUI.Cameras;
using DB.GUI.Garage.Painting;
using UnityEngine;

namespace DB.GUI.Garage.Settings {
	public abstract class SettingsTool : Toolkit {
		public static Atlas settingAtlas;
		public static SettingsTool current;
		
		protected int   currentPresset;
		protected Car targetCar;
		CameraController oldController;

		public SettingsTool() {
			// Kept static so Slider can read it; the base constructor runs before any subclass
			// builds its sliders.
			settingAtlas = Atlas.LockTemporary("texture/gui/atlas/settings/" , "settings");
			current = this;
			targetCar = Car.selected;
			oldController = DB.Environments.Garage.current.cameraController;
		}

		public virtual void Applay () {
			targetCar._LAGACY_SettingsEditApplay();
		}
	
		public virtual void Cansel () {
			targetCar._LAGACY_SettingsEditCansel();

		}

		public virtual void SwitchPresset (int newPresset) {
			currentPresset = newPresset;
		}

		public override bool StopRendering() => false;

		public override void Activation(Action onComplited) {
			// The callback runs before the base call, so activation is reported complete
			// immediately.
			onComplited();
			base.Activation(onComplited);
		}

		public override void Deactivation(Action onComplited) {
			onComplited();
			base.Deactivation(onComplited);
			Car.selected.UpdateThumbPicture();
			DB.Progress.GameProgress.Save();
		}

		public override void Remove() {
			base.Remove();
			Atlas.UnlockTemporary("settings");
			current = null;
			DB.Environments.Garage.current.cameraController = oldController;
		}
	}
}
