// Stand-in for the Unity engine: Ray, an origin and a direction.
namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;
	}
}
