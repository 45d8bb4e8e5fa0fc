/*
 * On Awake, writes the sprite's full outer-UV rectangle into its renderer's property block,
 * unflipped and with no offset.
 */
using UnityEngine;

namespace Dorretix
{
    public class SetSpriteParamsComponent : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer m_SpriteRenderer = null;

        void Awake()
        {
            MaterialPropertyBlock propertyBlock = GraphicUtils.GetMaterialPropertyBlock();
            // The renderer's existing block is read first, so properties already set on it survive
            // SetPropertyBlock.
            m_SpriteRenderer.GetPropertyBlock(propertyBlock);
            GraphicUtils.InitSpriteParams(propertyBlock, m_SpriteRenderer, false, 0.0f);
            m_SpriteRenderer.SetPropertyBlock(propertyBlock);
            
            // The pooled block is returned only after SetPropertyBlock has applied it.
            GraphicUtils.ReleaseMaterialPropertyBlock(propertyBlock);
        }
    }
}
