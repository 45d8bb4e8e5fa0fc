/*
 * A leaf state inside a ClassSubFSMState's sub-FSM. It can reach the top-level owner and supplies
 * the hook that chooses the start frame when animations change. Its sub-state queries read the
 * owning state's sub-FSM, so they report the active sibling rather than this instance.
 */
using System;
using UnityEngine;

namespace Dorretix
{
    public abstract class FSMAnimationSubState<SuperFSMType, SuperFSMStateEnum, SubFSMOwnerType, SubFSMOwnerStateEnum, AnimationEnum> : FSMState<SubFSMOwnerType, SubFSMOwnerStateEnum>
       where SuperFSMType : class
       where SuperFSMStateEnum : struct, IConvertible
       where SubFSMOwnerType : ClassSubFSMState<SuperFSMType, SuperFSMStateEnum, SubFSMOwnerType, SubFSMOwnerStateEnum>
       where SubFSMOwnerStateEnum : struct, IConvertible
       where AnimationEnum : struct, IConvertible
    {
        /// <summary>
        /// Owner is the enclosing ClassSubFSMState, whose own Owner is the top-level owner.
        /// </summary>
        public SuperFSMType SuperFSM => Owner.Owner;
        protected bool GoToSubState(SubFSMOwnerStateEnum subState, bool useDefaultParameters = true)
        {
            ((ClassSubFSMState<SuperFSMType, SuperFSMStateEnum, SubFSMOwnerType, SubFSMOwnerStateEnum>)Owner).GoToSubState(subState, useDefaultParameters);
            return true;
        }

        public override int GetCurrentSubStateInt() => Owner.CurrentSubState.StateId.ToInt();
        public override string GetCurrentSubStateName() => Owner.CurrentSubState.StateId.ToString();
        public override int GetPreviousSubStateInt() => Owner.PreviousSubState.StateId.ToInt();
        public override string GetPreviousSubStateName() => Owner.PreviousSubState.StateId.ToString();

        /// <summary>
        /// The result becomes the frame at which nextAnimation starts; 0 restarts it from the
        /// beginning.
        /// </summary>
        public virtual int TrySynchAnimations(AnimationEnum currentAnimation, AnimationEnum nextAnimation)
        {
            return 0;
        }

    }
}
