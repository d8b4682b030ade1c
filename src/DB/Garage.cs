/*
 * Loads the garage scene bundle and sets up a mirrored floor. LoadScene creates a flat mirror tied
 * to the environment's camera and starts an asynchronous bundle load. When the load finishes,
 * SceneLoaded gives the scene to the environment, switches the Plane001 material to the mirror
 * shader with the mirror's first level, sets up the mirror, and raises sceneLoaded.
 */
using System;
using UnityEngine;
using DB.Environments;
using LanteTra;
using LanteTra.Tools.Unity;

namespace DB
{

	public class Garage
	{
		private Environments.Garage environment;

		private FlatMirror flatMirror;
		
		public event Action sceneLoaded;

		public Garage (Environments.Garage environment)
		{
			this.environment = environment;
		}
		
		public void LoadScene ()
		{

			flatMirror = new FlatMirror (1, 1, 0);
			flatMirror.SetViewCamera(environment.GetCamera());

			
			BundleManager.LoadBundle ("location/loc_garage", "playerGarage", (BundleDescription bandle) => {
				
				this.SceneLoaded (bandle);
			});
		}
		
		public void Show ()
		{
			
		}
		
		public void Hide ()
		{
			if (flatMirror != null){
				flatMirror.Remove();
				flatMirror = null;
			}
		}
		
		private void SceneLoaded (BundleDescription bundle)
		{
			environment.SetScene (bundle);
			
			GameObject scene = environment.sceneGO;

			// The scene must contain a child named Plane001 with a Renderer, or the next line
			// fails.
			Transform transform = scene.transform.Find("Plane001");

			Material material = transform.GetComponent<Renderer>().sharedMaterial;
			material.shader = Shader.Find ("LanteTra/FlatMirror/Flat");
			material.SetTexture("_FlatMirrorReflect", flatMirror.mipLevels[0]);

			
			// The mirror plane faces up through the origin, which is the y = 0 floor.
			flatMirror.SetMirrorPlane (new Plane (Vector3.up, 0))
				.SetLayerMask (18432);
			
			if (sceneLoaded != null)
				sceneLoaded ();
		}
		
		public void Remove ()
		{

		}
	}

}
