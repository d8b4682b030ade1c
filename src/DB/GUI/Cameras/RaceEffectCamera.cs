/*
 * Main game camera that also renders layer 14, added to the culling mask.
 */
using UnityEngine;
using LanteTra.UI;

namespace DB
{
	namespace GUI
	{
		namespace Cameras
		{
			public class RaceEffectCamera : MainGameCamera 
			{

				public RaceEffectCamera() : base()
				{
					unityCamera.cullingMask |= 1<<14;


					
				}
				
				

			}
		}
	}
}
