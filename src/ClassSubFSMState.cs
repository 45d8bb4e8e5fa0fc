/*
 * A top-level state that owns a nested state machine whose owner is this state. Entering runs
 * Begin and then starts the sub-FSM at GetInitialSubState. Leaving runs End and then resets the
 * sub-FSM back to its default sub-state without resetting parameters. Sub-states are registered
 * through AddSubState, and the first one added is the default. Parameter, sub-state and transition
 * queries from the top-level FSM are forwarded to the sub-FSM.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dorretix
{
    public abstract class ClassSubFSMState<FSMOwnerType, FSMOwnerStateEnum, SubFSMOwnerType, SubFSMStateEnum> : BaseFSMState<FSMOwnerType, FSMOwnerStateEnum>
            where FSMOwnerType : class
            where FSMOwnerStateEnum : struct, IConvertible
            where SubFSMOwnerType : class
            where SubFSMStateEnum : struct, IConvertible
    {
        private FiniteStateMachine<SubFSMOwnerType, SubFSMStateEnum> SubFSM { get; }
        /// <summary>
        /// The deriving class must be SubFSMOwnerType, or the `as` cast hands a null owner to every
        /// sub-state.
        /// </summary>
        public ClassSubFSMState() :base()
        {
            SubFSM = new FiniteStateMachine<SubFSMOwnerType, SubFSMStateEnum>(this as SubFSMOwnerType);
        }
        
        /// <summary>
        /// Sealed, so subclasses hook in through Begin. GetInitialSubState is called after Begin,
        /// so it can rely on whatever Begin has set.
        /// </summary>
        internal sealed override void OnBegin(bool useDefaultParameters)
        {
            Begin(useDefaultParameters);
            SubFSM.Start(GetInitialSubState(useDefaultParameters), useDefaultParameters);
        }

        /// <summary>
        /// The first sub-state added; with none added, DefaultInitialState throws
        /// InvalidOperationException.
        /// </summary>
        protected virtual SubFSMStateEnum GetInitialSubState(bool useDefaultParameters)
        {
            return SubFSM.DefaultInitialState;
        }

        public override void GoToSubState(int subStateIdx, bool useDefaultParameters = true)
        {
            GoToSubState(subStateIdx.ToEnum<SubFSMStateEnum>(), useDefaultParameters);
        }
        
        /// <summary>
        /// The sub-FSM casts the sub-state to IFSMParemeteredState, so a sub-state without
        /// parameters leads to a NullReferenceException.
        /// </summary>
        public override IFSMParameters GetParameters(int stateInt)
        {
            return SubFSM.GetParameters(stateInt);
        }
        public T GetParameters<T>(SubFSMStateEnum state)
            where T : IFSMParameters
        {
            return SubFSM.GetParameters<T>(state);
        }

        public override void ResetParameters()
        {
            SubFSM.TryResetParametersForAllStates();
        }

        public override void UpdateSubFSM()
        {
            SubFSM.Update();
        }
        /// <summary>
        /// Tests only the active sub-state's transitions; the parent's own transitions are tested
        /// separately by the top-level owner.
        /// </summary>
        public override bool TestSubFSMTransitions()
        {
            return SubFSM.CurrentState.TestTransitions();
        }

        /// <summary>
        /// End runs before the reset, so it still sees the active sub-state. Reset(false) ends that
        /// sub-state, passing the default as the next id, sets the default as current without
        /// beginning it, and clears the previous sub-state.
        /// </summary>
        internal sealed override void OnEnd(FSMOwnerStateEnum nextStateID)
        {
            End(nextStateID);
            SubFSM.Reset(false);
        }

        public BaseFSMState<SubFSMOwnerType, SubFSMStateEnum> CurrentSubState => SubFSM.CurrentState;
        public override int GetCurrentSubStateInt() => CurrentSubState.StateId.ToInt();
        public override string GetCurrentSubStateName() => CurrentSubState.StateId.ToString();
        public SubFSMStateEnum GetCurrentSubState() => CurrentSubState.StateId;

        /// <summary>
        /// Null before the first sub-state GoTo and after every exit, since the reset clears it.
        /// The Get* accessors below then throw, and HasPreviousSubState guards against that.
        /// </summary>
        public BaseFSMState<SubFSMOwnerType,SubFSMStateEnum> PreviousSubState => SubFSM.PreviousState;
        public override int GetPreviousSubStateInt() => PreviousSubState.StateId.ToInt();
        public override string GetPreviousSubStateName() => PreviousSubState.StateId.ToString();
        public SubFSMStateEnum GetPreviousSubState() => PreviousSubState.StateId;
        public bool HasPreviousSubState()
        {
            return PreviousSubState != null;
        }

        /// <summary>
        /// Unknown sub-states throw KeyNotFoundException from the sub-FSM; otherwise this always
        /// returns true.
        /// </summary>
        public bool GoToSubState(SubFSMStateEnum subState, bool useDefaultParameters = true)
        {
            SubFSM.GoTo(subState, useDefaultParameters);
            return true;
        }

        public bool IsInSubstate(SubFSMStateEnum subState)
        {
            return SubFSM.IsIn(subState);
        }

        public SubFSMStateEnum PreviousSubStateId => SubFSM.PreviousState.StateId;

        public virtual void AddSubState<TSubState>()
            where TSubState : BaseFSMState<SubFSMOwnerType, SubFSMStateEnum>
        {
            SubFSM.Add<TSubState>();
        }

        /// <summary>
        /// Adds the active sub-state's name on a new tab-indented line below the base text.
        /// </summary>
        public override string GetDebugText()
        {
            return base.GetDebugText() + "\n\t" + GetCurrentSubStateName();
        }

        /// <summary>
        /// Appends to the given lists without clearing them, one name and value pair per enum
        /// member, in the order Enum.GetValues returns them.
        /// </summary>
        public override void GetSubStateNamesAndValues(List<string> names, List<int> values)
        {
            var enumType = typeof(SubFSMStateEnum);
            foreach (SubFSMStateEnum state in Enum.GetValues(enumType))
            {
                names.Add(Enum.GetName(enumType, state));
                values.Add(Convert.ToInt32(state));
            }
        }
    }
}
