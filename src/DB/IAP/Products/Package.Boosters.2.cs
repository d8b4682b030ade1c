/*
 * Booster pack variant; it shares the unify name and differs only in store id.
 */
namespace DB.IAP.Products {
public class Package_Boosters_2 : ConsumableProduct {
	public Package_Boosters_2():base("boosters_pack2", "Package.Boosters"){}
}
}
