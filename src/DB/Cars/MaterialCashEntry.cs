namespace DB.Cars
{
	// a slot of Paint.materialCash: sample paint and whether it is bought
	public struct MaterialCashEntry
	{
		/// <summary>
		/// A null paint marks an unused slot. Save ignores such slots.
		/// </summary>
		public Paint paint;
		public bool opened;
	}
}
