/*
 * Camera component that turns on inverted face culling just before the camera renders and turns it
 * off afterwards, calling optional hooks at each point.
 */
using UnityEngine;
using System;

namespace LanteTra.Tools.Unity
{
    public class FlatMirror_Camera : MonoBehaviour
    {

        public Action postRender;
        public Action preRender;

        void OnPreCull()
        {

        }

        void OnPreRender()
        {
            // Hooks run after the culling switch, so preRender already sees inverted culling and
            // postRender sees it restored.
            GL.invertCulling = true;
            if (preRender != null) preRender();
        }

        void OnPostRender()
        {
            GL.invertCulling = false;
            if (postRender != null) postRender();
        }
    }
}
