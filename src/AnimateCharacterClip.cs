using UnityEngine;
using UnityEngine.Playables;

namespace Dorretix
{ 
    public class AnimateCharacterClip : EventClipAsset
    {
        public ExposedReference<Animator> Animator;
        public AnimationClip Clip;

        Animator ExposedAnimator;

        void CachedExposedReferences(IExposedPropertyTable resolver)
        {
            CacheExposedReferences(resolver, Animator, ref ExposedAnimator);
        }

        /// <summary>
        /// Time is in seconds from the clip start; divided by Clip's length and clamped to 0..1 it
        /// is Clip's normalized time, with layer -1 picking the first state of that name, so any
        /// time past Clip's length shows the last frame. Nothing happens without an Animator.
        /// </summary>
        void SetAtTime(double time)
        {
            if (ExposedAnimator == null)
            {
                return;
            }

            ExposedAnimator.Play(Clip.name, -1, Mathf.Clamp01((float)time / Clip.length));
        }

        public override void OnStart(IExposedPropertyTable resolver)
        {
            CachedExposedReferences(resolver);
            SetAtTime(0.0);
            base.OnStart(resolver);
        }

        public override void OnInstantEnd(IExposedPropertyTable resolver)
        {
            CachedExposedReferences(resolver);
            SetAtTime(duration);
            base.OnInstantEnd(resolver);
        }

        public override void OnUpdate(IExposedPropertyTable resolver, double currentTime, double duration)
        {
            CachedExposedReferences(resolver);
            SetAtTime(currentTime);
            base.OnUpdate(resolver, currentTime, duration);
        }

        /// <summary>
        /// duration here is the asset's clip length, not a parameter; after clamping, any length of
        /// at least Clip's length lands on normalized time 1.
        /// </summary>
        public override void OnEnd(IExposedPropertyTable resolver, double time)
        {
            CachedExposedReferences(resolver);
            SetAtTime(duration);
            base.OnEnd(resolver, time);
        }


    }
}
