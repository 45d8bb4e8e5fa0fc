/*
 * Event clip that fades a renderer's shader _Alpha through a material property block. OnStart sets
 * InitialAlpha, updates interpolate toward TargetAlpha by the fraction of the clip elapsed, and
 * ending, normally or by a jump past the clip, sets TargetAlpha. The resolved renderer and its
 * block are cached across calls and replaced when another renderer resolves.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace Dorretix
{ 
    public class FadeEventClip : EventClipAsset
    {
        public ExposedReference<Renderer>   Target;
        public float                        InitialAlpha = 1f;
        public float                        TargetAlpha;

        MaterialPropertyBlock               m_PropertyBlock;
        Renderer                            m_SelfRenderer;

        /// <summary>
        /// The shader property id is looked up once for all instances.
        /// </summary>
        readonly static int                 kAlphaID = Shader.PropertyToID("_Alpha");

        void CacheExposedReferences(IExposedPropertyTable resolver)
        {
            // Resolved on every call, so another director or binding fades its own renderer; a new
            // renderer gets its own copy of the block.
            Renderer target = Target.Resolve(resolver);
            if (m_SelfRenderer != target)
            {
                m_SelfRenderer = target;
                m_PropertyBlock = null;
            }
            CachePropertyBlock();
        }
        void CachePropertyBlock()
        {
            if (m_PropertyBlock == null)
            {
                if (m_SelfRenderer != null)
                {
                    m_PropertyBlock = new MaterialPropertyBlock();
                    // Starts from the renderer's current block, so other per-renderer properties
                    // already set survive the alpha write.
                    m_SelfRenderer.GetPropertyBlock(m_PropertyBlock);
                }
                else
                {
                    m_PropertyBlock = null;
                }
            }
        }
        void SetAlpha(float alphaValue)
        {
            // Without a resolved renderer, alpha writes are skipped.
            if (m_PropertyBlock != null && m_SelfRenderer != null)
            {
                m_PropertyBlock.SetFloat(kAlphaID, alphaValue);
                m_SelfRenderer.SetPropertyBlock(m_PropertyBlock);
            }
        }

        public override void OnStart(IExposedPropertyTable resolver)
        {
            CacheExposedReferences(resolver);
            SetAlpha(InitialAlpha);
            base.OnStart(resolver);
        }

        public override void OnInstantEnd(IExposedPropertyTable resolver)
        {
            CacheExposedReferences(resolver);
            // The clip was jumped over entirely, so it goes straight to the end value.
            SetAlpha(TargetAlpha);
            base.OnInstantEnd(resolver);
        }

        public override void OnUpdate(IExposedPropertyTable resolver, double currentTime, double duration)
        {
            // Uses the renderer cached by OnStart, whose base call sets the IsActive flag that
            // gates updates. Lerp clamps its factor: initial 1, target 0, and 0.5 s into a 2 s
            // clip gives 0.75.
            var newAlpha = Mathf.Lerp(InitialAlpha, TargetAlpha, (float)(currentTime / duration));
            SetAlpha(newAlpha);
            base.OnUpdate(resolver, currentTime, duration);
        }

        public override void OnEnd(IExposedPropertyTable resolver, double time)
        {
            // Resolves references itself, since a clip jumped over gets OnEnd without OnStart.
            CacheExposedReferences(resolver);
            SetAlpha(TargetAlpha);
            base.OnEnd(resolver, time);
        }


    }
}
