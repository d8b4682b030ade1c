// Stand-in for Google Play Games: GooglePlayGames.OurUtils.PlatformUtils (the stand-in runs on this machine).
namespace GooglePlayGames.OurUtils
{
	public static class PlatformUtils
	{
		public static bool Supported
		{
			get { return true; }
		}
	}
}
