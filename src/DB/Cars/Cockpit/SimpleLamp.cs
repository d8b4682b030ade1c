/*
 * Shows the gearbox shift phase on a cockpit lamp. CreateGO instantiates the lamp prefab and takes
 * the shared material of its "Object010" child. Update slides that material's "_baseOffset" X
 * value. Because it is the shared material, every renderer using it changes too.
 */
using UnityEngine;
using DB.Physic.Car;

namespace DB.Cars.Cockpit
{
	public class SimpleLamp : ShiftLamp
	{				
		private ShiftingState lastShiftingState;
		private Material lampMaterial;

		public SimpleLamp ()
		{
			
		}		

		public override void SetCar(BodyObject cockpitModel, CarPhysic phisics)
		{
			base.SetCar (cockpitModel, phisics);
		}

		public override void CreateGO() 
		{
			lampObject = GameObject.Instantiate(Resources.Load<GameObject>("models/shift_lamp"));
			base.CreateGO();
			lampMaterial = lampTransform.Find("Object010").GetComponent<Renderer>().sharedMaterial;
		}

		public override void Update()
		{
			base.Update ();
			// lastShiftingState starts at the enum default, so a gearbox already in that state
			// writes no offset until the phase changes. Early and ready both give 0, and each
			// later state adds 0.25.
			if(phisics.gearBox.shiftingPhase != lastShiftingState) 
			{
				lastShiftingState = phisics.gearBox.shiftingPhase;
				switch(lastShiftingState) 
				{
				case ShiftingState.early:
				case ShiftingState.ready:
					lampMaterial.SetVector("_baseOffset", new Vector4(0f, 0f, 0f, 0f));
					break;
				case ShiftingState.good:
					lampMaterial.SetVector("_baseOffset", new Vector4(0.25f, 0f, 0f, 0f));
					break;
				case ShiftingState.best:
					lampMaterial.SetVector("_baseOffset", new Vector4(0.5f, 0f, 0f, 0f));
					break;
				case ShiftingState.late:
					lampMaterial.SetVector("_baseOffset", new Vector4(0.75f, 0f, 0f, 0f));
					break;
				}
			}
		}		
	}
}
