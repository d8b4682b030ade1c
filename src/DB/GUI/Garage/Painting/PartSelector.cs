/*
 * Shows a column of three part slots, a body icon then two wheel icons, and keeps track of which
 * is active, swapping their background sprites and raising onPartChanged on selection. Each slot's
 * first child is an "unsaved" badge, which UpdateSlotChanging toggles from the selected car's
 * temporary paints.
 */
using System;
using UnityEngine;

using LanteTra;
using LanteTra.Common;
using LanteTra.UI;

using Rect = LanteTra.UI.Rect;
using Event = LanteTra.UI.Event;

namespace DB.GUI.Garage.Painting
{
	public class PartSelector : Rect
	{
		TexturedRect[] slots;

		Atlas atlas;

		int currentSlot;

		public PartSelector()
		{
			Style("width:0.1710sh;height:0.45sh;color:#fff3;left:0px;top:0.2631sh;").AppendToRoot();


			slots = new TexturedRect[3];
			atlas = Atlas.Get("painting");

			string[] parts = new string[]{"part.body", "part.wheels", "part.wheels"};


			for (int i = 0; i < slots.Length; i++)
			{
				// The "index" attribute is how SlotOnTap identifies the slot. Slot 0 starts active
				// to match currentSlot's default of 0.
				var rect = new TexturedRect()
					.SetSprite(i == 0 ? atlas["slot.back.active"] : atlas["slot.back"])
					.Style("right:0px;")
					.AppendTo(this)
					.SetAttribute("index", i) as TexturedRect;
				rect.top = new Unit(0.1513f * i, SUnit.screenHeight);
				rect.OnTap(SlotOnTap);
				slots[i] = rect;


				// Appended first so that it is firstChild, which UpdateSlotChanging relies on.
				new TexturedRect()
					.SetSprite(atlas["part.unsaved"])
					.Style("left:0.022sh;top:0.004sh;")
					.AppendTo(rect)
					.Hide();

				new TexturedRect()
					.SetSprite(atlas[parts[i]])
					.Style("center:0px;middle:0px;")
					.AppendTo(rect);

			}


		}

		void SlotOnTap(Element sender, Event evnt)
		{
			int slot = sender.attr.GetInt("index");
			if (slot == currentSlot)
				return;

			SelectSlot(slot);
		}

		/// <summary>
		/// Unlike a tap, this does not skip the current slot, so onPartChanged is raised even for
		/// the same slot. slot must be 0..2.
		/// </summary>
		public void SelectSlot(int slot)
		{
			slots[currentSlot]
				.SetSprite(atlas["slot.back"]);

			slots[slot]
				.SetSprite(atlas["slot.back.active"]); ;


			currentSlot = slot;
			if(onPartChanged != null)
				onPartChanged(slot);
		}

		/// <summary>
		/// A badge shows for each slot whose temporary paint (body, wheel, second wheel) on
		/// Car.selected is not null.
		/// </summary>
		public void UpdateSlotChanging()
		{
			if(DB.Cars.Car.selected.paint_Body_Temporary != null)
				slots[0].firstChild.Show();
			else slots[0].firstChild.Hide();

			if(DB.Cars.Car.selected.paint_Wheel_Temporary != null)
				slots[1].firstChild.Show();
			else slots[1].firstChild.Hide();

			if(DB.Cars.Car.selected.paint_Wheel2_Temporary != null)
				slots[2].firstChild.Show();
			else slots[2].firstChild.Hide();
		}

		public event Action<int> onPartChanged;


		public override void Remove ()
		{
			base.Remove ();
			onPartChanged = null;
		}
	}
}
