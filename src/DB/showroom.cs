/*
 * Sets up the car showroom scene with reflective floors. The constructor creates a planar mirror
 * tied to the environment's camera. LoadScene starts loading the showroom bundle once, and the
 * callback places the scene, gives the podium and floor materials mirror shaders fed by two mip
 * levels of the reflection, sets the mirror plane and then signals the environment that the scene
 * is ready. Remove releases the mirror.
 */
using DB.Environments;
using LanteTra;
using LanteTra.Tools.Unity;
using UnityEngine;

namespace DB
{
    public class ShowRoom
    {
        private Autosalon environment;
        private FlatMirror flatMirror;
        private bool _modelInited;

        public ShowRoom(Autosalon environment)
        {
            this.environment = environment;
            flatMirror = new FlatMirror(1, 2, 0);
            flatMirror.SetViewCamera(environment.GetCamera());
        }

        public bool modelInited
        {
            get { return _modelInited; }
        }

        public void LoadScene()
        {
            // Set before the asynchronous load starts, so a second call during loading does not
            // request the bundle again.
            if (_modelInited)
                return;
            
            _modelInited = true;
            BundleManager.LoadBundle("location/loc_autosalon", "autosalon", BundleLoaded, false);
        }

        /// <summary>
        /// Runs when the bundle arrives. The shared materials are modified, so every renderer using
        /// them picks up the mirror shaders.
        /// </summary>
        private void BundleLoaded(BundleDescription bundle)
        {
            environment.SetScene(bundle);
            GameObject scene = environment.sceneGO;

            // подиум
            Transform tr = scene.transform.Find("podium/Box031");
            Material material = tr.GetComponent<Renderer>().sharedMaterial;
            material.shader = Shader.Find("LanteTra/FlatMirror/Gloss");
            // The podium samples mip level 0 and the floor samples level 1.
            material.SetTexture("_FlatMirrorReflect", flatMirror.mipLevels[0]);

            tr = scene.transform.Find("autosalon_new/floor");
            material = tr.GetComponent<Renderer>().sharedMaterial;
            material.shader = Shader.Find("LanteTra/FlatMirror/Flat");
            material.SetTexture("_FlatMirrorReflect", flatMirror.mipLevels[1]);

            // A horizontal plane through the origin, facing up.
            flatMirror.SetMirrorPlane(new Plane(Vector3.up, 0));


            // Called last, after the materials and mirror plane are set up.
            environment.SceneReady();
        }

        public void Remove()
        {
            if (flatMirror != null)
            {
                flatMirror.Remove();
            }
        }
    }
}
