/*
 * Shares unify name Package.Boosters with the other packs; the store id differs.
 */
namespace DB.IAP.Products {
public class Package_Boosters_5 : ConsumableProduct {
	public Package_Boosters_5():base("boosters_pack5", "Package.Boosters"){}
}
}
