/*
 * Two preloader types: game (0, the default) and race (1).
 */
namespace DB.GUI
{
	public enum PreloaderType
	{
		game,
		race
	}
}
