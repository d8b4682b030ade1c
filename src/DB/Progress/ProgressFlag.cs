/*
 * Ten flags numbered 0 to 9 in declaration order, so inserting or moving a member changes the
 * number of every member after it.
 */
namespace DB.Progress
{
	// bit of the "progress" flags in progress.sav (GameProgress.GetFlag/SetFlag, 11 bytes)
	public enum ProgressFlag
	{
		partition_available_race,
		partition_available_upgrade,
		partition_available_dealer,
		partition_available_character,
		__Legacy__partition_available_upgrade_styling_paint,
		__Legacy__partition_available_upgrade_styling_body,
		__Legacy__partition_available_upgrade_styling_wheels,
		partition_available_upgrade_styling,
		boostersUseAvailable,
		freeChestAvailable
	}
}
