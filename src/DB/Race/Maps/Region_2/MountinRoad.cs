/*
 * Mountain road map that uses the base asset preparation unchanged. Once a race is set, it hides
 * the finish object that does not match the race length. Lanes along z sit at fixed x offsets that
 * are not symmetric about zero.
 */
using UnityEngine;
using LanteTra.Tools.Unity;
using LanteTra;
using DB.Activty;

namespace DB.Race.Maps.Region_2
{
    public class MountinRoad:Map
    {

        public MountinRoad()
            :base(MapID.region_2_MountinRoad)
        {
            assetName = "map_mountain_road";
        }

        public override void MapAssetPrepare(BundleDescription asset)
        {
            base.MapAssetPrepare(asset);
            
        }

        public override void SetRace(Race race)
        {
            base.SetRace(race);

            // Quarter races hide the 804.6 finish and half races hide the 402.3 one, so only the
            // finish for the chosen length stays visible. Any other length leaves both active, and
            // both named children must exist or Find returns null.
            switch (race.activity.raceDefinition.length)
            {
                case RaceLength.quarter:
                    sceneGO.transform.Find("finish_804.6").gameObject.SetActive(false);
                    break;
                case RaceLength.half:
                    sceneGO.transform.Find("finish_402.3").gameObject.SetActive(false);
                    break;
            }
        }

        #region implementation IPathMap
        public override PathPoint GetPathPoint(int index, float distance)
        {
            var result = new PathPoint();
            result.forward = Vector3.forward;

            // z is the given distance; lane 0 is at x = 1.29, lane 1 at x = -2.64, and other
            // indexes at 0.
            result.position.z = distance;
            switch (index)
            {
                case 0:
                    result.position.x = 1.29f;
                    break;
                case 1:
                    result.position.x = -2.64f;
                    break;
            }
            return result;
        }
        #endregion

        public override PathPoint GetHeatingPlace(int index)
        {
            var result = new PathPoint();
            result.forward = Vector3.forward;
            switch (index)
            {
                case 0:
                    // The two cars start staggered by about 4 m in z.
                    result.position = new Vector3(1.19f, 0.96f, -14.5f);
                    break;
                case 1:
                    result.position = new Vector3(-2.64f, 0.93f, -18.6f);
                    break;
            }

            return result;
        }

        public override void Remove()
        {
            // Only delegates, since this map holds nothing extra to release.
            base.Remove();
        }

        public override AnimationSet GetStartAnimation()
        {
            AnimationSet result = new AnimationSet();
            result.SetCameraAnimation("camera_animation/startPosition/official/variant.0");
            result.SetCarAnimations("car_animation/startPosition/official/variant.0.player"
                                    , "car_animation/startPosition/official/variant.0.opponent"
                                    , true);
            return result;
        }
    }
}
