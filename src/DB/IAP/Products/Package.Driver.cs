/*
 * Consumable package with no BuyAction override, so buying runs only the base callback.
 */
namespace DB.IAP.Products {
public class Package_Driver : ConsumableProduct {
	public Package_Driver():base("packege_driver", "Package.Driver"){}
}
}
