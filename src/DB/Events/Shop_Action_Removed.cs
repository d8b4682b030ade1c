/*
 * Event payload carrying the ShopAction that was removed.
 */
using UnityEngine;
using DB.PremiumShop.Actions;

namespace DB.Events
{
    public class Shop_Action_Removed : Event
    {
        public readonly ShopAction action;

        public Shop_Action_Removed(ShopAction action)
        {
            this.action = action;
        }
    }
}
