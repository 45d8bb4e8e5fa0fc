/*
 * Base component that writes mask parameters to a sprite's SpriteRenderer through a
 * MaterialPropertyBlock. Start runs Init, which caches the renderer and sprite, takes a block from
 * GraphicUtils and stores where the sprite sits in its texture. It then runs UpdateMaterial, which
 * writes the subclass's mask vector under the subclass's property ID. Mask values are applied only
 * at that point, and the block goes back to GraphicUtils in OnDestroy.
 */
using System;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using UnityEngine.Sprites;

namespace Dorretix
{
    public abstract class ISpriteMaskMaterial : MonoBehaviour {
        [SerializeField, ReadOnly]
        private SpriteRenderer m_SpriteRenderer;
        private MaterialPropertyBlock m_PropertyBlock;
        [SerializeField, ReadOnly]
        private Sprite m_Sprite;
        [SerializeField, Range(0.0f, 1.0f)] protected float m_Offset = 0f;
        
        private static int ms_SpriteParamsID = Shader.PropertyToID("_SpriteParams");
        
        protected abstract Vector3 GetMaskVector();
        
        protected abstract int GetMaskID();


        protected void Start() {
            // Init must come first, because it creates the block that UpdateMaterial writes into.
            Init();
            UpdateMaterial();
        }
        
        protected void OnDestroy()
        {
            GraphicUtils.ReleaseMaterialPropertyBlock(m_PropertyBlock);
        }

        private void Init()
        {
            m_SpriteRenderer = GetComponent<SpriteRenderer>();
            m_Sprite = m_SpriteRenderer.sprite;
            int textureWidth = m_Sprite.texture.width;
            int textureHeight = m_Sprite.texture.height;
			
            m_PropertyBlock = GraphicUtils.GetMaterialPropertyBlock();
            // Loads the renderer's current values first, so the later SetPropertyBlock keeps
            // properties set elsewhere.
            m_SpriteRenderer.GetPropertyBlock(m_PropertyBlock);
			
            Rect spriteRect = m_Sprite.rect;
            // The sprite's outer UVs within its texture let the shader map mask ratios from 0 to 1
            // onto the sprite region alone, packed as (x, y, width, height) like GraphicUtils does.
            Vector4 textureSampleArea = DataUtility.GetOuterUV(m_Sprite);
            // Turns the max corner into sizes. For example, outer UV (0.25, 0.5, 0.75, 1) becomes
            // (0.25, 0.5, 0.5, 0.5).
            textureSampleArea.z -= textureSampleArea.x;
            textureSampleArea.w -= textureSampleArea.y;
            m_PropertyBlock.SetVector(ms_SpriteParamsID, textureSampleArea);
        }
        
        private void UpdateMaterial()
        {
            Vector4 maskVector = GetMaskVector();
            // Any z from the subclass is replaced by the offset, so the shader receives (first
            // ratio, second ratio, offset).
            maskVector.z = m_Offset;
            m_PropertyBlock.SetVector(GetMaskID(), maskVector);
			
            m_SpriteRenderer.SetPropertyBlock(m_PropertyBlock);
        }
    }
}
