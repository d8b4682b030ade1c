/*
 * Wraps one body part model taken from the car's model bundle. LoadAsset instantiates the named
 * prefab and replaces any previous instance. It then prepares every renderer in the new hierarchy
 * with the car's paint, glass and light probe anchor, attaches the instance to the car through
 * AppendPart and fires onReady. The instance stays owned here until ReleaseBody hands it to the
 * caller or Remove destroys it. AddToBackeCollection later walks the same hierarchy and passes
 * renderers on layer 14 into a bake collection; PrepareLoadedObject puts untouched layer-0 objects
 * on that layer.
 */
using System;
using UnityEngine;
using DB.Physic.Car;
using LanteTra.Develop;
using DB.Events;
using LanteTra;
using LanteTra.Tools;

namespace DB.Cars
{
	public class BodyObject
	{
		public GameObject gameObject;
		public Paint paint;
		public Paint glass;
		private Car car;

		public System.Action onReady;

		public BodyObject(Car car, Paint paint)
		{
			this.car = car;
			this.paint = paint;
		}
		
		public void SetMaterialLike(Paint source)
		{
		}
		/// <summary>
		/// A missing asset only logs a warning, and the current instance stays as it is. The new
		/// copy is created before the old one is destroyed, so the field is swapped only once a
		/// replacement exists.
		/// </summary>
		public void LoadAsset(string name)
		{
			GameObject newBody = car.modelBundle.GetObjectOrNull<GameObject>(name);
			if (newBody == null)
			{
				DevTools.Report("Asset " + car.prefab.assetPath + ":" + name, " ", ReportLevel.warning);
				return;
			}
			GameObject inst = GameObject.Instantiate(newBody);
			if (gameObject != null)
			{
				GameObject.Destroy(gameObject);
			}
			gameObject = inst;
			PrepareLoadedObject(gameObject);

			// assemble loaded model
			car.AppendPart(gameObject);
			if (onReady != null)
			{
				onReady();
			}
		}

		public bool removed { get; private set; }
		
		public void Remove()
		{
			if (removed)
			{
				return;
			}
			if (gameObject != null)
			{
				GameObject.Destroy(gameObject);
			}
			removed = true;
			
		}
		public void Hide()
		{
			if (gameObject)
			{
				gameObject.SetActive(false);
			}
		}

		public void Show()
		{
			if (gameObject)
			{
				gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Gives the current instance to the caller and clears the field, so a later LoadAsset or
		/// Remove will not destroy it; from then on the caller owns its lifetime.
		/// </summary>
		public GameObject ReleaseBody()
		{
			var result = gameObject;
			
			gameObject = null;
			return result;
		}
		
		/// <summary>
		/// Recurses depth-first through all children. Objects with a renderer get blended light
		/// probes anchored at the car, and their tag picks the material: paint and glass swap in
		/// the shared material, while cube keeps its own material and receives the paint cubemap.
		/// Objects without a renderer that are tagged dummy are registered with the car instead.
		/// </summary>
		private void PrepareLoadedObject(GameObject target)
		{
			var r = target.GetComponent<Renderer>();
			if (r != null)
			{
				r.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.BlendProbes;
				r.probeAnchor = car.lightProbeAnchor;

				if (target.layer == 0)
				{
					target.layer = 14;
				}
				if (target.CompareTag("paint"))
				{
					r.sharedMaterial = paint.material;
				}
				else if (target.CompareTag("glass"))
				{
					r.sharedMaterial = glass.material;
				}
				else if (target.CompareTag("cube"))
				{
					Material mat = r.sharedMaterial;
					if (mat == null)
					{
						Debug.LogWarning("Shared material is null on " + r.gameObject.name);
					}
					else
					{
						r.sharedMaterial.SetTexture("_Cube", paint._cubemap);
					}
				}
				else
				{
				}
				// repair shader link
				Material tmaterial = r.sharedMaterial;
				if (tmaterial != null)
				{
					Shader tshader = tmaterial.shader;
					//if not suppoted - find by name
					if (!tshader.isSupported)
					{
						tmaterial.shader = Shader.Find(tshader.name);
					}
				}
			}
			else if (target.CompareTag("dummy"))
			{
				car.RegisterDummy(target);
			}
			foreach (Transform ctrans in target.transform)
			{
				var cgo = ctrans.gameObject;
				PrepareLoadedObject(cgo);
			}
		}
		
		public void AddToBackeCollection(CarBackeMeshCollection collection)
		{
			if (gameObject == null)
			{
				return;
			}
			
			Transform subTransform = gameObject.transform;
			AddTobakeColelction_Process(collection, subTransform);

		}
		
		/// <summary>
		/// A subtree whose root tag contains effect is skipped, children included.
		/// </summary>
		private void AddTobakeColelction_Process(CarBackeMeshCollection collection, Transform trans)
		{
			var go = trans.gameObject;
            if (go.tag.Contains("effect"))
            {
                return;
            }

			if (go.layer == 14)
			{
				MeshRenderer renderer = go.GetComponent<MeshRenderer>();
				if (renderer != null)
				{
					collection.ProcessRenderer(renderer);
				}
			}

			foreach (Transform trn in trans)
			{
				AddTobakeColelction_Process(collection, trn);
			}
		}
	}
}
