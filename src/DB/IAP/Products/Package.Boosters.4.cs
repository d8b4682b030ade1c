/*
 * Booster pack variant with its own store id under the Package.Boosters name.
 */
namespace DB.IAP.Products {
public class Package_Boosters_4 : ConsumableProduct {
	public Package_Boosters_4():base("boosters_pack4", "Package.Boosters"){}
}
}
