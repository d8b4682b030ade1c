/*
 * Side panel for the car wash immovable: it hands the immovable to RightMenu and sets a localized
 * header and picture.
 */
using UnityEngine;
using LanteTra;

using DB.Immovables;
using DB.GUI.Immovables;
using DB.GUI.Controllers;

namespace DB.GUI.Immovables
{
	public class CarWash : RightMenu
	{
		public CarWash(Immovable immovable) : base(immovable)
		{
			SetHeader(Localization.GetString("immovable.carWash.title"));
			SetPicture(ImmovableGUI.atlas["picture.carWash"]);
		}
	}
}
