/*
 * Booster pack variant; GetReadyConsumable may choose it by the shared unify name.
 */
namespace DB.IAP.Products {
public class Package_Boosters_6 : ConsumableProduct {
	public Package_Boosters_6():base("boosters_pack6", "Package.Boosters"){}
}
}
