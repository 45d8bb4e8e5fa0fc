/*
 * Declares an empty serializable abstract base class and one concrete subclass; neither has
 * members of its own.
 */
using UnityEngine;

namespace Dorretix
{
    [System.Serializable]
    public abstract class TransitionBaseAnimation
    {

    }

    [System.Serializable]
    public class TransitionAnimation : TransitionBaseAnimation
    {

    }
}
