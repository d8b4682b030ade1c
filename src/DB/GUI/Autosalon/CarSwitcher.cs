/*
 * A bottom strip that lays out one CarSlot per dealer car in a horizontal scroll zone and keeps
 * one slot selected. SetCars rebuilds the strip and selects the first slot. Taps go through
 * TapOnSlot, which moves the selection and reports the car through onCarChanged.
 */
namespace DB.GUI.Autosalon {
	using LanteTra.UI;
	using UnityEngine;
	using LanteTra;
	using DB.Cars;
	using DB.GUI;
	using System.Collections.Generic;


	public class CarSwitcher : TexturedRect
	{
		ScrollingZoneHorizontal scrollingZone;
		
		List<CarSlot> carSlots;
		System.Action<DealerInstanceData> onCarChanged;
		
		CarSlot selectedSlot;


		public CarSwitcher(System.Action<DealerInstanceData> onCarChanged)
		{
			Style("width:100%;height:0.2092sh;color:#000e;bottom:0px;")
				.AppendToRoot();

			scrollingZone = new ScrollingZoneHorizontal().Style("width:100%;height:100%;")
				.AppendTo(this) as ScrollingZoneHorizontal;

			carSlots = new List<CarSlot>(35);

			this.onCarChanged = onCarChanged;
		}


		public void SetCars(List<DealerInstanceData> list)
		{
			scrollingZone.Empty();
			carSlots.Clear();
			selectedSlot = null;

			float screenHeight = Screen.height * 1f;
			float side = screenHeight * 0.0263f;
			// The slot pitch in pixels is the rounded slot width (0.3223sh) plus a 4 px gap. At a
			// screen height of 1000 px, side is 26.3 and slot is 322 + 4 = 326, so ten cars give a
			// zone of 3260 + 52.6 px.
			int slot = (int)(screenHeight * 0.3223f + 0.5) + 4;

			scrollingZone.scrollingZoneSize = slot * list.Count + side * 2;
			for(int i = 0; i < list.Count; i++)
			{
				DealerInstanceData data = list[i];
				CarSlot car = new CarSlot(data, TapOnSlot)
					.Style("height:100%;pixel-correction:4,0,5,0;").AppendTo(scrollingZone) as CarSlot;
				car.left = new Unit(i * slot + side);
				carSlots.Add(car);
			}

			selectedSlot = carSlots[0];
			selectedSlot.Select();

			if(onCarChanged != null)
				onCarChanged(selectedSlot.instanceData);
		}


		void TapOnSlot(CarSlot slot)
		{
			if(selectedSlot != null)
				selectedSlot.Deselect();

			selectedSlot = slot;
			slot.Select();

			if(onCarChanged != null)
				onCarChanged(slot.instanceData);
		}
	}
}
