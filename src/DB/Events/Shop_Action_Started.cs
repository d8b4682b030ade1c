/*
 * Event payload carrying the ShopAction that was started.
 */
using UnityEngine;
using DB.PremiumShop.Actions;

namespace DB.Events
{
    public class Shop_Action_Started : Event
    {
        public readonly ShopAction action;

        public Shop_Action_Started(ShopAction action)
        {
            this.action = action;
        }
    }
}
