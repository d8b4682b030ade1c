/*
 * After its camera renders, asks the assigned MapCameraEffect to run FinalGather and composite the
 * frame.
 */
using UnityEngine;

namespace DB
{
	namespace GUI
	{
		namespace Cameras
		{
			public class CitiMap_Gather_Effect : MonoBehaviour 
			{
				
				public MapCameraEffect cityMapCamera;
				public Camera mainCamera;

				public void OnPostRender() 
				{
					cityMapCamera.FinalGather();
				}
				
			}
		}
	}
}
