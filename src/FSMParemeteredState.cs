/*
 * Lets a state-machine state expose a parameter object that can be reset.
 */
using UnityEngine;

namespace Dorretix
{
    public interface IFSMParameters
    {
        void Reset();
    }

    public interface IFSMParemeteredState
    {
        IFSMParameters GetParameters();
    }
}
