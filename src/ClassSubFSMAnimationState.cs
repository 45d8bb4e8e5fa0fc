/*
 * Plays the owner's animations from a sub-FSM state and picks the starting frame. When the
 * animator is currently in a registered animation, TrySynchAnimations gets the chance to continue
 * the new animation from a matching point.
 */
using System;
using UnityEngine;

namespace Dorretix
{
    public abstract class ClassSubFSMAnimationState<FSMOwnerType, FSMOwnerStateEnum, AnimationEnum, SubFSMOwnerType, SubFSMStateEnum> : ClassSubFSMState<FSMOwnerType, FSMOwnerStateEnum, SubFSMOwnerType, SubFSMStateEnum>
       where FSMOwnerType : CharacterContextsFSM<FSMOwnerType, FSMOwnerStateEnum, AnimationEnum>
       where FSMOwnerStateEnum : struct, IConvertible
       where AnimationEnum : IConvertible
       where SubFSMOwnerType : class
       where SubFSMStateEnum : struct, IConvertible
    {
        /// <summary>
        /// The value from TrySynchAnimations is used as a frame number for PlayAnimationAtFrame and
        /// is returned to the caller. It stays 0, the first frame, when no registered animation is
        /// playing.
        /// </summary>
        int InternalPlayAnimation(AnimationEnum anim, bool playBackwards)
        {
            int normalizedTime = 0;
            if (Owner.HasValidAnimationInfo())
            {
                normalizedTime = TrySynchAnimations(Owner.GetCurrentAnimation(), anim);
            }

            Owner.PlayAnimationAtFrame(anim, normalizedTime, playBackwards);
            return normalizedTime;
        }
        public int PlayAnimation(AnimationEnum anim, bool playBackwards = false)
        {
            return InternalPlayAnimation(anim, playBackwards);
        }

        public bool WillAnimationFinish(AnimationEnum anim)
        {
            return Owner.WillAnimationFinish(anim, false);
        }

        public bool IsPlayingAnimation(AnimationEnum anim)
        {
            return Owner.IsPlayingAnimation(anim);
        }

        /// <summary>
        /// The default does no syncing, so every animation starts at frame 0.
        /// </summary>
        protected virtual int TrySynchAnimations(AnimationEnum currentAnimation, AnimationEnum nextAnimation)
        {
            return 0;
        }
    }
}
