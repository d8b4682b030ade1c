/*
 * Groups mesh renderers by shared material so that renderers with the same material can be merged
 * into one mesh per material. ProcessRenderer is called for each renderer first. Bake then
 * combines every group that holds two or more renderers, and Clear later destroys the meshes those
 * groups produced.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace DB.Cars
{
    public class CarBackeMeshCollection
    {
        public Dictionary<Material, CarBackeMeshElement> elements;
        public CarBackeMeshCollection()
        {
            this.elements = new Dictionary<Material, CarBackeMeshElement>(10);
        }

        public void ProcessRenderer(MeshRenderer renderer)
        {
            GameObject o = renderer.gameObject;
            Material m = renderer.sharedMaterial;
            // Renderers without a shared material are skipped and never baked.
            if (m == null)
                return;
            if (elements.ContainsKey(m))
            {
                CarBackeMeshElement e = elements[m];
                e.AddRenderer(renderer);
            }
            else
            {
                CarBackeMeshElement e = new CarBackeMeshElement(m);
                e.AddRenderer(renderer);
                elements[m] = e;
            }
        }

        public void Bake(Transform targetTransform, Action<GameObject> objectProcess)
        {
            foreach (var kv in this.elements)
            {
                CarBackeMeshElement e = kv.Value;
                // Groups with fewer than two renderers are left untouched and keep their original
                // objects. Clear applies the same test because such groups never create a mesh.
                if (e == null || e.GetCount() < 2)
                    continue;
                e.Bake(targetTransform, objectProcess);
            }
        }

        public void Clear()
        {
            foreach (var kv in this.elements)
            {
                CarBackeMeshElement e = kv.Value;
                if (e == null || e.GetCount() < 2)
                    continue;
                e.Clear();
            }
        }
    }
}
