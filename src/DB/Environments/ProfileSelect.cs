/*
 * Drives the animated background behind profile selection. The constructor sets the static
 * current, locks its atlas, creates the camera, GUI, road-segment manager and physics world, and
 * applies the auth scene. Every 6 seconds Update spawns a car from a random instance path; once
 * its model is fully loaded, the previous car rides out and the new one rides in. Open loads the
 * scene and road-segment bundles in turn, then replaces the current environment with a new
 * ProfileSelect.
 */
using System.Collections.Generic;

using LanteTra.UI;
using DB.GUI.Controllers;

using DB.Physic;
using DB.Physic.Car;

using DB.Cars;
using UnityEngine;
using UnityEngine.Rendering;
using DB.ProfileSelect;
using System;
using LanteTra;
using LanteTra.Common;
using DB.GUI.Cameras;

namespace DB.Environments
{
	public class ProfileSelect : LanteTra.Environment
	{
		public float velocity;
		
		private DB.GUI.Controllers.ProfileSelect selectGUI;

		private SegmentManager segmentManager;

		private DB.GUI.Cameras.ProfileSelect floatCamera;
		
		private World world;


		/// <summary>
		/// On each CreateCar, activeCar and pastCar, along with their animators, shift by one so
		/// the old car can ride out while the new one rides in.
		/// </summary>
		private Car activeCar;
		private Car pastCar;

		List<string> inctanseList;

		public static ProfileSelect current;
		private CubemapRenderer cbRenderer;

		private CarAnimator currentAnimator;
		private CarAnimator pastAnimator;

		/// <summary>
		/// Starts at zero, so the first Update creates a car at once; after that it resets to 6
		/// seconds.
		/// </summary>
		private float carCreateDelay;
					
		public ProfileSelect()
		{
			current = this;
			
			Atlas.LockTemporary("texture/gui/atlas/profileSelect/", "profileSelect");
			
			camera3d = new GarageEffectCamera();
			gui = selectGUI = new DB.GUI.Controllers.ProfileSelect(this);

			cameraController = floatCamera = new DB.GUI.Cameras.ProfileSelect();
			
			segmentManager = new DB.ProfileSelect.SegmentManager(this);

			floatCamera.SetAnchor(new Vector3(6.04f, 2.45f, -2.4f), Quaternion.Euler(14.5f, -68.9f, 0));
			
			world = new World();
			
			inctanseList = new List<string>()
			{
				"package/beginner.gt86",
				"region/a/random/random.drag.bmw_hight",
				"region/a/random/random.drag.cobalt_hight",
				"region/a/random/random.drag.nissan_hight",
				"region/a/random/random.drag.toyota.celica_hight",
				"region/a/boss/stage_3",
				"region/b/random.drag.alteza.high",
				"region/b/random.drag.rx7.high",
				"region/b/random.drag.silvia.high",
				"region/b/boss.stage_1",
				"region/b/boss.stage_2",
				"region/b/boss.stage_3",
				"region/b/boss.stage_4",
				"region/c/random.drag.350z.hight",
				"region/c/random.drag.e92.hight",
				"region/c/random.drag.supra.hight",
				"region/c/random.drag.R34.hight",
				"region/c/boss.stage_1",
				"region/c/boss.stage_2",
				"region/c/boss.stage_3",
				"region/c/boss.stage_3"
			};

			CarPrefab.Init();

			SphericalHarmonicsL2 sh = new SphericalHarmonicsL2();
			sh.AddAmbientLight(Color.red);

			BundleManager.GetBundle("authScene", delegate(BundleDescription bundle)
                 {
					SceneBundleLoaded(bundle);
				});
			
			velocity = 15;
			
			CreateCubemapRenderer();
		}



		private void SceneBundleLoaded(BundleDescription bundle)
		{
			SetScene(bundle);
		}
		
		private void CreateCubemapRenderer()
		{
			cbRenderer = new CubemapRenderer(CubemapUpdateType.constatnly);
			cbRenderer.SetlayerMask(2048);
			cbRenderer.Enable();
			cbRenderer.SetAnchorPosition(Vector3.up * 0.5f);
		}
		
		private void CreateCar()
		{	
			// Paths are relative to carsInstance/, for example carsInstance/package/beginner.gt86.
			string inctanse = "carsInstance/" + inctanseList.GetRandom<string>();
			CarDefenition dnition = CarDefenition.ParceInstanceDefinitionFromResource(inctanse, null, -1);
			
			pastCar = activeCar;
			Car newactiveCar = new Car(dnition, this);
			activeCar = newactiveCar;
			
			CarPhysic carPhysic = new CarPhysic(newactiveCar, world);
			carPhysic.position = new Vector3(0, 0.6f, -20);
			carPhysic.rotation = Quaternion.Euler(0, 0, 0);
			carPhysic.Prewarm(150);

			pastAnimator = currentAnimator;
			currentAnimator = new CarAnimator(this);
			newactiveCar.animator = currentAnimator;
			
			newactiveCar.SetReflection(cbRenderer.cubemap, false);
			// When the new model finishes loading, the previous animator rides out (there is none
			// for the first car) and the new one plays and rides in.
			newactiveCar.onModelFullLoad += delegate(Car c)
			{
				if (pastAnimator != null)
				{
					pastAnimator.RideOut();
				}
				currentAnimator.Play();
				currentAnimator.RideIn();
			};
			
			// Model loading is queued to run before the next update and uses whatever activeCar is
			// at that moment.
			LanteTra.Application.ExecuteBeforeUpdate(delegate()
			                                {
				activeCar.InitModel(true, false, Car.LoadingType.seqeuntal);
			});
		}
		
		public override void Update()
		{
			carCreateDelay -= Time.deltaTime;
			if (carCreateDelay < 0)
			{
				carCreateDelay = 6f;
				CreateCar();
			}

			base.Update();

			// Segments and physics are stepped only while the environment has not been removed.
			if (!removed)
			{
				segmentManager.Update();
				world.Update(Time.deltaTime);
			}
		}

		public override void Remove()
		{
			base.Remove();
			
			// Releases what this environment owns: the segments, the road-segment bundle loaded by
			// Open, the atlas locked in the constructor, both cars and the cubemap renderer.
			segmentManager.Remove();
			
			BundleManager.UnloadBundle("roadSegments");

			Atlas.UnlockTemporary("profileSelect");

			if (activeCar != null)
			{
				activeCar.Remove();
			}

			// pastCar is removed only if it exists and has not already been removed.
			if (pastCar != null && !pastCar.removed)
			{
				pastCar.Remove();
			}

			cbRenderer.Remove();
		}

		public static void Open(System.Action<ProfileSelect> onReady)
		{
			// authScene is loaded first because the constructor fetches it by name. roadSegments
			// follows, and only then is the current environment popped and the new one pushed.
			BundleManager.LoadBundle("location/loc_autorization", "authScene", 
			                         (BundleDescription b) => 
			{
				BundleManager.LoadBundle("other/road_segments", "roadSegments", 
			                         (BundleDescription b2) => 
				{
					SoundManager.ReleaseSharedListener();
					
					LanteTra.Environment.PopEnvironment();
					
					ProfileSelect env = new ProfileSelect();
					LanteTra.Environment.PushEnvironment(env);
					
					if (onReady != null)
					{
						onReady(env);
					}
				});
			});
		}
	}
}
