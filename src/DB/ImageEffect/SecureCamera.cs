/*
 * Unity component whose OnRenderImage passes each rendered frame's source and destination textures
 * to the SecureCamera filter's Applay.
 */
using UnityEngine;
using LanteTra.Images.Filter;

namespace DB.ImageEffect
{
    public class SecureCamera : MonoBehaviour
    {
        void OnRenderImage(RenderTexture src, RenderTexture dest)
        {
            LanteTra.Images.Filter.SecureCamera.Applay(src, dest);
           
        }
    }
}
