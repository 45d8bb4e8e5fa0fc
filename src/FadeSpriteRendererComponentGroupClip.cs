/*
 * Fades a sprite renderer group over a timeline clip by interpolating up to three properties:
 * material alpha, renderer alpha and renderer color. OnStart and OnInstantEnd resolve the exposed
 * reference into a cached group, then apply progress 0 or 1. OnUpdate applies currentTime /
 * duration, and OnEnd resolves the group again and applies 1. UpdateProperties writes all three
 * properties, and each one changes only when its toggle is set.
 */
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;

namespace Dorretix
{
    public class FadeSpriteRendererComponentGroupClip : EventClipAsset
    {
        public ExposedReference<SpriteRendererComponentGroup> Targets;

        /// <summary>
        /// Filled by the start and end handlers. OnUpdate reads it without resolving, so updates do
        /// nothing until one of those handlers has run.
        /// </summary>
        SpriteRendererComponentGroup ExposedSpriteGroup;

        [ConditionalHide("FadeMaterialAlpha")]
        public float InitialMaterialAlpha = 1;

        [ConditionalHide("FadeMaterialAlpha")]
        public float TargetMaterialAlpha;
        
        [Space]
        public bool FadeMaterialAlpha;

        [ConditionalHide("FadeRendererAlpha")]
        public float InitialRendererAlpha = 1;

        [ConditionalHide("FadeRendererAlpha")]
        public float TargetRendererAlpha;

        [Space]
        public bool FadeRendererAlpha;

        [ConditionalHide("FadeRendererColor")]
        public Color InitialColor = Color.white;

        [ConditionalHide("FadeRendererColor")]
        public Color FinalColor = Color.black;

        [Space]
        public bool FadeRendererColor;

        public override void OnStart(IExposedPropertyTable resolver)
        {
            CacheExposedReferences(resolver, Targets, ref ExposedSpriteGroup);
            UpdateProperties(0);
            
            base.OnStart(resolver);
        }

        public override void OnInstantEnd(IExposedPropertyTable resolver)
        {
            CacheExposedReferences(resolver, Targets, ref ExposedSpriteGroup);
            UpdateProperties(1);

            base.OnInstantEnd(resolver);
        }

        public override void OnUpdate(IExposedPropertyTable resolver, double currentTime, double duration)
        {
            // Progress is the clip-local time over the clip length. For example, 0.5 s into a 2 s
            // clip gives t = 0.25, so a material alpha fading from 1 to 0 is set to 0.75.
            UpdateProperties((float)(currentTime / duration));

            base.OnUpdate(resolver, currentTime, duration);
        }

        public override void OnEnd(IExposedPropertyTable resolver, double time)
        {
            // Forces the final values, since the last update frame can land short of t = 1; the
            // group is resolved here too, since a clip jumped over gets OnEnd without OnStart.
            CacheExposedReferences(resolver, Targets, ref ExposedSpriteGroup);
            UpdateProperties(1);

            base.OnEnd(resolver, time);
        }

        void UpdateProperties(float t)
        {
            // Nothing is applied until a start or end has cached the group.
            if(ExposedSpriteGroup == null)
            {
                return;
            }

            /* Alpha */
            if(FadeMaterialAlpha)
            {
                // Mathf.Lerp clamps t to [0, 1], so progress past the end holds the target value.
                var y = Mathf.Lerp(InitialMaterialAlpha, TargetMaterialAlpha, t);
                ExposedSpriteGroup.SetMaterialAlpha(y);
            }

            if(FadeRendererAlpha)
            {
                var y = Mathf.Lerp(InitialRendererAlpha, TargetRendererAlpha, t);
                ExposedSpriteGroup.SetRendererAlpha(y);
            }
            
            if(FadeRendererColor)
            {
                // Color.Lerp also clamps t, and it blends every channel, alpha included.
                var y = Color.Lerp(InitialColor, FinalColor, t);
                ExposedSpriteGroup.SetRendererColor(y);
            }
        }
    }
}
