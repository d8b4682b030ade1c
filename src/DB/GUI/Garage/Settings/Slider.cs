/*
 * A vertical slider that maps whole steps 0..stepCount onto values running linearly from topValue
 * down to bottomValue. Dragging moves the handle step by step through the currentStep setter,
 * which raises onChange. Setting currentValue repositions the handle without raising the event.
 */
using System;
using LanteTra.UI;
using LanteTra;

namespace DB.GUI.Garage.Settings {
	public class Slider : StretchVertical {
		int stepCount;
		int _currentStep;
		float stepSize;
		float stepOffset;
		TexturedRect handler;
		float topValue;

		public event Action<Slider> onChange;
		
		int currentStep {
			get { return _currentStep; }
			set {
				_currentStep = value;
				handler.top = new Unit(0.0355f + stepOffset * value, SUnit.screenHeight);
				onChange?.Invoke(this);
			}
		}

		public float currentValue {
			get { return topValue + stepSize * _currentStep; }
			set {
				// Rounds to the nearest step by adding 0.5 before truncating.
				_currentStep = (int)((value-topValue)/stepSize +0.5f);
				handler.top = new Unit(0.0355f + stepOffset * _currentStep, SUnit.screenHeight);
			}
		}

		public Slider(float topValue, float bottomValue, int stepCount, float value) 
		:base(new Unit(0.0355f, SUnit.screenHeight)) {

			var a = SettingsTool.settingAtlas;
			handler		= new TexturedRect().SetSprite(a["sliderHandle"], SpriteSetMode.textureAndSize).Style("center:0px;top:20px;").SetOuter(true).AppendTo(this) as TexturedRect;
			var master	= new Rect()		.Style("width:100%;height:100%;pixel-correction:-0.05,-0.1,-0.05,-0.1#sh;").SetOuter(true).AppendTo(this);
			SetSprite(a["sliderBack"], new Unit(27.0f)).Style("middle:0px;right:100px;height:0.5131sh;");

			master.OnFingerDown(FingerDown);

			this.stepCount = stepCount;
			// The track is 0.39605 screen heights long. Example: top 0.3, bottom 0.1, 20 steps
			// gives stepSize -0.01; a value of 0.25 gives (0.25 - 0.3) / -0.01 + 0.5 = 5.5, which
			// truncates to step 5.
			stepOffset =  0.39605f / stepCount;
			stepSize = (bottomValue - topValue) / stepCount;
			_currentStep =  (int)((value-topValue)/stepSize +0.5f);
			if (_currentStep <0) _currentStep =0;
			if (_currentStep >stepCount) _currentStep = stepCount;
			handler.top = new Unit(0.0355f + stepOffset * _currentStep, SUnit.screenHeight);
			this.topValue = topValue;
		}

		/// <summary>
		/// Lets only one touch drive the slider at a time; the touch's onEnded handler clears the
		/// flag.
		/// </summary>
		private bool fingerLocked = false;
		private void FingerDown(Element sender, Event evnt) {
			if (fingerLocked) return;
			fingerLocked = true;
			var fts = evnt.addParams as FingerTouchState;
			int startSteps =  _currentStep;

			fts.onUpdate += (f) => {
				float offset = (f.position - f.startPosition).y / LanteTra.UI.GUI.active.screenHeight;
				// The int cast truncates towards zero, so a step is taken only after the drag
				// covers a full stepOffset; a positive y offset increases the step.
				int steps = startSteps + (int)(offset / stepOffset);
				if (steps <0) steps = 0;
				if (steps >stepCount) steps = stepCount;
				if (steps != _currentStep) currentStep = steps;
				return;
			};
			fts.onEnded += (f) =>{
				fingerLocked = false;
				return;
			};
			
		}
	}
}
