/*
 * Side panel for the gas station immovable: it hands the immovable to RightMenu, then sets a
 * localized header and picture.
 */
using UnityEngine;
using LanteTra;

using DB.Immovables;
using DB.GUI.Immovables;
using DB.GUI.Controllers;

namespace DB.GUI.Immovables
{
	public class GasStation : RightMenu
	{
		public GasStation(Immovable immovable) : base(immovable)
		{
			SetHeader(Localization.GetString("immovable.gasStation.title"));
			SetPicture(ImmovableGUI.atlas["picture.gasStation"]);
		}
	}
}
