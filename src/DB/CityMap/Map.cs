/*
 * Builds the 3D city map scene for MapViewNew. PrepareGO loads the citymap bundle and hands it to
 * the environment. For each of the three district objects it then builds glow UVs and a material
 * for the house lights and assigns a road material, and finally tells the environment the scene is
 * ready. SetRegionVisibility later shows or hides districts by bitmask, so it must run only after
 * that callback has filled regionsGO.
 */
using DB.Environments;
using UnityEngine;

namespace DB.CityMap
{
    public class Map
    {
        private Environments.MapViewNew environment;
        private int activeRegionIndex;
        /// <summary>
        /// Indexed 0–2 in district order. Entries stay null until the bundle callback runs.
        /// </summary>
        private GameObject[] regionsGO;

        public Map(Environments.MapViewNew environment)
        {
            this.environment = environment;
        }

        public void PrepareGO()
        {
            regionsGO = new GameObject[3];
            LanteTra.BundleManager.LoadBundle("citymap", "citymap", (LanteTra.BundleDescription bundle) =>
            {
                environment.SetScene(bundle);
                GameObject sceneGO = environment.sceneGO;
                Transform sceneTR = sceneGO.transform;
                regionsGO[0] = PrepareDistrict(sceneTR.Find("district_1")); //регион 1
                regionsGO[1] = PrepareDistrict(sceneTR.Find("district_2")); //регион 2
                regionsGO[2] = PrepareDistrict(sceneTR.Find("district_3")); //регион 3
                environment.SceneReady();
            }, false);
        }

        /// <summary>
        /// regionId is a bitmask, not an index: bit i shows district i. For example, 1 &lt;&lt; 2 =
        /// 4 shows only district_3, and 3 shows the first two. The mask is stored as passed.
        /// </summary>
        public void SetRegionVisibility(int regionId)
        {
            activeRegionIndex = regionId;
            for(int i=0; i<regionsGO.Length; i++)
            {
                if ((regionId & (1 << i)) != 0)
                {
                    regionsGO[i].SetActive(true);
                }
                else
                {
                    regionsGO[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Each district needs children named blum and roads. Find returns null when one is absent.
        /// </summary>
        private GameObject PrepareDistrict(Transform district)
        {
            PrepareLights(district.Find("blum").gameObject);
            PrepareRoad(district.Find("roads").gameObject);
            return district.gameObject;
        }

        private void PrepareRoad(GameObject roadsGO)
        {
            // A new material is built on each call, so every district gets its own instance
            // carrying the same three textures.
            Material material = new Material(Shader.Find("dbm/CityMap/roadLights"));
            material.shader = Shader.Find("dbm/CityMap/roadLights");
            material.SetTexture("_asphaltTexture", Resources.Load<Texture2D>("texture/cityMap/asphalt"));
            material.SetTexture("_carsTexture", Resources.Load<Texture2D>("texture/cityMap/carLights"));
            material.SetTexture("_roadGlow", Resources.Load<Texture2D>("texture/cityMap/roadBlum"));
            roadsGO.GetComponent<Renderer>().sharedMaterial = material;
         }

        /// <summary>
        /// Writes a second UV set that marks where each vertex sits within its triangles in UV
        /// space. It edits the shared mesh, so every user of that mesh sees the new uv2.
        /// </summary>
        private void PrepareLights(GameObject lightsGO)
        {
            Mesh mesh = lightsGO.GetComponent<MeshFilter>().sharedMesh;
            int[] mIndices = mesh.triangles;
            Vector2[] mUVs = mesh.uv;
            Vector2[] uvGlow = new Vector2[mUVs.Length];

            Material material = new Material(Shader.Find("dbm/CityMap/Lights"));
            material.SetTexture("_houseMask", Resources.Load<Texture2D>("texture/cityMap/house_df"));
            material.SetTexture("_houseColor", Resources.Load<Texture2D>("texture/cityMap/house_colors"));

            lightsGO.GetComponent<Renderer>().sharedMaterial = material;
            

            // For every triangle, each corner adds up the vectors from the other two corners to
            // itself. For example, with UVs (0,0), (1,0) and (0,1), corner 0 gets (-1,-1), corner
            // 1 gets (2,-1) and corner 2 gets (-1,2).
            for (int i = 0; i < mIndices.Length; i += 3)
            {
                int i0 = mIndices[i];
                int i1 = mIndices[i + 1];
                int i2 = mIndices[i + 2];

                Vector2 p0 = mUVs[i0];
                Vector2 p1 = mUVs[i1];
                Vector2 p2 = mUVs[i2];

                Vector2 p0p1 = p1 - p0;
                Vector2 p0p2 = p2 - p0;
                Vector2 p1p2 = p2 - p1;

                uvGlow[i0] -= p0p1;
                uvGlow[i0] -= p0p2;

                uvGlow[i1] += p0p1;
                uvGlow[i1] -= p1p2;

                uvGlow[i2] += p0p2;
                uvGlow[i2] += p1p2;
            }

            // Each component becomes 0 if it is negative or zero and 1 if it is positive, so the
            // example gives (0,0), (1,0) and (0,1).
            for (int i = 0; i < mUVs.Length; i++)
            {
                Vector2 v = uvGlow[i];
                if (v.x < 0) v.x = 0;
                if (v.x > 0) v.x = 1;
                if (v.y < 0) v.y = 0;
                if (v.y > 0) v.y = 1;
                uvGlow[i] = v;
            }

            mesh.uv2 = uvGlow;
        }

        public void Remove()
        {

        }
    }
}
