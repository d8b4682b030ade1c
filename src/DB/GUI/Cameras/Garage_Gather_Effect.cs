/*
 * After its camera renders, asks the assigned GarageEffectCamera to run FinalGather and composite
 * the frame.
 */
using UnityEngine;

namespace DB
{
	namespace GUI
	{
		namespace Cameras
		{
			public class Garage_Gather_Effect : MonoBehaviour
			{
				
				public GarageEffectCamera garageCamera;
				public Camera mainCamera;

				public void OnPostRender() 
				{
					garageCamera.FinalGather();
				}
				
			}
		}
	}
}
