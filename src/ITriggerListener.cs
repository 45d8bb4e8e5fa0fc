/*
 * Receives enter and exit notices from a ListenableTrigger, along with the collider that caused
 * each one.
 */
using UnityEngine;

namespace Dorretix
{
    public interface ITriggerListener
    {
        void OnListenedTriggerEnter(ListenableTrigger trigger, Collider2D culprit);

        void OnListenedTriggerExit(ListenableTrigger trigger, Collider2D culprit);
    }
}
