// Stand-in for the Unity engine: Screen, the device's screen; its size comes from the setting GAME_SCREEN.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width
		{
			get { return StandInSettings.screenWidth; }
		}

		public static int height
		{
			get { return StandInSettings.screenHeight; }
		}

		public static bool autorotateToPortrait;
		public static bool autorotateToPortraitUpsideDown;
		public static bool autorotateToLandscapeLeft = true;
		public static bool autorotateToLandscapeRight = true;
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout;
	}

	public enum ScreenOrientation
	{
		Portrait,
		PortraitUpsideDown,
		LandscapeLeft,
		LandscapeRight,
		AutoRotation
	}
}
