/*
 * One of the Package.Boosters variants, told apart by its store id.
 */
namespace DB.IAP.Products {
public class Package_Boosters_1 : ConsumableProduct {
	public Package_Boosters_1():base("boosters_pack1", "Package.Boosters"){}
}
}
