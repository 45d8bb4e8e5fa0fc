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
        /// Time is clamped to 0..1 and used as Clip's normalized time, with layer -1 picking the
        /// first state of that name; any value of 1 or more shows the last frame. Nothing happens
        /// without an Animator.
        /// </summary>
        void SetAtTime(double time)
        {
            if (ExposedAnimator == null)
            {
                return;
            }

            ExposedAnimator.Play(Clip.name, -1, Mathf.Clamp01((float)time));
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
        /// 1 or more lands on normalized time 1.
        /// </summary>
        public override void OnEnd(IExposedPropertyTable resolver, double time)
        {
            CachedExposedReferences(resolver);
            SetAtTime(duration);
            base.OnEnd(resolver, time);
        }


    }
}
