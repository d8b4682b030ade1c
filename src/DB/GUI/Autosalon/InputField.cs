/*
 * Tappable text field that edits its value through the device's on-screen keyboard. A tap opens
 * the keyboard seeded with the current value, and Update polls it each frame: typed text is
 * mirrored into the label and cut to 17 characters, Done commits it to value, and Cancel restores
 * the previous value.
 */
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using Event = LanteTra.UI.Event;


namespace DB.GUI.Autosalon
{
	public class InputField : Panel
	{
		private Label valueLabel;
		private bool inited = false;
		public InputField() : base(4)
		{
			var atlas = Atlas.Get("autosalon");
			this.SetSprite(atlas["input.field"],4);
			this.Style("height:0.07sh;");
			this.valueLabel = new Label(0.047f.sh()).SetText(Localization.GetString("autosalon.notification.touchToEnter")).Style("width:100%;height:100%;left:0.015sh;top:0.004sh;color:#ccc;").AppendTo(this) as Label;
			this.onTap += FieldTap;
		}
		private void FieldTap(Element pSender, Event pEvent)
		{
			// Ignores taps while a keyboard opened by this field is still active.
			if (currentKeyBoard != null) return;
			// The first tap replaces the grey placeholder prompt with an empty white label.
			if (!inited){
				inited = true;
				this.valueLabel.color = UnityEngine.Color.white;
				valueLabel.SetText(string.Empty);
			}
			currentKeyBoard = TouchScreenKeyboard.Open(_value);
		}
		private TouchScreenKeyboard currentKeyBoard;
		private string _value;
		public string value 
		{
			get
			{
				return _value;
			}
			set
			{
				_value = value;
				this.valueLabel.SetText(_value);
			}
		}
		private string lastInput;
		public override void Update()
		{
			base.Update();
			if (currentKeyBoard != null){
				var str = currentKeyBoard.text;
				if (lastInput != str){
					// Longer input is cut to 17 characters and written back to the keyboard so the
					// on-screen text matches what the label shows.
					if (str != null && str.Length > 17){
						str = str.Substring(0,17);
						this.currentKeyBoard.text = str;
					}
					lastInput = str;
					this.valueLabel.SetText(lastInput);
				}
				// Cancel drops the keyboard and shows the last committed value again, discarding
				// the typed text.
				if (currentKeyBoard.wasCanceled){
					currentKeyBoard = null;
					this.valueLabel.SetText(_value);
				}else
				if (currentKeyBoard.done){
					_value = str;
					this.valueLabel.SetText(_value);
					currentKeyBoard = null;
				}
			}
		}
	}
}
