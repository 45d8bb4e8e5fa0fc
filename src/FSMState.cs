/*
 * A plain state with no nested machine: entering and leaving only call Begin and End, which
 * subclasses override because OnBegin and OnEnd are sealed.
 */
using System;
using UnityEngine;

namespace Dorretix
{
    public abstract class FSMState<FSMOwnerType, FSMOwnerStateEnum> : BaseFSMState<FSMOwnerType, FSMOwnerStateEnum>
        where FSMOwnerType : class
        where FSMOwnerStateEnum : struct, IConvertible
    {
        internal sealed override void OnBegin(bool useDefaultParameters)
        {
            Begin(useDefaultParameters);
        }

        internal sealed override void OnEnd(FSMOwnerStateEnum nextStateID)
        {
            End(nextStateID);
        }
    }
}
