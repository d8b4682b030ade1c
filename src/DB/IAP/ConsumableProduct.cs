/*
 * Base for products registered with Unity Purchasing as consumables, which can be bought
 * repeatedly.
 */
using UnityEngine;

namespace DB.IAP {
public abstract class ConsumableProduct : StoreProduct {
	public ConsumableProduct(string storeId, string unifyName) : base(storeId, unifyName, UnityEngine.Purchasing.ProductType.Consumable) { }
}
}
