/*
 * Abstract base for a character component whose facing lives in the sign of its sprite transform's
 * x scale: negative means looking left, zero or positive means right. Shared helpers read and flip
 * that sign to answer facing and target questions. Derived classes supply the transforms, the
 * context and substate machine, the position and rotation interpolators, animation queries and
 * movement. The two enable flags are plain state that Reset turns back on.
 */
using UnityEngine;
using Dorretix;

namespace Dorretix
{
    public abstract class BaseCharacterContextsFSM : MonoBehaviour
    {
        public bool IsMovementEnabled { get; set; } = true;
        public bool DisplacementEnabled { get; set; } = true;

        // This is to avoid using our own transform, as we add other scripts that move us
        // and we want final position, not the real position
        public Vector3 Position
        {
            get { return Transform.position; }
        }

        public Vector3 Forward
        {
            // Transform.right follows rotation only, so multiplying by the scale sign turns it to
            // point the way the mirrored sprite faces.
            get { return Mathf.Sign(SpriteTransform.localScale.x) * SpriteTransform.right; }
        }

        public Vector3 Back
        {
            get { return Mathf.Sign(-SpriteTransform.localScale.x) * SpriteTransform.right; }
        }

        public Vector3 Up
        {
            get { return SpriteTransform.up; }
        }

        /// <summary>
        /// Position and ApplyLocalScaleMultiplier use this transform; every facing helper uses
        /// SpriteTransform instead.
        /// </summary>
        public abstract Transform Transform { get; }
        public abstract Transform SpriteTransform { get; }

        public abstract void StartFSM();
        public abstract bool FSMStarted { get; }

        /// <summary>
        /// Unity also calls a public Reset on MonoBehaviours in the editor; overrides should call
        /// this base to re-enable both flags.
        /// </summary>
        public virtual void Reset()
        {
            IsMovementEnabled = true;
            DisplacementEnabled = true;
        }

        public abstract void StartPositionInterpolator(Vector3 to, float duration, PositionInterpolator.AxisFlags axes, bool resetSpeedOnEnd, Utils.Easing.Type easing = Utils.Easing.Type.Linear, Utils.Easing.Type easingY = Utils.Easing.Type.Inherit);
        public abstract void StartPositionInterpolator(Vector3 to, float duration, PositionInterpolator.AxisFlags axes, bool resetSpeedOnEnd, AnimationCurve easingCurve, AnimationCurve easingCurveY = null);
        public abstract void StartPositionInterpolator(Vector3 to, float duration, float initialElpasedTime, PositionInterpolator.AxisFlags axes, bool resetSpeedOnEnd, Utils.Easing.Type easing = Utils.Easing.Type.Linear , Utils.Easing.Type easingY = Utils.Easing.Type.Inherit, PositionInterpolator.InterpolatorType interpolatorType = PositionInterpolator.InterpolatorType.Smoothed);
        public abstract void StartPositionInterpolator(Vector3 to, float duration, float initialElpasedTime, PositionInterpolator.AxisFlags axes, bool resetSpeedOnEnd, AnimationCurve easingCurve, AnimationCurve easingCurveY = null, PositionInterpolator.InterpolatorType interpolatorType = PositionInterpolator.InterpolatorType.Smoothed);
        public abstract void StopPositionInterpolator();

        public abstract void StartRotationInterpolator(Vector2 toPivot, float toAngle, float duration, Utils.Easing.Type easing = Utils.Easing.Type.Linear);
        public abstract void StartRotationInterpolator(Vector2 toPivot, float toAngle, float duration, AnimationCurve easingCurve);
        public abstract void StopRotationInterpolator();

        public abstract bool IsInterpolatingPosition();

        public abstract bool IsInterpolatingRotation();

        public abstract PositionInterpolator GetPositionInterpolator();

        public abstract void PauseInterpolator();

        public abstract void ResumeInterpolator();

        public abstract bool CurrentAnimationLoops();

        public abstract float GetCurrentNonClampedNormalizedTime();
        public abstract int GetCurrentAnimationFrameCount();

        public abstract int GetCurrentContextInt();
        public abstract int GetActingContextInt();
        public abstract int GetCurrentSubState();

        /// <summary>
        /// Mathf.Sign returns 1 for zero, so a zero x scale counts as facing right here and in
        /// IsLookingRight.
        /// </summary>
        public float GetSpriteHorizontalSign()
        {
            return Mathf.Sign(SpriteTransform.localScale.x);
        }

        /// <summary>
        /// Negating the x scale mirrors the sprite and flips every facing answer; calling it twice
        /// restores the original.
        /// </summary>
        public void SwitchSpriteHorizontalOrientation()
        {
            SpriteTransform.SetLocalScaleX(-SpriteTransform.localScale.x);
        }

