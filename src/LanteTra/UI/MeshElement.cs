/*
 * Mesh-renderer element showing either a given mesh, optionally shared, or its cached object's own
 * mesh, with the material GetMaterial returns for shaderNormal and render modes reset.
 */
using UnityEngine;

namespace LanteTra.UI
{
	public class MeshElement : MeshRendererElement
	{
		public MeshElement(Mesh mesh, bool meshShared = false)
		{
			cashedObject.ChangeMesh(mesh, meshShared);
			
			cashedObject.meshRenderer.sharedMaterial = 
					material = GetMaterial(shaderNormal);
					
			RenderMode_Reset();
		}

		public MeshElement()
		{
			cashedObject.meshRenderer.sharedMaterial = 
					material = GetMaterial(shaderNormal);

			RenderMode_Reset();
		}

		public Material GetCurrentMaterial()
		{
			return material;
		}

		/// <summary>
		/// Requests a cached object whose content is a mesh.
		/// </summary>
		protected override CashedObject InitGO()
		{
			CashedObject cashed = GetObject(CashedObjectContent.MeshObject);

			return cashed;
		}
	}
}
