using System.Collections.Generic;
using UnityEngine;

namespace Dorretix
{
    [RequireComponent(typeof(Collider2D))]
    public class ListenableTrigger : MonoBehaviour
    {
        #region Structs, Enums & Delegates

        /// <summary>Callback that is called by Unity when an Entity is on the Trigger</summary>
        public delegate void TriggerCallback(Collider2D trigger, GameObject triggerObject);

        #endregion

        #region Properties & Variables

        /// <summary>
        /// Assigned in the inspector; RequireComponent keeps a Collider2D on the object.
        /// </summary>
        [SerializeField] private Collider2D m_Caller;
        public Collider2D Caller => m_Caller;

        /// <summary>Retains the list of ITriggerListeners that are listening to this trigger</summary>
        private List<ITriggerListener> m_Listeners = new List<ITriggerListener>(2);

        /// <summary>Stock the element that triggered this to check when they exit</summary>
        private List<Collider2D> m_TriggeredObjects = new List<Collider2D>(2);

        #endregion
        #region Public Functions

        /// <summary>
        /// A listener added while objects are already inside gets an enter call for each of them,
        /// so it never misses an exit pair. Adding the same listener twice makes it receive every
        /// event twice.
        /// </summary>
        public void RegisterListener(ITriggerListener listener)
        {
            m_Listeners.Add(listener);

            //If someone is currently on the trigger, activate this listener
            for (int i = 0; i < m_TriggeredObjects.Count; i++)
            {
                listener.OnListenedTriggerEnter(this, m_TriggeredObjects[i]);
            }
        }

        /// <summary>
        /// Only removes it; the listener gets no exit calls for objects still inside.
        /// </summary>
        public void UnregisterListener(ITriggerListener listener)
        {
            PerformanceUtils.RemoveElement(m_Listeners, listener);
        }

        #endregion
        #region Utility Functions

        private void OnTriggerEnter2D(Collider2D trigger)
        {
            //If a desired character enters the Trigger, notify the listeners
            if (!IsDesiredCharacter(trigger.gameObject))
            {
                return;
            }

            // Recorded before notifying, so a listener registering during the callback also sees
            // this object.
            m_TriggeredObjects.Add(trigger);

            //Call OnListenedTriggerEnter for all listeners
            for (int i = m_Listeners.Count - 1; i >= 0; i--)
            {
                m_Listeners[i].OnListenedTriggerEnter(this, trigger);
            }
        }

        private void OnTriggerExit2D(Collider2D trigger)
        {
            //If a character is leaving the Trigger, call OnListenedTriggerExit()
            if (!IsDesiredCharacter(trigger.gameObject))
            {
                return;
            }

            DoExitTrigger(trigger);
        }

        /// <summary>
        /// Raises exit for everything still inside so listeners can release their state before the
        /// trigger disappears.
        /// </summary>
        private void OnDestroy()
        {
            //To avoid in-editor errors
            for (int i = m_TriggeredObjects.Count - 1; i >= 0; i--)
            {
                DoExitTrigger(m_TriggeredObjects[i]);
            }
        }

        /// <summary>Cause and appropriate cleanups for the Trigger exit</summary>
        /// <param name="culprit">Who created the trigger event</param>
        public void DoExitTrigger(Collider2D culprit)
        {
            // Listeners are notified only if the collider was recorded, so an exit without a
            // matching enter sends nothing.
            if (PerformanceUtils.RemoveElement(m_TriggeredObjects, culprit))
            {
                //Call OnListenedTriggerExit for all listeners
                for (int i = m_Listeners.Count - 1; i >= 0; i--)
                {
                    m_Listeners[i].OnListenedTriggerExit(this, culprit);
                }
            }
        }

        /// <summary>
        /// Accepts every object by default; subclasses narrow which objects raise events.
        /// </summary>
        protected virtual bool IsDesiredCharacter(GameObject obj)
        {
            return true;
        }

        #endregion
    }
}
