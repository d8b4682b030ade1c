namespace DB.Progress.Collections
{
	// index of Storage.items and of its "list" in progress.sav
	public enum CollectionItemID
	{
		/// <summary>
		/// Values are positions in the saved list, so reordering them remaps old saves.
		/// </summary>
		paints,
		styling,
		wheels
	}
}
