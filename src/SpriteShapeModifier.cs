using UnityEngine;
using UnityEngine.U2D;

namespace Dorretix
{
    /// <summary>
    /// Modifies the values of the SpriteShape MaterialProperty _Maintex_ST.
    /// It has no sense on this class, but sprite shapes were needed because
    /// is the only UnityTool that allows creating 3d shapes over line segments,
    /// and not using that feature with UVs scrolling allows us to create a semicircle
    /// easily, so we decided to use it as a shader so it can affect any material.
    /// </summary>
    [ExecuteInEditMode]
    public class SpriteShapeModifier : MonoBehaviour
    {
        [SerializeField]
        [Range(-100, 100)]
        private float                 m_FillingOffsetX;

        [SerializeField]
        [Range(-100, 100)]
        private float                 m_FillingOffsetY;

        [SerializeField]
        private SpriteShapeRenderer   m_SpriteShape;

        private readonly int          kMaintexSTId = Shader.PropertyToID("_MainTex_ST");

        private void Start()
        {
            UpdateProperties();
        }

        /// <summary>
        /// Only runs from Start, so offsets changed afterwards show up only once the component
        /// starts again, in edit mode too.
        /// </summary>
        private void UpdateProperties()
        {
            var materialPropertyBlock = GraphicUtils.GetMaterialPropertyBlock();
            // Reads the current block of material index 0 first so the other properties in it are
            // kept.
            m_SpriteShape.GetPropertyBlock(materialPropertyBlock, 0);

            // Offsets are percentages, negated: m_FillingOffsetX of 25 gives (1, 1, -0.25, 0), so
            // the scale stays 1 and the texture shifts by a quarter.
            var mainTextureST = new Vector4(1f, 1f, -m_FillingOffsetX / 100, -m_FillingOffsetY / 100);
            materialPropertyBlock.SetVector(kMaintexSTId, mainTextureST);

            m_SpriteShape.SetPropertyBlock(materialPropertyBlock, 0);
            GraphicUtils.ReleaseMaterialPropertyBlock(materialPropertyBlock);
        }
    }
}
