/*
 * Plays sub-FSM animations whose start frame is decided by whichever sub-state is currently
 * active. The owner first asks TrySynchAnimations below for that frame, so each sub-state can pick
 * where the next animation starts from the one still playing.
 */
using System;
using UnityEngine;

namespace Dorretix
{
    public abstract class AnimationClassSubFSMAnimationState<FSMOwnerType, FSMOwnerStateEnum, AnimationEnum, SubFSMOwnerType, SubFSMStateEnum> : ClassSubFSMAnimationState<FSMOwnerType, FSMOwnerStateEnum, AnimationEnum, SubFSMOwnerType, SubFSMStateEnum>
       where FSMOwnerType : CharacterContextsFSM<FSMOwnerType, FSMOwnerStateEnum, AnimationEnum>
       where FSMOwnerStateEnum : struct, IConvertible
       where AnimationEnum : struct, IConvertible
       where SubFSMOwnerType : ClassSubFSMState<FSMOwnerType, FSMOwnerStateEnum, SubFSMOwnerType, SubFSMStateEnum>
       where SubFSMStateEnum : struct, IConvertible
    {

        public override void AddSubState<TSubState>()
        {
            base.AddSubState<TSubState>();
        }

        /// <summary>
        /// CurrentSubState must derive from FSMAnimationSubState with matching type arguments; any
        /// other sub-state makes this cast throw InvalidCastException.
        /// </summary>
        protected override int TrySynchAnimations(AnimationEnum currentAnimation, AnimationEnum nextAnimation) => ((FSMAnimationSubState<FSMOwnerType, FSMOwnerStateEnum, SubFSMOwnerType, SubFSMStateEnum, AnimationEnum>)CurrentSubState).TrySynchAnimations(currentAnimation, nextAnimation);

    }
}
