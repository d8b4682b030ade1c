/*
 * Before the UI camera renders, copies the current CameraGUI inverse half-screen sizes into global
 * shader values and zeroes their offsets.
 */
using UnityEngine;


	namespace LanteTra.UI
	{
		internal class GUI_CameraBehaviour: MonoBehaviour
		{
			void OnPreRender ()
			{
				Shader.SetGlobalFloat("_camHHI", CameraGUI.current.fScreenHeightHalfInvert);
				Shader.SetGlobalFloat("_camHWI", CameraGUI.current.fScreenWidthHalfInvert);
				Shader.SetGlobalFloat("_camOffY", 0);
				Shader.SetGlobalFloat("_camOffX", 0);
			}
			
			void OnPostRender ()
			{
			}
		}
	}
