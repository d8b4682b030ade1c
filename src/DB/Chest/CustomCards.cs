using System.Collections.Generic;
using DB.Cards;

namespace DB.Chest
{
	/// <summary>
	/// Сундук с заранее заданными картами (акции магазина)
	/// </summary>
	public class CustomCards : Chest
	{
		private List<BonusCard> cards;

		/// <summary>
		/// The seed and type are fixed. The contents come only from the given list.
		/// </summary>
		public CustomCards(List<BonusCard> cards, string chestModel) : base(ChestType.shop_small, 0)
		{
			this.cards = cards;
			this.chestModel = chestModel;
		}

		public override List<BonusCard> CreateContent()
		{
			// A new list each time, so changes to it leave the stored list as it is.
			return new List<BonusCard>(cards);
		}
	}
}
