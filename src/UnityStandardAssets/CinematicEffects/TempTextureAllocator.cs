/*
 * Hands out render textures from Unity's temporary pool and records each one in a list. Textures
 * can be returned one at a time or all at once. Only textures this allocator handed out are
 * released.
 */
using UnityEngine;
using System.Collections.Generic;


namespace UnityStandardAssets.CinematicEffects {

    public class TempTextureAllocator
    {
        public RenderTexture AllocateTempTexture(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.ARGBHalf, FilterMode filterMode = FilterMode.Bilinear)
        {
            // Defaults are no depth buffer, ARGBHalf and bilinear filtering. Wrap is always
            // clamped, and every texture gets the same name.
            var rt = RenderTexture.GetTemporary(width, height, depthBuffer, format);
            rt.filterMode = filterMode;
            rt.wrapMode = TextureWrapMode.Clamp;
            rt.name = "RenderTextureUtilityTempTexture";

            allocatedTextures.Add(rt);

            return rt;
        }

        public void ReleaseTempTexture(RenderTexture texture)
        {
            if (texture == null)
            {
                return;
            }
            // A texture not in the list is logged and left unreleased. For example, a second
            // release of the same texture finds nothing and only logs the error.
            if (!allocatedTextures.Contains(texture))
            {
                Debug.LogErrorFormat("Attempting to remove texture that was not allocated: {0}", texture);
                return;
            }

            allocatedTextures.Remove(texture);
            RenderTexture.ReleaseTemporary(texture);
        }

        public void ReleaseAllTempTextures()
        {
            // Releases every recorded texture and then clears the list, so the allocator can be
            // used again afterwards.
            for (int i = 0; i < allocatedTextures.Count; i++)
            {
                RenderTexture.ReleaseTemporary(allocatedTextures[i]);
            }
            allocatedTextures.Clear();
        }

        List<RenderTexture> allocatedTextures = new List<RenderTexture>();
    };
}
