/*
 * Component applying color, alpha and sorting layer to a list of sprite renderers at once, and
 * optionally setting their material alpha when it starts. Vertex color and material alpha are
 * handled apart: SetRendererColor and SetRendererAlpha change each renderer's color, while
 * SetMaterialAlpha calls each renderer's own SetMaterialAlpha.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dorretix
{
    /// <summary>
    /// Class used for accesing the Colors/Alpha/SortingLayerID etc of a group of
    /// SpriteRenderers that represent some object or character.
    /// </summary>
    public class SpriteRendererComponentGroup : MonoBehaviour
    {
        [ConditionalShow("ShouldShowStartAlphaValue")]
        public float m_StartMaterialAlpha = 1f;
        public bool m_SetMaterialAlphaOnStart = false;
        /// <summary>
        /// When false, SetRendererColor keeps each renderer's current alpha and changes only RGB.
        /// </summary>
        public bool m_TintAffectsAlpha = true;

        //*************************
        //*** Public properties ***
        public List<SpriteRenderer>  Elements;
        //*************************

        public void SetRendererColor(Color color)
        {
            for (int i = 0; i < Elements.Count; i++)
            {
                if (m_TintAffectsAlpha)
                {
                    Elements[i].color = color;
                }
                else
                {
                    Elements[i].color = new Color(color.r, color.g, color.b, Elements[i].color.a);
                }
            }
        }

        public void SetRendererAlpha(float alphaValue)
        {
            for (int i = 0; i < Elements.Count; i++)
            {
                Elements[i].color = Elements[i].color.WithAlpha(alphaValue);
            }
        }

        public void SetMaterialAlpha(float alphaValue)
        {
            for (int i = 0; i < Elements.Count; i++)
            {
                Elements[i].SetMaterialAlpha(alphaValue);
            }
        }

        
        public void SetupBlendMaterialAlpha(BlendFloat bf, float toAlphaValue, float blendDuration)
        {
            // An empty group or a missing first renderer leaves bf not started.
            if (Elements.Count == 0 || Elements[0] == null)
            {
                return;
            }

            // The first renderer's material alpha stands for the whole group as the blend's start
            // value.
            bf.Start(Elements[0].GetMaterialAlpha(), toAlphaValue, blendDuration);
        }

        public void SetSortingLayerID(int sortingLayerID)
        {
            for (int i = 0; i < Elements.Count; i++)
            {
                Elements[i].sortingLayerID = sortingLayerID;
            }
        }

        private void Start()
        {
            // Applies m_StartMaterialAlpha only when the flag is set; otherwise materials are left
            // as loaded.
            if (m_SetMaterialAlphaOnStart)
            {
                SetMaterialAlpha(m_StartMaterialAlpha);
            }
        }
    }
}