        public void SwitchSpriteVerticalOrientation()
        {
            SpriteTransform.SetLocalScaleY(-SpriteTransform.localScale.y);
        }

        public bool IsLookingLeft()
        {
            return GetSpriteHorizontalSign() < 0.0f;
        }

        public bool IsLookingRight()
        {
            return !IsLookingLeft();
        }

        /// <summary>
        /// Compares world x only; a target at exactly our x is not to the right, so
        /// IsTargetToTheLeft reports it as left.
        /// </summary>
        public bool IsTargetToTheRight(Vector2 targetPosition)
        {
            return targetPosition.x > Position.x;
        }

        public bool IsTargetToTheLeft(Vector2 targetPosition)
        {
            return !IsTargetToTheRight(targetPosition);
        }

        /// <summary>
        /// A target at our exact x gives a direction of 0, whose sign is 1, so it counts as looked
        /// at only when facing right.
        /// </summary>
        public bool IsLookingAtTarget(Vector2 targetPosition)
        {
            return IsLookingAtDirection(targetPosition.x - Position.x);
        }

        /// <summary>
        /// True when both face opposite ways and toward each other: at x 0 facing right with the
        /// other at x 3 facing left, delta.x is 3 and the second clause holds. Equal x satisfies
        /// either clause.
        /// </summary>
        public bool AreLookingAtEachOther(BaseCharacterContextsFSM other)
        {
            Vector3 delta = other.Position - this.Position;

            return (this.IsLookingLeft() && other.IsLookingRight() && delta.x <= 0.0f)
                || (this.IsLookingRight() && other.IsLookingLeft() && delta.x >= 0.0f);
        }

        /// <summary>
        /// Flips only when the target's side disagrees with the current facing: facing left at x 5
        /// with coordinateX 8, the test is false != true, so the sprite turns right. An equal x
        /// counts as right.
        /// </summary>
        public void FaceHorizontally(float coordinateX)
        {
            if ((coordinateX < this.Position.x) != this.IsLookingLeft())
            {
                this.SwitchSpriteHorizontalOrientation();
            }
        }

        /// <summary>
        /// Mirrors x for left-facing characters so authored vectors point forward, e.g. (2, 1)
        /// becomes (-2, 1).
        /// </summary>
        public Vector2 GetVectorInLookingDirection(Vector2 vec)
        {
            return (IsLookingLeft()) ? vec.XFlipped() : vec;
        }

        public bool IsLookingAtDirection(float direction)
        {
            return Mathf.Sign(direction) == GetSpriteHorizontalSign();
        }

        /// <summary>
        /// Multiplies the whole scale of Transform, not SpriteTransform, so facing is untouched;
        /// repeated calls compound, and 2 then 0.5 gives back the start.
        /// </summary>
        public void ApplyLocalScaleMultiplier(float localScaleMultiplier)
        {
            Transform.localScale *= localScaleMultiplier;
        }

        public abstract IFSMParameters GetParameters(int state, int substate);

        public abstract void GoToContextInt(int stateInt, bool useDefaultParameters = true);
        public abstract void GoToSubState(int subStateIdx, bool useDefaultParameters = true);

        public abstract bool IsInContextInt(int stateInt);

        public abstract CharacterActingParameters GetActingContextParameters();

        public abstract void SetActingContextParameters(CharacterActingParameters parameters);

        public abstract bool IsInContextAndSubState(int context, int subState);

        public abstract void SetAnimatorTimeScale(float timeScale);

        public abstract void AddExternalImpulse(Vector2 force);

        public abstract void AddExternalCorrection(Vector2 correctedPosition, Vector2 contactNormal, bool useRepulsionMode);

        public abstract bool IsAffectedByRepellers();

        public abstract bool IsTouchingGround();
        public abstract bool IsTouchingWalkableGround();
        public abstract bool IsTouchingWall();

        public abstract bool IsMoving();

        public abstract void ForceMove(Vector2 deltaMovement, bool jumpStarted = false);
        public abstract void Move(Vector2 deltaMovement, bool jumpStarted = false);
        public abstract void Pause();
        public abstract void Resume();

        //For activing acting system to philosopically stop playing current acting animation
        public abstract bool IsPlayingAnimation(CharacterActingParameters actingParameters);
        //Here is the real stuff
        public abstract bool IsAnimationFinished(CharacterActingParameters actingParameters);

        // DEBUG
        public Vector2 DebugTextOffset = Vector2.zero;
        /// <summary>
        /// Keeps the transform's z and adds the serialized 2D offset in x and y.
        /// </summary>
        public Vector3 DebugTextPosition { get { return Transform.position + new Vector3(DebugTextOffset.x, DebugTextOffset.y); } }
    }
}
