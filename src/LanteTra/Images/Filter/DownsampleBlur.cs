/*
 * Blurs by repeatedly halving resolution through temporary render textures, then stretching the
 * smallest one into dest.
 */
using UnityEngine;

namespace LanteTra.Images.Filter
{
    static class DownsampleBlur
    {
        static bool inited = false;
        static RenderTexture[] tempTexture;

        public static void Applay(Texture source, RenderTexture dest, int stepCount = 1)
        {
            if (!inited) Init();

            // Step n renders at the source size shifted right by n, e.g. a 512 source with
            // stepCount 3 passes through 256, 128 and 64. The array has ten entries and is used
            // from index 1, so stepCount must stay between 1 and 9.
            for (int width = 1; width <= stepCount; width++)
            {
                RenderTexture temp = RenderTexture.GetTemporary(source.width >> width, source.height >> width);

                tempTexture[width] = temp;

                if (width == 1)
                    Graphics.Blit(source, temp);
                else
                    Graphics.Blit(tempTexture[width - 1], temp);
            }

            Graphics.Blit(tempTexture[stepCount], dest);

            // Temporaries return to Unity's pool after the final blit, so no reference to them may
            // be kept.
            for (int i = 1; i <= stepCount; i++)
                RenderTexture.ReleaseTemporary(tempTexture[i]);
        }

        static void Init()
        {
            if (inited) return;
            tempTexture = new RenderTexture[10];

            inited = true;
        }

        public static void Release()
        {

        }
    }
}
