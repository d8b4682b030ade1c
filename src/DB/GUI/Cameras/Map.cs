/*
 * Camera controller that adds no behaviour: its update only runs the base CameraController update.
 */
using UnityEngine;

using DB.Physic.Car;
using LanteTra.UI;
using LanteTra.Tools.Unity;
using LanteTra.Math;


namespace DB
{
	namespace GUI
	{
		namespace Cameras
		{
			public class Map : CameraController
			{
				public Map(CarPhysic carPhysic)
				{

				}


				public override void Update ()
				{

					base.Update();

				}
			}
		}
	}
}
