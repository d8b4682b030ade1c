/*
 * Concrete cloud save page that CloudSaveContent.Create returns; it adds no behaviour.
 */
using LanteTra.UI.Advanced;
using LanteTra.UI;

using DB.Environments;

namespace DB.GUI.Garage.Burger
{
    public class GooglePlayServiceCloud : CloudSaveContent
    {
        public GooglePlayServiceCloud( BurgerMenu menu ) : base( menu )
        {
        }
    }
}
