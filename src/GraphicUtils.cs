/*
 * Shader helpers for sprites. Property blocks come from DorretixManager.PoolManager and are handed
 * back through ReleaseMaterialPropertyBlock after use. InitSpriteParams packs the sprite's outer
 * UV rectangle into the _SpriteParams vector, and ClearRenderTextureColor wipes a render texture.
 */
using UnityEngine;
using UnityEngine.Sprites;

namespace Dorretix
{
    public class GraphicUtils
    {
        public static readonly int ms_SpriteParamsID = Shader.PropertyToID("_SpriteParams");
        
        public static MaterialPropertyBlock GetMaterialPropertyBlock()
        {
            return DorretixManager.PoolManager.AcquireElement<MaterialPropertyBlock>();
        }
        
        public static void ReleaseMaterialPropertyBlock(MaterialPropertyBlock propertyBlock)
        {
            DorretixManager.PoolManager.ReleaseElement<MaterialPropertyBlock>(propertyBlock);
        }

        /// <summary>
        /// Produces (minX, startY, width, signed height); yMinOffset is a fraction of the UV height
        /// that moves the start inward. Example: with y UVs from 0.25 to 0.75 and offset 0.2, the
        /// unflipped start is 0.35 and the height 0.4. Flipped, the start is 0.65 and the height
        /// -0.4.
        /// </summary>
        public static void InitSpriteParams(MaterialPropertyBlock propertyBlock, SpriteRenderer renderer, bool flipVertically, float yMinOffset)
        {
            Vector4 spriteParams = new Vector4(0,0,1,1);
            
            Vector4 outerUVs = DataUtility.GetOuterUV(renderer.sprite);
            float minX = outerUVs.x;
            float minY = outerUVs.y;
            float maxX = outerUVs.z;
            float maxY = outerUVs.w;

            if (!flipVertically)
            {
                spriteParams.y = minY + yMinOffset * (maxY - minY);
                spriteParams.w = maxY - spriteParams.y;
            }
            else
            {
                spriteParams.y = maxY - yMinOffset * (maxY - minY);
                spriteParams.w = minY - spriteParams.y;
            }
        
            spriteParams.x = minX;
            spriteParams.z = maxX - minX;

            propertyBlock.SetVector(ms_SpriteParamsID, spriteParams); 
        }

        /// <summary>
        /// Only color is cleared, to black, and depth is kept; the previously active render target
        /// is restored afterwards.
        /// </summary>
        public static void ClearRenderTextureColor(RenderTexture rt)
        {
            var previous = RenderTexture.active;
            RenderTexture.active = rt;
            GL.Clear(false, true, Color.black );
            RenderTexture.active = previous;
        }
    }
}
