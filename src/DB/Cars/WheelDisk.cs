/*
 * Loads a wheel model from an asset bundle, instantiates it and prepares its renderers with the
 * car's light probe anchor and the given paint. A version counter lets only the latest LoadAsset
 * request take effect, and a removed flag stops late callbacks after Remove. ReleaseBody hands the
 * object to the caller and unloads the bundle.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using LanteTra;

namespace DB.Cars
{
    public class WheelDisk
    {
        public GameObject gameObject;
        public Paint paint;

        private int version;

        private Car car;

        public Action onReady;

        private BundleDescription bundle;
        private bool removed;

        public WheelDisk(Car car, Paint paint)
        {
            this.car = car;
            this.paint = paint;
        }

        public void SetMaterialLike(Paint source)
        {

        }

        public BundleDescription activeBundle
        {
            get
            {
                return bundle;
            }
        }

        public void LoadAsset(String name)
        {
            this.version++;
            int requestVersion = version;

            BundleManager.LoadBundle("wheels/" + name, name, delegate (BundleDescription bundle)
            {
                // A newer LoadAsset call makes this result stale. For example, calls for A then B
                // leave version at 2, so A's callback, holding 1, returns without doing anything.
                if (requestVersion != version)
                    return;
                if (removed)
                    return;
                UnityEngine.Object asset = bundle.mainAsset;
                // A bundle with no main asset throws instead of leaving the wheel empty.
                if (asset == null)
                    throw new Exception("Empty wheel asset " + name);
                GameObject newObj = UnityEngine.Object.Instantiate(asset) as GameObject;
                // The previous wheel is destroyed only after the new one exists, so the swap
                // happens within this callback.
                if (this.gameObject != null)
                {
                    UnityEngine.Object.Destroy(this.gameObject);
                }
                this.gameObject = newObj;
                this.PrepareLoadedObject(this.gameObject);
                this.bundle = bundle;
                this.bundle.DisableFullUnload();
                if (this.onReady != null)
                {
                    this.onReady();
                }
            }, false);
        }

        public void Remove()
        {
            this.removed = true;
            // Setting removed first makes any load still in flight discard its result.
            if (this.gameObject != null)
            {
                UnityEngine.Object.Destroy(this.gameObject);
            }
            if (this.bundle != null)
            {
                BundleManager.UnloadBundle(this.bundle.name);
            }
        }

        public void Hide()
        {
            // Unity's bool test is false for null and for destroyed objects.
            if (this.gameObject)
            {
                this.gameObject.SetActive(false);
            }
        }

        public void Show()
        {
            if (this.gameObject)
            {
                this.gameObject.SetActive(true);
            }
        }

        public GameObject ReleaseBody()
        {
            if (bundle != null)
            {
                BundleManager.UnloadBundle(this.bundle.name);
                this.bundle = null;
            }
            // Clearing the field hands ownership to the caller, so a later Remove will not destroy
            // the returned object.
            GameObject releasedResult = gameObject;
            this.gameObject = null;
            return releasedResult;
        }

        private void PrepareLoadedObject(GameObject target)
        {
            Renderer renderer = target.GetComponent<Renderer>();
            if (renderer != null)
            {
                renderer.lightProbeUsage = LightProbeUsage.BlendProbes;
                renderer.probeAnchor = this.car.lightProbeAnchor;
                // Objects on the default layer 0 are moved to layer 14; objects on any other layer
                // keep it.
                if (target.layer == 0)
                {
                    target.layer = 14;
                }
                if (target.CompareTag("paint"))
                {
                    renderer.sharedMaterial = this.paint.material;
                }
                else
                {
                    if (target.CompareTag("cube"))
                    {
                        Material mat = renderer.sharedMaterial;
                        if (mat == null)
                        {
                            Debug.LogWarning("Shared material is null on " + renderer.gameObject.name);
                        }
                        else
                        {
                            // This writes to the shared material, so every renderer using it gets
                            // the paint's cubemap.
                            renderer.sharedMaterial.SetTexture("_Cube", this.paint._cubemap);
                        }
                    }
                }
                Material m2 = renderer.sharedMaterial;
                if (m2 != null)
                {
                    Shader shader = m2.shader;
                    if (!shader.isSupported)
                    {
                        // An unsupported shader is replaced by whatever Shader.Find returns for
                        // the same name.
                        m2.shader = Shader.Find(shader.name);
                    }
                }
            }
            foreach (Transform t in target.transform)
            {
                GameObject child = t.gameObject;
                this.PrepareLoadedObject(child);
            }
        }
    }
}
