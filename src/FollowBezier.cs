/*
 * Moves its GameObject along a Bezier curve each frame, optionally turning it toward its direction
 * of travel, and lets trigger zones change its speed. Start places it at the initial progress, and
 * Update advances the progress, wraps or clamps it, then repositions and rotates the object. Awake
 * registers with each ChangeSpeedTrigger and OnDestroy unregisters, so the trigger callbacks can
 * swap in each trigger's speed. While the object is inside the trigger at MasterTriggerIdx,
 * entries into speed triggers are ignored until it leaves.
 */
using UnityEngine;

namespace Dorretix
{
    public class FollowBezier : MonoBehaviour, ITriggerListener
    {
        /// <summary>
        /// Pairs a trigger zone with the speed adopted on entering it, in the same units as
        /// m_Speed.
        /// </summary>
        [System.Serializable]
        public class ChangeSpeedTrigger
        {
            public ListenableTrigger trigger;
            public float speed = 0.1f;
        }

        public BezierCurve m_Bezier;
        public float m_InitialProgress;
        /// <summary>
        /// When true, m_Speed is a fraction of the curve per unit of Utils.DeltaTime; otherwise it
        /// is a distance, divided by the curve length in SetSpeedOnCurve.
        /// </summary>
        public bool m_SpeedIsCurveRelative = true;
        public float m_Speed = 0.1f;
        public float m_RotationSpeed = 180f;
        public bool m_Orientate;
        public Vector3 m_Offset = Vector3.zero;
        public GameObject m_DeactivateObjectWhenFinished;

        public float m_InitialAngle;
        public ChangeSpeedTrigger[] ChangeSpeedTriggers;
        /// <summary>
        /// -1 means no master trigger, because IsMasterTrigger never matches a valid index against
        /// it.
        /// </summary>
        public int MasterTriggerIdx = -1;

        float m_Progress;
        float m_CurrentAngle;
        float m_SpeedOnCurve;
        /// <summary>
        /// While true, OnListenedTriggerEnter applies no new speed.
        /// </summary>
        bool m_IsInMasterTrigger;
        protected void Awake()
        {
            for (int i = 0; i < ChangeSpeedTriggers.Length; i++)
            {
                ChangeSpeedTriggers[i].trigger.RegisterListener(this);
            }
        }

        void Start()
        {
            m_Progress = m_InitialProgress;
            transform.position = m_Bezier.GetPointAt(m_Progress) + m_Offset;

            m_CurrentAngle = m_InitialAngle;

            SetSpeedOnCurve();
        }

        protected void OnDestroy()
        {
            for (int i = 0; i < ChangeSpeedTriggers.Length; i++)
            {
                ChangeSpeedTriggers[i].trigger.UnregisterListener(this);
            }
        }

        void SetSpeedOnCurve()
        {
            if (m_SpeedIsCurveRelative)
            {
                m_SpeedOnCurve = m_Speed;
            }
            else
            {
                // For example, speed 2 on a curve of length 10 gives 0.2 of the curve per time
                // unit.
                m_SpeedOnCurve = m_Speed / m_Bezier.length;
            }
        }

        void Update()
        {
            m_Progress += m_SpeedOnCurve * Utils.DeltaTime;

            // A closed curve wraps around, so 1.05 becomes 0.05, however large the step.
            if (m_Bezier.close)
            {
                while (m_Progress > 1)
                {
                    m_Progress -= 1;
                }
                while (m_Progress < 0)
                {
                    m_Progress += 1;
                }
            }
            else
            {
                // An open curve stops at its ends, and the deactivation repeats on each frame in
                // which the speed pushes progress past an end again.
                if (m_Progress > 1 || m_Progress < 0)
                {
                    m_Progress = Mathf.Clamp01(m_Progress);

                    if (m_DeactivateObjectWhenFinished != null)
                    {
                        m_DeactivateObjectWhenFinished.SetActive(false);
                    }
                }
            }

            Vector3 oldPosition = transform.position;
            transform.position = m_Bezier.GetPointAt(m_Progress) + m_Offset;

            var vectorDirection = transform.position - oldPosition;

            // Without movement there is no direction, so the heading is kept.
            if (m_Orientate && vectorDirection != Vector3.zero)
            {
                // Vector3.Angle is unsigned (0 to 180), so a downward move flips the sign to give
                // a heading about Z; moving down and right at 45 degrees gives -45.
                float angle = Vector3.Angle(vectorDirection, Vector3.right);

                if (vectorDirection.y < 0)
                {
                    angle = -angle;
                }

                float step = m_RotationSpeed * Utils.DeltaTime;
                // Turns by at most m_RotationSpeed degrees per time unit, taking the shorter way
                // around.
                m_CurrentAngle = Mathf.MoveTowardsAngle(m_CurrentAngle, angle, step);
                transform.rotation = Quaternion.Euler(0, 0, m_CurrentAngle);
            }
        }

        /// <summary>
        /// Applies the first matching entry's speed unless the master flag is set; entering the
        /// master trigger sets that flag, which blocks later speed changes.
        /// </summary>
        public void OnListenedTriggerEnter(ListenableTrigger trigger, Collider2D culprit)
        {
            for (int i = 0; i < ChangeSpeedTriggers.Length; i++)
            {
                if (ChangeSpeedTriggers[i].trigger == trigger)
                {
                    if (!m_IsInMasterTrigger)
                    {
                        m_Speed = ChangeSpeedTriggers[i].speed;
                        SetSpeedOnCurve();

                        m_IsInMasterTrigger = IsMasterTrigger(i);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Only leaving the master trigger clears the flag, and leaving other triggers changes
        /// nothing, so a speed set on entry persists after exit.
        /// </summary>
        public void OnListenedTriggerExit(ListenableTrigger trigger, Collider2D culprit)
        {
            if (MasterTriggerIdx != -1 && m_IsInMasterTrigger)
            {
                for (int i = 0; i < ChangeSpeedTriggers.Length; i++)
                {
                    if (ChangeSpeedTriggers[i].trigger == trigger)
                    {
                        if (IsMasterTrigger(i))
                        {
                            m_IsInMasterTrigger = false;
                        }
                        break;
                    }
                }
            }
        }

        bool IsMasterTrigger(int i)
        {
            return MasterTriggerIdx == i;
        }
    }
}
