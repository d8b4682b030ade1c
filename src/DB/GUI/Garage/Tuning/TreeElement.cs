/*
 * Pairs a TuningIcon with one upgrade. The static selected field keeps at most one element
 * selected across all instances. A finger-down moves the selection, calls
 * MenuTuningTree.current.SelectUpgrade, plays a randomised sound and removes the icon flare when
 * that touch ends. The state setter forwards only real changes to the icon.
 */
using System;
using UnityEngine;
using LanteTra.UI;

namespace DB.GUI.Garage.Tuning
{
	public class TreeElement
	{
		public TuningIcon icon;
		public DB.Cars.UpgradeDesc upgrade;
		static Action<int> upgradeSelected;

		static TreeElement selected;

		public TreeElement(LanteTra.UI.Element parent, DB.Cars.UpgradeDesc upgrade)
		{
			this.upgrade = upgrade;

			icon = new TuningIcon(parent, upgrade);

			_state = ElementState.unavailable;

			icon.OnFingerDown(OnFingerDown);
		}

		ElementState _state;
		public ElementState state{ get{return _state;} set{
				if (_state == value) return;
				_state = value;
				icon.SetState(value);
			
			}}

		void OnFingerDown(Element sender, LanteTra.UI.Event evnt)
		{
			// Pressing the already selected element again does nothing, and plays no sound.
			if (selected == this) return;
			if (selected != null) selected.Unselect();
			selected = this;
			
			if (upgradeSelected != null) upgradeSelected(upgrade.id);
			
			Select();
			string soundName = "shared.tuning_select";
            float volume = UnityEngine.Random.Range(0.8f, 0.9f);
            float pitch = UnityEngine.Random.Range(0.9f, 1.1f);
			SoundManager.PlayIntarface(soundName, volume, false, 0, pitch);
			// A new handler is attached on each press, bound to that touch's own end.
			evnt.touchState.onEnded += (f) => {icon.RemoveFlare();};
		}

		void Select()
		{
			MenuTuningTree.current.SelectUpgrade(upgrade.id);
			this.icon.Select();
		}

		void Unselect()
		{
			this.icon.Unselect();
		}

		void Install()
		{

		}

		Vector2 _position;
		public TreeElement SetPosition(Vector2 position)
		{
			_position = position;
			icon.left = position.x.U();
			icon.top = position.y.U();
			return this;
		}

		public Vector2 position{get{return _position;}}

		public void Remove()
		{
			// Clears the static reference, so a removed element is never unselected later.
			if (selected == this) selected = null;
			icon.Remove();
		}
	}
}
