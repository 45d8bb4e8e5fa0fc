/*
 * Holds one state instance per enum id for an owner. Each state is created by reflection,
 * initialized with that owner, and the first one added becomes the default. Start begins a state
 * without ending any other. GoTo records the previous state and sub-state, ends the current state,
 * begins the next, then raises StateChanged. Reset ends the current state and puts the default
 * back as current without beginning it, leaving Started false so Start has to run again.
 */
using System;
using System.Collections.Generic;

namespace Dorretix
{
    public sealed class FiniteStateMachine<OwnerType, StateEnum> where OwnerType:class where StateEnum : struct, IConvertible
    {
        public BaseFSMState<OwnerType, StateEnum> CurrentState { get; private set; }
        public BaseFSMState<OwnerType, StateEnum> PreviousState { get; private set; }

        /// <summary>
        /// Captured from the state being left, before it ends; -1 when there was no current state.
        /// </summary>
        public int PreviousSubState { get; private set; }

        private readonly OwnerType Owner;

        public event Action<StateEnum /*oldStateId*/, StateEnum /*nextStateId*/> StateChanged;

        /// <summary>
        /// Adding a second state with an id already present replaces it here, while
        /// cachedStatesList keeps both instances.
        /// </summary>
        readonly Dictionary<StateEnum, BaseFSMState<OwnerType, StateEnum>> states = new Dictionary<StateEnum, BaseFSMState<OwnerType, StateEnum>>(new PerformanceUtils.EnumIntEqComp<StateEnum>());
        List<BaseFSMState<OwnerType, StateEnum>> cachedStatesList = new List<BaseFSMState<OwnerType, StateEnum>>(64);

        private PerformanceUtils.EnumIntEqComp<StateEnum> m_StateComparer = new PerformanceUtils.EnumIntEqComp<StateEnum>();
        
        private StateEnum? m_DefaultInitialState;
        /// <summary>
        /// Throws InvalidOperationException until the first Add has run.
        /// </summary>
        public StateEnum DefaultInitialState => m_DefaultInitialState.Value;
        
        public FiniteStateMachine(OwnerType owner)
        {
            Owner = owner;
        }

        public void Add<TState>()
            where TState : BaseFSMState<OwnerType, StateEnum>
        {
            // NonPublic lets states keep non-public constructors, but a parameterless one is
            // required, or CreateInstance throws MissingMethodException.
            TState newState = (TState)Activator.CreateInstance(typeof(TState),
                System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.Public |
                System.Reflection.BindingFlags.NonPublic,
                null, new object[] { }, null);

            StateEnum stateId = newState.StateId;
            newState.Initialize(Owner);
            states[stateId] = newState;
            cachedStatesList.Add(newState);

            if(!m_DefaultInitialState.HasValue)
            {
                m_DefaultInitialState = stateId;
            }
        }

        public bool Started { get; private set; } = false;
        public void Start(StateEnum initialStateId, bool useDefaultParameters = true)
        {
            CurrentState = states[initialStateId];

            InternalStartFSM(useDefaultParameters);
        }
        public void Start()
        {
            CurrentState = states[DefaultInitialState];

            InternalStartFSM();
        }

        /// <summary>
        /// Started is set before OnBegin, so a Begin that checks it already sees true.
        /// </summary>
        private void InternalStartFSM(bool useDefaultParameters = true)
        {
            Started = true;

            CurrentState.OnBegin(useDefaultParameters);
        }

        /// <summary>
        /// The previous sub-state is read before OnEnd because a ClassSubFSMState resets its
        /// sub-FSM on exit, which would change the value reported. Going to the current id ends
        /// that state and begins it again.
        /// </summary>
        public void GoTo(StateEnum stateId, bool useDefaultParameters = true)
        {
            PreviousState = CurrentState;
            PreviousSubState = PreviousState?.GetCurrentSubStateInt() ?? -1;

            if (CurrentState != null)
            {
                CurrentState.OnEnd(stateId);
            }

            CurrentState = states[stateId];
            // The new state has begun before StateChanged fires, so handlers see it fully entered.
            CurrentState.OnBegin(useDefaultParameters);

            if (StateChanged != null)
            {
                StateChanged(PreviousState.StateId, CurrentState.StateId);
            }
        }

        public IFSMParameters GetParameters(int state, int subState)
        {
            return states[state.ToEnum<StateEnum>()].GetParameters(subState);
        }

        public IFSMParameters GetParameters(int state)
        {
            IFSMParemeteredState paremeteredState = states[state.ToEnum<StateEnum>()] as IFSMParemeteredState;
            return paremeteredState.GetParameters();
        }
        /// <summary>
        /// Resets the state's parameters before returning them, and the cast throws
        /// InvalidCastException if T does not match.
        /// </summary>
        public T GetParameters<T>(StateEnum stateId)
            where T : IFSMParameters
        {
            IFSMParemeteredState paremeteredState = states[stateId] as IFSMParemeteredState;
            IFSMParameters parameters = paremeteredState.GetParameters();
            parameters.Reset();
            return (T)parameters;
        }
        /// <summary>
        /// Two resets per state: ResetParameters, which a ClassSubFSMState uses to reset its whole
        /// sub-FSM, and then the state's own parameter object if it has one.
        /// </summary>
        internal void TryResetParametersForAllStates()
        {
            for (int i = 0; i < cachedStatesList.Count; i++)
            {
                cachedStatesList[i].ResetParameters();
                IFSMParemeteredState paremeteredState = cachedStatesList[i] as IFSMParemeteredState;
                if(paremeteredState != null)
                {
                    paremeteredState.GetParameters().Reset();
                }
            } 
        }

        public bool IsIn(StateEnum stateId)
        {
            return CurrentState != null && m_StateComparer.Equals(CurrentState.StateId, stateId);
        }

        public bool CameFrom(StateEnum stateId)
        {
            return PreviousState != null && m_StateComparer.Equals(PreviousState.StateId, stateId);
        }

        public bool CameFrom<SubState>(StateEnum stateId, SubState subState)
            where SubState : IConvertible
        {
            // PreviousSubState is -1 when no state was left, so CameFrom(stateId) then already
            // fails.
            return CameFrom(stateId) && PreviousSubState == PerformanceUtils.FastEnumConvert.ToInt32(subState);
        }

        public void Update()
        {
            CurrentState.Update();
        }

        public void GetSubStateNamesAndValuesPerState(int stateInt, List<string> names, List<int> values)
        {
            states[stateInt.ToEnum<StateEnum>()].GetSubStateNamesAndValues(names, values);
        }
        /// <summary>
        /// Works for any registered state, not just the current one; a non-current sub-FSM state
        /// reports the default sub-state it was reset to.
        /// </summary>
        public int GetCurrentSubStatePerState(StateEnum stateId)
        {
            return states[stateId].GetCurrentSubStateInt();
        }
        public string GetCurrentSubStateNamePerState(StateEnum stateId)
        {
            return states[stateId].GetCurrentSubStateName();
        }

        /// <summary>
        /// The current state's OnEnd receives DefaultInitialState as the next id. The default is
        /// then made current without OnBegin.
        /// </summary>
        public void Reset(bool doResetParameters)
        {
            Started = false;

            if(CurrentState != null)
            {
                CurrentState.OnEnd(DefaultInitialState);
            }

            if(doResetParameters)
            {
                TryResetParametersForAllStates();
            }

            PreviousState = null;
            CurrentState = states[DefaultInitialState];
        }
    }
}
