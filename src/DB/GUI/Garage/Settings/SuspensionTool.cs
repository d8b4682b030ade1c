/*
 * Builds the suspension-height screen. If neither axle is configurable, the screen only shows a
 * notice. Otherwise each configurable axle gets a slider whose changes start an edit, write the
 * new length and preview it. The save button applies the edit, reset cancels it and reloads the
 * sliders, and Remove cancels any edit still open.
 */
using System.Collections.Generic;
using LanteTra.UI;
using DB.Cars;
using UnityEngine;
using Assert = LanteTra.Tools.Unity.Assert;
using DB.GUI.Cameras;
using DB.Environments;

namespace DB.GUI.Garage.Settings {
	public class SuspensionTool: SettingsTool {
		Slider backSlider;
		Slider frwdSlider;

		public SuspensionTool() {

			Debug.Log("Суспенжит конфиг!!!!");

			SuspensionParams bs = targetCar.backSuspension;
			SuspensionParams fs = targetCar.forwardSuspension;

			if (!bs.configurable && !fs.configurable) {
				new Label(new Unit(0.07f, SUnit.screenHeight), TextAlign.center, TextVAlign.top, null) 
					.SetLineHeight(1.0f).SDF_SetThreshold(0.09f, 0.5f)
					.SetText("Настройка подвески недоступна")
					.SDF_Effect_Stroke(Color.black, 0.4f, 0.2f)
					.Style("width:100%;height:0.05sh;bottom:0.15sh;left:0px;color:#ffaa00;")
					.SetOuter(true).AppendTo(container);
				// This early return skips the camera change and the buttons.
				return;
			}

			SettingsSuspension currentState = targetCar._LAGACY_currentSettings.suspension;
			
			if (bs.configurable) {
				// The step count is the height range divided by 0.005, rounded; a 0.30 maximum and
				// a 0.20 minimum give 20 steps. The maximum is passed as the slider's top value.
				backSlider = new Slider(bs.fixedHeightMax, bs.fixedHeightMin, (int)((bs.fixedHeightMax - bs.fixedHeightMin)/0.005f + 0.5f), currentState.lengthBack)
					.Style("middle:0px;right:100px;").AppendTo(container) as Slider;
				backSlider.onChange +=  (g) => {
					// Called on every change, before the new length is written and previewed.
					targetCar._LAGACY_SettingsEditStart();
					targetCar._LAGACY_currentSettings.suspension.lengthBack = g.currentValue;
					targetCar._LAGACY_SettingsEditPrewiew(SettingsChangedMask.suspension);
					return;
				};
			}

			Debug.Log("SuspCBforward " + fs.configurable);
			if ( fs.configurable) {
				frwdSlider = new Slider(fs.fixedHeightMax, fs.fixedHeightMin, (int)((fs.fixedHeightMax - fs.fixedHeightMin)/0.005f + 0.5f), currentState.lengthFrwd)
					.Style("middle:0px;left:100px;").AppendTo(container) as Slider;
				frwdSlider.onChange +=  (g) => {
					targetCar._LAGACY_SettingsEditStart();
					targetCar._LAGACY_currentSettings.suspension.lengthFrwd = g.currentValue;
					targetCar._LAGACY_SettingsEditPrewiew(SettingsChangedMask.suspension);
					return;
				};
			}

			DB.Environments.Garage.current.cameraController = new DB.GUI.Cameras.Settings();

			new FlatButton("Сохранить", () => {
				// Presses are ignored while no edit is open, such as before any slider has moved.
				if (!targetCar._LAGACY_settigsEditing) return;
				targetCar._LAGACY_SettingsEditApplay();
			}).Style("center:0px;bottom:0.1sh;width:0.3sh;").AppendTo(container);
			new FlatButton("Сбросить", () => {
				if (!targetCar._LAGACY_settigsEditing) return;
				targetCar._LAGACY_SettingsEditCansel();
				// After cancelling, the sliders are reloaded from the car's settings; setting
				// currentValue does not raise onChange, so this reset does not open a new edit.
				currentState = targetCar._LAGACY_currentSettings.suspension;
				if (backSlider != null) backSlider.currentValue = currentState.lengthBack;
				if (frwdSlider != null) frwdSlider.currentValue = currentState.lengthFrwd;
			}).Style("center:0px;bottom:0.2sh;width:0.3sh;").AppendTo(container);
		}

		public override void Remove ()
		{
			base.Remove();
			// Any unsaved change still being previewed is cancelled when the screen goes away.
			if (targetCar._LAGACY_settigsEditing) targetCar._LAGACY_SettingsEditCansel();
		}
	}
}
