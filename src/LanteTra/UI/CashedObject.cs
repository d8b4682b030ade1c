/*
 * Wraps a GameObject so GUI code can pool and reuse it. The mask given at construction decides
 * which of MeshFilter, MeshRenderer and Mesh are created, and each accessor throws when its part
 * is absent. Release empties and hides the object for reuse, Restore shows it again, and Remove
 * destroys it unless DetachObject was called first. ChangeMesh swaps in another mesh and keeps the
 * object's own mesh aside while a shared one is on show.
 */
using System;
using UnityEngine;

namespace LanteTra.UI {
	public class CashedObject {
		public GameObject gameObject;
		public Transform goTrans;
		MeshFilter _meshFilter;
		MeshRenderer _meshRenderer;
		Mesh _mesh;
		public readonly CashedObjectContent mask;
		/// <summary>
		/// True while _mesh is a mesh passed in as shared; the object's own mesh then waits in
		/// oldMesh, so Release and later ChangeMesh calls put it back instead of touching the
		/// shared one.
		/// </summary>
		bool meshShared;
		Mesh oldMesh;
		/// <summary>
		/// Set by DetachObject; afterwards Release keeps scale, rotation and active state, and
		/// Remove does nothing.
		/// </summary>
		bool objectDetached;

		public CashedObject(CashedObjectContent contentMask) {
			mask = contentMask;
			gameObject = new GameObject("GUI_Object");
			goTrans = gameObject.transform;
			if((mask & CashedObjectContent.meshFilter) != 0)
				_meshFilter = gameObject.AddComponent<MeshFilter>();
			if((mask & CashedObjectContent.meshRenderer) != 0) {
				_meshRenderer = gameObject.AddComponent<MeshRenderer>();
				_meshRenderer.castShadows = false;
				_meshRenderer.receiveShadows = false;
			}
			// The mesh flag also needs the meshFilter flag, because the new Mesh is assigned to
			// _meshFilter, which is null otherwise.
			if((mask & CashedObjectContent.mesh) != 0) {
				_mesh = new Mesh();
				_meshFilter.sharedMesh = _mesh;
			}
		}

		/// <summary>
		/// No components are looked up here, so _meshFilter, _meshRenderer and _mesh stay null.
		/// </summary>
		public CashedObject(GameObject go) {
			gameObject = go;
			goTrans = gameObject.transform;
			mask = CashedObjectContent.prefab;
		}

		public MeshFilter meshFilter {
			get{
				if((mask & CashedObjectContent.meshFilter) == 0)
					throw new Exception("GUI Object have not mesh Filter");
				return _meshFilter;
			}
		}

		public MeshRenderer meshRenderer {
			get{
				if((mask & CashedObjectContent.meshRenderer) == 0)
					throw new Exception("GUI Object have not mesh Renderer");
				return _meshRenderer;
			}
		}
	
		public Mesh mesh {
			get{
				if((mask & CashedObjectContent.mesh) == 0)
					throw new Exception("GUI Object have not Mesh");
				return _mesh;
			}
		}

		public bool CheckObjectMask(CashedObjectContent mask) {
			// True if any one of the given flags is set, not all: asking for mesh|meshRenderer on
			// an object with only meshRenderer returns true.
			return ((this.mask & mask) != 0);
		}

		public void ChangeMesh(Mesh newMesh, bool meshShared = false) {
			if((mask & CashedObjectContent.mesh) == 0)
				throw new Exception("GUI Object have not Mesh");
		
			// Put the owned mesh back first, so the next step parks or destroys that mesh and
			// never the shared one currently shown.
			if(this.meshShared)
				_mesh = oldMesh;
			if(meshShared) {
				this.meshShared = meshShared;
				oldMesh = _mesh;
				oldMesh.Clear(false);
				oldMesh.UploadMeshData(false);
			}else{
				// A non-shared swap destroys the current owned mesh, and newMesh becomes the owned
				// mesh that Remove later destroys.
				UnityEngine.Object.Destroy(_mesh);
			}
			this.meshShared = meshShared;
			_mesh = newMesh;
			_meshFilter.sharedMesh = newMesh;
		}

		public void Restore() {
			gameObject.SetActive(true);
		}

		public void Release() {
			// A shared mesh is only dropped and the owned one reattached; an owned mesh is emptied
			// but kept for the next use.
			if(meshShared) {
				_mesh = oldMesh;
				_meshFilter.sharedMesh = _mesh;
				meshShared = false;
			}
			else if (_mesh != null){
				_mesh.Clear(false);
				_mesh.UploadMeshData(false);
			}
			if(_meshRenderer != null)
				_meshRenderer.sharedMaterial = null;
			goTrans.parent = null;
			if(objectDetached == false){
				goTrans.localScale = Vector3.one;
				goTrans.localRotation = Quaternion.identity;
				gameObject.SetActive(false);
			}
		}

		public void DetachObject() {
			objectDetached = true;
			goTrans.parent = null;
		}

		public void Remove() {
			if(objectDetached == true)
				return;
			if(_mesh != null)
				UnityEngine.Object.Destroy(_mesh);
			if(gameObject != null)
				UnityEngine.Object.Destroy(gameObject);
		}
	}
}
