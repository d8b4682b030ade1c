// Stand-in for the Unity engine: Renderer, MeshRenderer and ParticleSystemRenderer; they keep their settings, nothing is drawn.
namespace UnityEngine
{
	/// <summary>
	/// Renderer holds one material; reading material the first time clones the shared one and marks
	/// it owned, while setting sharedMaterial or copying the renderer clears that mark.
	/// </summary>
	public class Renderer : Component
	{
		private Material _material;
		private bool _materialIsOwn;

		public UnityEngine.Rendering.LightProbeUsage lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.BlendProbes;
		public Transform probeAnchor;
		public bool castShadows = true;
		public bool receiveShadows = true;
		public bool useLightProbes;
		public int lightmapIndex = -1;
		public Vector4 lightmapScaleOffset = new Vector4(1f, 1f, 0f, 0f);

		public Material sharedMaterial
		{
			get { return _material; }
			set
			{
				_material = value;
				_materialIsOwn = false;
			}
		}

		// this renderer's own copy of the shared material, made on first use
		public Material material
		{
			get
			{
				if (!_materialIsOwn && (object)_material != null)
				{
					Material own = (Material)_material.CloneObject();
					own.name = _material.name + " (Instance)";
					_material = own;
					_materialIsOwn = true;
				}
				return _material;
			}
			set
			{
				_material = value;
				_materialIsOwn = true;
			}
		}

		internal override Component CopyFor(GameObject owner)
		{
			Renderer r = (Renderer)base.CopyFor(owner);
			r._materialIsOwn = false;
			return r;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class ParticleSystemRenderer : Renderer
	{
	}
}

namespace UnityEngine.Rendering
{
	public enum LightProbeUsage
	{
		Off,
		BlendProbes
	}

	public enum OpaqueSortMode
	{
		Default,
		FrontToBack,
		NoDistanceSort
	}
}
