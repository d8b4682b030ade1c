/*
 * Side panel for the part shop immovable: it passes the immovable to RightMenu, then sets its
 * localized header and picture.
 */
using UnityEngine;
using LanteTra;

using DB.Immovables;
using DB.GUI.Immovables;
using DB.GUI.Controllers;

namespace DB.GUI.Immovables
{
	public class PartShop : RightMenu
	{
		public PartShop(Immovable immovable) : base(immovable)
		{
			SetHeader(Localization.GetString("immovable.partShop.title"));
			SetPicture(ImmovableGUI.atlas["picture.partShop"]);
		}
	}
}
