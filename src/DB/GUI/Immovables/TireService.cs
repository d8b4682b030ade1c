/*
 * Side panel for the tire service immovable: it hands the immovable to RightMenu and sets a
 * localized header and picture.
 */
using UnityEngine;
using LanteTra;

using DB.Immovables;
using DB.GUI.Immovables;
using DB.GUI.Controllers;

namespace DB.GUI.Immovables
{
	public class TireService : RightMenu
	{
		public TireService(Immovable immovable) : base(immovable)
		{
			SetHeader(Localization.GetString("immovable.tireShop.title"));
			SetPicture(ImmovableGUI.atlas["picture.tireShop"]);
		}
	}
}
