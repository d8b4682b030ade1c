/*
 * Builds the drag strip map. After the base prepares the scene, it gives every child of
 * "asphalt_all" one shared asphalt material. That material also receives a planar reflection from
 * a FlatMirror bound to the environment camera. Lanes run along z at fixed x offsets, and Remove
 * releases the mirror after the base cleanup.
 */
using UnityEngine;
using LanteTra.Tools.Unity;
using LanteTra;

namespace DB.Race.Maps.Region_1
{
    public class DragStrip:Map
    {
        private FlatMirror flatMirror;

        public DragStrip()
            :base(MapID.region_1_DragStrip)
        {
            assetName = "map_dragstrip";
        }

        public override void MapAssetPrepare(BundleDescription bundle)
        {
            base.MapAssetPrepare(bundle);
            //дорога
            GameObject gameObject = environment.sceneGO;
            Transform transform = gameObject.transform.Find("asphalt_all");
            
            // One material instance is shared by all asphalt pieces, so any texture or scale
            // change here affects every piece.
            Material material = new Material(Shader.Find("dbm/map/dragstrip/asphalt"));
            
            
            Texture2D text = bundle.GetObject<Texture2D>("resource:asphalt");
            Texture2D textBlur = bundle.GetObject<Texture2D>("resource:asphalt_blur");
            Texture2D textMask = bundle.GetObject<Texture2D>("resource:asphalt_mask");

   
            //текстура дороги
            text.filterMode = FilterMode.Trilinear;
            textMask.filterMode = FilterMode.Trilinear;

            material.SetTexture("_MainTex", text);
            material.SetTexture("_MainTexB", textBlur);
            material.SetTexture("_Mask", textMask);
            
            // Tiles the main texture 8 by 10 and the mask 12 by 12 over each piece's UVs.
            material.SetTextureScale("_MainTex", new Vector2(8, 10));
            material.SetTextureScale("_Mask", new Vector2(12, 12));

            foreach (Transform t in transform)
            {
                // Every child must carry a Renderer; GetComponent returns null otherwise.
                t.gameObject.GetComponent<Renderer>().sharedMaterial = material;
            }


            //отражение заднего вида
            flatMirror = new FlatMirror(2, 1, 2);
            // Only objects on layers 11 and 14 are rendered into the reflection, mirrored about
            // the y = 0 plane.
            flatMirror.SetLayerMask(1 << 11 | 1 << 14);
            flatMirror.SetMirrorPlane(new Plane(Vector3.up, 0));

            // Only the mirror's first mip level is bound to the road shader.
            material.SetTexture("_FlatMirrorReflect", flatMirror.mipLevels[0]);

            flatMirror.SetViewCamera(environment.GetCamera());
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

            // Distance maps straight to z: lane 0 sits at x = 4, lane 1 at x = -4, and any other
            // index at x = 0.
            result.position.z = distance;
            switch (index)
            {
                case 0:
                    result.position.x = 4;
                    break;
                case 1:
                    result.position.x = -4;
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
                    result.position = new Vector3(3.22f, 0.96f, -54.5f);
                    break;
                case 1:
                    result.position = new Vector3(-3.9f, 0.93f, -55.6f);
                    break;
            }

            return result;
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
