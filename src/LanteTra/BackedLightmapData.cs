/*
 * Keeps each listed renderer's lightmap index and scale-offset, plus a light probe set, as
 * serialized data on a component, and writes them back to the scene when Applay is called.
 */
using UnityEngine;

namespace LanteTra {
	public class BackedLightmapData : MonoBehaviour {
		[SerializeField] private RendererInfo[] renderersList;
		[SerializeField] public LightProbes probes;

		[System.Serializable]
		private struct RendererInfo
		{
		    public Renderer renderer;
		    public int lightmapIndex;
		    public Vector4 lightmapOffsetScale;
		}
		
		public void Applay() {
		    foreach (RendererInfo rendererInfo in renderersList) {
		        // Destroyed or unassigned renderers are skipped, and the probes are assigned even
		        // if the list is empty.
		        if (rendererInfo.renderer != null) {
			        rendererInfo.renderer.lightmapIndex = rendererInfo.lightmapIndex;
			        rendererInfo.renderer.lightmapScaleOffset = rendererInfo.lightmapOffsetScale;
				}
			}
			LightmapSettings.lightProbes = probes;
		}
	}
}
