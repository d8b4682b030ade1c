/*
 * Merges the meshes of renderers that share one material into a single mesh under a target
 * transform, then destroys the source objects. The element owns the merged mesh until Clear
 * destroys it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace DB.Cars
{
	public class CarBackeMeshElement
	{
		public Material material;
		private List<MeshRenderer> renderers;
		private Mesh resultMesh;

		public CarBackeMeshElement(Material material) {
			this.material = material;
			this.renderers = new List<MeshRenderer>(10);
		}

		public void AddRenderer(MeshRenderer renderer) {
			this.renderers.Add(renderer);
		}

		public int GetCount() {
			return this.renderers.Count;
		}

		public void Bake(Transform targetTransform, Action<GameObject> objectProcess) {
			List<CombineInstance> combine = new List<CombineInstance>(this.renderers.Count);
			// Each part's matrix maps its local space to world space and then into the target's
			// local space. The merged object, placed at the target's origin with identity
			// rotation, therefore keeps every part where it was in the world.
			Matrix4x4 targetTransformWorldToLocal = targetTransform.worldToLocalMatrix;
			foreach (MeshRenderer  renderer in this.renderers) {
				GameObject o = renderer.gameObject;
				MeshFilter  mf = o.GetComponent<MeshFilter>();
				if (mf == null)  continue;	
				CombineInstance ci = new CombineInstance();
				Mesh mesh = mf.sharedMesh;
				ci.mesh = mesh;
				ci.transform = targetTransformWorldToLocal * o.transform.localToWorldMatrix;
				combine.Add(ci);
			}
			this.resultMesh = new Mesh(); 
			// The two true flags merge all parts into one submesh and apply the per-part matrices.
			resultMesh.CombineMeshes (combine.ToArray(), true, true);
            // Passing true frees the CPU-side copy of the mesh data, so the mesh can no longer be
            // read or edited from script.
            resultMesh.UploadMeshData(true);
			GameObject newObject = new GameObject("backedBody_" + this.material.name);
			newObject.layer = 14;
			MeshFilter newMeshFilter = newObject.AddComponent<MeshFilter>();
			MeshRenderer  newRenderer = newObject.AddComponent<MeshRenderer >();
			newObject.transform.parent = targetTransform;
			newMeshFilter.sharedMesh = this.resultMesh;
			Transform t = newObject.transform;
			t.parent = targetTransform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			newRenderer.sharedMaterial = material;
			// The source objects are destroyed once their geometry lives in the merged mesh.
			foreach (MeshRenderer  renderer in this.renderers) {
				UnityEngine.Object.Destroy(renderer.gameObject);
			}
			combine.Clear();
		}

		public void Clear() {
			if(this.resultMesh != null) UnityEngine.Object.Destroy(this.resultMesh);
		}
	}
}
