/*
 * Event clip that walks a transform along a straight line in step with a looping animation. Each
 * callback re-resolves the exposed transforms and animator, then plays Clip at a normalized time
 * offset by InitialTime. It places the object MovementPerLoop units along per full loop, plus an
 * acceleration curve within the current loop; both kinds of end land on the clip's duration.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace Dorretix
{ 
    public class MoveAndAnimateCharacterClip : EventClipAsset
    {
        public float MovementPerLoop = 0.9f;
        public float InitialTime = 0.25f;
        public float XScaleSign = 1f;

        public ExposedReference<Transform> ObjectToMove;
        public ExposedReference<Transform> InitialPosition;
        public ExposedReference<Transform> TargetDirection;
        public ExposedReference<Animator> Animator;
        public AnimationClip Clip;
        public AnimationCurve MovementAcceleration;

        Transform  ExposedObjectToMove;
        Transform  ExposedInitialPosition;
        Transform  ExposedTargetDirection;
        Animator   ExposedAnimator;

        void CachedExposedReferences(IExposedPropertyTable resolver)
        {
            CacheExposedReferences(resolver, ObjectToMove, ref ExposedObjectToMove);
            CacheExposedReferences(resolver, InitialPosition, ref ExposedInitialPosition);
            CacheExposedReferences(resolver, TargetDirection, ref ExposedTargetDirection);
            CacheExposedReferences(resolver, Animator, ref ExposedAnimator);
        }

        void SetAtPosition(double time)
        {
            if (ExposedAnimator == null)
            {
                return;
            }

            // Not clamped; the whole part counts completed loops below.
            float animationNormalizedTime = (InitialTime + (float)time) / Clip.length;
            ExposedAnimator.Play(Clip.name, -1, animationNormalizedTime);

            // Worked example: InitialTime 0.25, Clip length 1 and time 1.5 give 1.75, so 1 full
            // loop and 0.75 into the next. With MovementPerLoop 0.9 the object sits 0.9 plus 0.9
            // times the curve at 0.75 along the direction.
            float loopTimes               = (int)animationNormalizedTime;
            float loopNormalizedTime      = animationNormalizedTime - loopTimes;
            float movementEvaluatedValue  = MovementAcceleration.Evaluate(loopNormalizedTime);
            // Unit direction from InitialPosition toward TargetDirection, not a distance.
            var distanceBetweenPoints     = (ExposedTargetDirection.position - ExposedInitialPosition.position).normalized;
            var movementBase              = loopTimes * MovementPerLoop * distanceBetweenPoints;
            var initialPosition           = ExposedInitialPosition.position + movementBase;
            ExposedObjectToMove.position  = initialPosition + (MovementPerLoop * movementEvaluatedValue * distanceBetweenPoints);

            // Flips the x scale so its sign matches XScaleSign; Mathf.Sign treats 0 as positive.
            if (Mathf.Sign(ExposedObjectToMove.localScale.x) != Mathf.Sign(XScaleSign))
            {
                ExposedObjectToMove.SetLocalScaleX(ExposedObjectToMove.localScale.x * -1);
            }
        }

        public override void OnStart(IExposedPropertyTable resolver)
        {
            CachedExposedReferences(resolver);
            SetAtPosition(0.0);
            base.OnStart(resolver);
        }

        public override void OnInstantEnd(IExposedPropertyTable resolver)
        {
            CachedExposedReferences(resolver);
            // duration is the asset property, which is the timeline clip's length once
            // initialized.
            SetAtPosition(duration);
            base.OnInstantEnd(resolver);
        }

        public override void OnUpdate(IExposedPropertyTable resolver, double currentTime, double duration)
        {
            CachedExposedReferences(resolver);
            SetAtPosition(currentTime);
            base.OnUpdate(resolver, currentTime, duration);
        }

        public override void OnEnd(IExposedPropertyTable resolver, double time)
        {
            CachedExposedReferences(resolver);
            SetAtPosition(duration);
            base.OnEnd(resolver, time);
        }


    }
}
