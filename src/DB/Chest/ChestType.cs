namespace DB.Chest
{
	// номер хранится в progress.sav и в ключах локализации "storage.chests.name.N"
	public enum ChestType
	{
		/// <summary>
		/// New types go at the end. CustomCards always reports shop_small.
		/// </summary>
		free,
		small,
		medium,
		huge,
		shop_small,
		shop_medium,
		shop_huge
	}
}
