/*
 * Generic base for states of an owner's finite state machine, each identified by an enum value.
 * Initialize stores the owner, and every lifecycle, substate, transition and debug hook is a
 * virtual no-op or neutral default (false, 0, "none" or null) for states to override.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dorretix
{
    public abstract class BaseFSMState<FSMOwnerType, FSMOwnerStateEnum> where FSMOwnerType : class where FSMOwnerStateEnum : struct, System.IConvertible
    {
        public FSMOwnerType Owner { get; private set; }
        public abstract FSMOwnerStateEnum StateId { get; }

        internal abstract void OnBegin(bool useDefaultParameters);

        internal abstract void OnEnd(FSMOwnerStateEnum nextStateID);

        /// <summary>
        /// The internal constructor limits subclasses to this assembly, as do the internal abstract
        /// OnBegin and OnEnd.
        /// </summary>
        internal BaseFSMState()
        {
        }

        public virtual void Initialize(FSMOwnerType owner)
        {
            Owner = owner;
        }

        public virtual void Begin(bool useDefaultParameters)
        {
        }

        public virtual bool TestTransitions()
        {
            return false;
        }

        public virtual void GoToSubState(int subStateIdx, bool useDefaultParameters = true)
        {

        }

        public virtual void UpdateSubFSM()
        {
        }

        public virtual bool TestSubFSMTransitions()
        {
            return false;
        }

        public virtual void Update()
        {
            // Nothing by default. But can be retrieved by all states.
        }

        public virtual void End(FSMOwnerStateEnum nextStateID)
        {
            // Nothing by default. But can be extended by all states.
        }

        public virtual string GetDebugText()
        {
            // Looks up StateId's enum name; a value with no defined name yields null.
            return System.Enum.GetName(typeof(FSMOwnerStateEnum), StateId);
        }

        /// <summary>
        /// Callers supply the lists to fill; the default adds nothing, so a state without substates
        /// leaves them empty.
        /// </summary>
        public virtual void GetSubStateNamesAndValues(List<string> names, List<int> values)
        {

        }

        public virtual int GetCurrentSubStateInt()
        {
            return 0;
        }

        public virtual string GetCurrentSubStateName()
        {
            return "none";
        }

        public virtual int GetPreviousSubStateInt()
        {
            return 0;
        }

        public virtual string GetPreviousSubStateName()
        {
            return "none";
        }

        public virtual void ResetParameters()
        {

        }

        public virtual IFSMParameters GetParameters(int subState)
        {
            return null;
        }
    }
}
