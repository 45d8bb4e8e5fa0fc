using UnityEngine;

namespace Dorretix
{
    public static class RendererExtension
    {
        static int ALPHA_ID = Shader.PropertyToID("_Alpha");
        // shortcut to play alpha animation
        public static void SetMaterialAlpha(this Renderer renderer, float alpha)
        {
            // Renderer.material gives this renderer its own material instance, so renderers
            // sharing the material are unaffected. The shader must expose _Alpha.
            renderer.material.SetFloat(ALPHA_ID, alpha);
        }

        // shortcut to get alpha animation value
        public static float GetMaterialAlpha(this Renderer renderer)
        {
            return renderer.material.GetFloat(ALPHA_ID);
        }
    }
}
