/*
 * Shares unify name Package.Boosters; its store id is boosters_pack3.
 */
namespace DB.IAP.Products {
public class Package_Boosters_3 : ConsumableProduct {
	public Package_Boosters_3():base("boosters_pack3", "Package.Boosters"){}
}
}
