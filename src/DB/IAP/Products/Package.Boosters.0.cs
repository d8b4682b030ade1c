/*
 * Shares unify name Package.Boosters with other booster packs; only the store id differs.
 */
namespace DB.IAP.Products {
public class Package_Boosters_0 : ConsumableProduct {
	public Package_Boosters_0():base("pack.booster", "Package.Boosters"){}
}
}
