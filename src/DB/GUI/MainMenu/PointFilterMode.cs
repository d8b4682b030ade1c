namespace DB.GUI.MainMenu
{
	// downScale of CameraController.CaptureScreenAndStopRendering
	public static class PointFilterMode
	{
		/// <summary>
		/// This is a downScale value. Zero is the only one defined here.
		/// </summary>
		public const int none = 0;
	}
}
