// Stand-in for the Unity engine: Graphics and GL, the drawing calls; there is no screen, nothing is drawn.
namespace UnityEngine
{
	public static class Graphics
	{
		// copies a texture into a render texture through a material: render textures hold no pixels here
		public static void Blit(Texture source, RenderTexture dest)
		{
		}

		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass)
		{
		}

		public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer, Camera camera)
		{
		}
	}

	public static class GL
	{
		public static bool invertCulling;
	}
}
