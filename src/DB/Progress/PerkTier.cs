/*
 * Three perk tiers numbered 1 to 3, so no member has the value 0.
 */
namespace DB.Progress
{
	// MenuPerks: (PerkTier)(page + 1)
	public enum PerkTier
	{
		tier_1 = 1,
		tier_2 = 2,
		tier_3 = 3
	}
}
