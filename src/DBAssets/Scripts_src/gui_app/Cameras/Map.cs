using UnityEngine;

using DB.Physic.Car;
using LanteTra.UI;
using LanteTra.Units;
using LanteTra.Tools.Unity;
using LanteTra.Math;

using DB.GUI.Widgets;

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
