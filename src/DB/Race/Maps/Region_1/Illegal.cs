/*
 * Prepares the illegal street map. It gives the "road" object a material with a city texture, a
 * detail texture loaded from Resources and a planar mirror reflection. It then reads the map's
 * light setup from a JSON asset in the bundle. Start animations depend on the current race's drag
 * mode, and a race that is not a drag race gets an exception instead.
 */
using UnityEngine;
using System.Collections.Generic;
using LanteTra.Tools.Unity;
using LanteTra;
using LanteTra.DataProcess;
using DB.Race.Drag;

namespace DB.Race.Maps.Region_1
{
    public class Illegal:Map
    {

    private FlatMirror flatMirror;

    public Illegal()
        :base(MapID.region_1_Illegal)
    {
            assetName = "map_illegal";
    }

    public override void MapAssetPrepare(BundleDescription bundle)
    {
        base.MapAssetPrepare(bundle);

        //дорога
        Renderer[] renderers = environment.sceneGO.GetComponentsInChildren<Renderer>();
        GameObject gameObject = environment.sceneGO;
        // The scene must contain a child named "road" with a Renderer; its shared material is
        // replaced by the new one.
        Transform transformRoad = gameObject.transform.Find("road");
        Material materialRoad = new Material(Shader.Find("dbm/map/illegal/asphalt"));
        Texture2D textCityRoad = bundle.GetObject<Texture2D>("resource:city_road");
        materialRoad.SetTexture("_deffuseText", textCityRoad);
        materialRoad.SetTexture("_detailText", Resources.Load<Texture2D>("_test"));
        transformRoad.GetComponent<Renderer>().sharedMaterial = materialRoad;

        //отражение заднего вида
        flatMirror = new FlatMirror( 2, 1, 2 );
        // Reflects layers 11 and 14 about the y = 0 plane, with the first mip level bound to the
        // road shader.
        flatMirror.SetLayerMask( 1 << 11 | 1<<14);
        flatMirror.SetMirrorPlane( new Plane( Vector3.up, 0 ) );

        materialRoad.SetTexture( "_FlatMirrorReflect", flatMirror.mipLevels[0] );

        flatMirror.SetViewCamera(environment.GetCamera());

        var jsonLights = LanteTra.DataProcess.Json.Parse(bundle.GetObject<TextAsset>("resource:lights").text);
        // If the JSON root is not an object, the as cast passes null to ParseJSON.
        mapLightData = MapLightsData.ParseJSON(jsonLights as Dictionary<string,object>);
    }

    public override void Remove()
    {
        base.Remove();
        if (flatMirror != null)
            flatMirror.Remove();
    }

        #region implementation IPathMap
        public override PathPoint GetPathPoint(int index, float distance)
        {
            var result = new PathPoint();
            result.forward = Vector3.forward;

            result.position.z = distance;
            switch (index)
            {
                case 0:
                    // Lanes are 4.22 apart, centered on x = 0, with z taken from the given
                    // distance; other indexes get x = 0.
                    result.position.x = 2.11f;
                    break;
                case 1:
                    result.position.x = -2.11f;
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
                    // The two heating spots sit around z = 220 to 225, staggered by about 5 m.
                    result.position = new Vector3(3.22f, 0.96f, 225.5f);
                    break;
                case 1:
                    result.position = new Vector3(-3.9f, 0.93f, 220.6f);
                    break;
            }

            return result;
        }

        public override AnimationSet GetStartAnimation()
        {
            AnimationSet result = new AnimationSet();

            // The cast yields null for races that are not drag races, which leads to the exception
            // below.
            var drag = (race as DB.Race.Drag.Drag_Base);


            if (drag != null)
            {
                switch (drag.mode)
                {
                    // Classic and expert share one animation set, while roll-on uses its own with
                    // the final flag false. A drag mode outside these three returns an empty set.
                    case DragRaceMode.classic:
                    case DragRaceMode.expert:
                        result.SetCameraAnimation("camera_animation/startPosition/illegal/classic.0");
                        result.SetCarAnimations("car_animation/startPosition/illegal/classic.0.player"
                                                , "car_animation/startPosition/illegal/classic.0.opponent"
                                                , true);
                        break;
                    case DragRaceMode.rollon:
                        result.SetCameraAnimation("camera_animation/startPosition/illegal/rollon.0");
                        result.SetCarAnimations("car_animation/startPosition/illegal/rollon.0.player"
                                                , "car_animation/startPosition/illegal/rollon.0.opponent"
                                                , false);
                        break;
                }


          
            }
            else
                throw new System.Exception("have no animationset to race " + race.ToString() + " in map:" + this.ToString());

            return result;
        }
    }
}
