/*
 * Base for race tracks. Create maps a MapID to a concrete map, and LoadScene loads the map bundle
 * asynchronously. SceneLoaded then hands the bundle to the environment, lets the subclass prepare
 * assets and reports readiness. Subclasses override hooks such as MapAssetPrepare, GetPathPoint
 * and GetStartAnimation. The base Update moves map lights along lightAnchor.z, which Race.Update
 * sets to the player's position.
 */
using System;
using UnityEngine;
using LanteTra;
using DB.Race.Maps.Region_1;
using DB.Race.Maps.Region_2;

namespace DB.Race
{
	public struct PathPoint
	{
		public Vector3 position;
		public Vector3 forward;
	}

	public abstract class Map {

		protected Environments.Race	environment;
		protected string assetName;
		public readonly MapID mapID;

		protected Race race;
		protected GameObject sceneGO;

		public Vector3 lightAnchor;
		protected MapLightsData mapLightData;

		public Map(MapID id)
		{
			this.mapID = id;
		}

		public virtual void SetRace (Race race)
		{
			this.race = race;
		}

		public void SetEnvironment (Environments.Race environment)
		{
			this.environment = environment;
		}

		public void LoadScene ()
		{
			// The bundle path is built from assetName, which this class never assigns itself.
			BundleManager.LoadBundle ("maps/" + assetName, "currentMap", SceneLoaded);
		}

		void SceneLoaded (BundleDescription bundle)
		{
			environment.SetScene (bundle);
			sceneGO = environment.sceneGO;

			// sceneGO and the environment scene are set before MapAssetPrepare runs, and
			// MapAssetReady is reported only after preparation.
			MapAssetPrepare (bundle);

			environment.MapAssetReady ();
		}

		public virtual void MapAssetPrepare (BundleDescription bundle)
		{

		}

		public virtual void Update (float dT)
		{
			if (mapLightData != null) {
				mapLightData.UpdateLights (lightAnchor.z);
			}
		}

		public virtual void Remove()
		{

		}

		public virtual void DidableAmbient ()
		{

		}

		public virtual void SetSlowmotion (float speed)
		{
			
		}

		public virtual PathPoint GetPathPoint (int index, float distance)
		{
			PathPoint result;
			result = new PathPoint ();

			result.forward = Vector3.forward;
			// Default straight lanes: index 0 at x 2.3, index 1 at x -2.3, any other index at x 0.
			// For example, index 1 at distance 100 gives (-2.3, 0, 100) facing forward.
			result.position.z = distance;

			switch (index) {
			case 0:
				result.position.x = 2.3f;
				break;

			case 1:
				result.position.x = -2.3f;
				break;
			}
				
			return result;
		}

		public virtual AnimationSet GetStartAnimation()
		{
			throw new System.Exception ("map have not start animation");
		}

		public virtual PathPoint GetHeatingPlace(int index)
		{
			return new PathPoint ();
		}

		public static Map Create (MapID id)
		{
			switch (id) {
			case MapID.region_1_Docks:
				return new Docks ();

			case MapID.region_1_DragStrip:
				return new DragStrip ();

			case MapID.region_1_Illegal:
				return new Illegal ();

			case MapID.region_2_MountinRoad:
				return new MountinRoad ();
			}

			// Any MapID without a case here ends in this exception, which names the ID and its
			// number.
			throw new System.Exception ("Карта отсутсвует " + id + "#" + (int)id);
		}
	}
}
