/*
 * Kinds of bonus card, ranging from resources and currencies to boosters and chests.
 */
namespace DB.Cards
{
	// order of BonusCard.CreateFromDefinition
	public enum CardType
	{
		resource,
		gold,
		silver,
		fuel,
		LEGACY,
		collection,
		booster,
		randomChest,
		expa,
		skillPoint
	}
}
