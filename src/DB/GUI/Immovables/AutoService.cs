/*
 * Side panel for the auto service immovable: it passes the immovable to RightMenu, then sets a
 * localized header and picture.
 */
using UnityEngine;
using LanteTra;

using DB.Immovables;
using DB.GUI.Immovables;
using DB.GUI.Controllers;

namespace DB.GUI.Immovables
{
	public class AutoService : RightMenu
	{
		public AutoService(Immovable immovable) : base(immovable)
		{
			SetHeader(Localization.GetString("immovable.service.title"));
			SetPicture(ImmovableGUI.atlas["picture.service"]);
		}
	}
}
