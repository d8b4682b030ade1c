/*
 * Plain data for a submenu entry: an icon, a title, a tap callback and a display rect. Its
 * disabled state can be set but never cleared.
 */
using LanteTra;
using LanteTra.UI;

namespace DB.GUI.Garage {
	public class SubmenuItem
    {
		public AtlasSprite iconSprite;
		public System.Action<SubmenuItem> tapAction;

		public TexturedRect item;

		public string title;

		private bool _isDisabled;


		/// <summary>
		/// Leaves every field unset.
		/// </summary>
		public SubmenuItem()
        {

		}

		public SubmenuItem( AtlasSprite iconSprite, string title, System.Action<SubmenuItem> tapAction )
		{
			this.iconSprite = iconSprite;
			this.title = title;
			this.tapAction = tapAction;
		}

		public bool isDisabled {
			get {
				return _isDisabled;
			}
		}
		public void Disable()
		{
			_isDisabled = true;
		}

	}
}
