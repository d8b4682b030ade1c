/*
 * Consumable package under store id packege_beginer that keeps the base BuyAction.
 */
namespace DB.IAP.Products {
public class Package_Beginner : ConsumableProduct {
	public Package_Beginner():base("packege_beginer", "Package.Beginner"){}
}
}
