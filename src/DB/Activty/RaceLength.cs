namespace DB.Activty
{
	// индекс - суффикс заголовка гонки (BeginRaceWindow.raceLengthModiff: "", "_quarter", "_half")
	public enum RaceLength
	{
		/// <summary>
		/// Saved as int under "length"; reordering members changes what old saves load.
		/// </summary>
		mile,
		quarter,
		half
	}
}
