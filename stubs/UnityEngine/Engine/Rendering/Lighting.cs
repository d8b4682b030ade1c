// Stand-in for the Unity engine: lighting and render settings (LightmapSettings, LightmapData, RenderSettings,
// QualitySettings, LightProbes) and the light-effect components (LensFlare, FlareLayer, Projector); kept, not drawn.
namespace UnityEngine
{
	public static class LightmapSettings
	{
		public static LightmapData[] lightmaps = new LightmapData[0];
		public static LightmapsMode lightmapsMode;
		public static LightProbes lightProbes;
	}

	public class LightmapData
	{
		public Texture2D lightmapLight;
		public Texture2D lightmapDir;
	}

	public enum LightmapsMode
	{
		Single,
		Dual,
		Directional
	}

	public class LightProbes : Object
	{
	}

	public static class RenderSettings
	{
		public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static Color fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
		public static Material skybox;
	}

	public static class QualitySettings
	{
		public static int pixelLightCount = 4;
		public static int vSyncCount = 1;
	}

	public class LensFlare : Behaviour
	{
		public float brightness = 1f;
	}

	public class FlareLayer : Behaviour
	{
	}

	public class Projector : Behaviour
	{
	}
}
