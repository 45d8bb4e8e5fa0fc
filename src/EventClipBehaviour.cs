/*
 * Per-clip playable behaviour that turns timeline time into start, end and update callbacks on its
 * EventClipAsset, comparing each frame's time with the previous one.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Dorretix
{
    [Serializable]
    public class EventClipBehaviour : PlayableBehaviour
    {
        public EventClipAsset EventClip;
        public IExposedPropertyTable Resolver;
        #region private

        /// <summary>
        /// MaxValue marks that no frame has been seen yet since Init.
        /// </summary>
        double m_LastTime = double.MaxValue;
        private TimelineClip m_SelfClip;

        public double GetDuration()
        {
            if (m_SelfClip == null)
            {
                return 0;
            }

            return m_SelfClip.duration;
        }

        public void Init(TimelineClip selfClip)
        {
            m_LastTime = double.MaxValue;
            EventClip.IsActive = false;
            m_SelfClip = selfClip;
        }
        public void Update(double time)
        {
            if (time >= m_SelfClip.start && time < m_SelfClip.end)
            {
                // Fires only on entering the range. For example, with start 2 and end 5, a frame
                // at 3 after one at 1 starts the clip, as does a seek back from 6.
                if (m_LastTime < m_SelfClip.start || m_LastTime >= m_SelfClip.end)
                {
                    EventClip.OnStart(Resolver);
                }
            }

            if (m_LastTime < m_SelfClip.end && time >= m_SelfClip.end)
            {
                EventClip.OnEnd(Resolver, time);
            }

            // The first frame is already past the end, so the clip never ran and only jumps to its
            // final state; OnEnd above did not fire because MaxValue is not below end.
            if (m_LastTime == double.MaxValue && time >= m_SelfClip.end)
            {
                EventClip.OnInstantEnd(Resolver);
            }

            if (EventClip.IsActive)
            {
                // Time is relative to clip start: timeline time 3 with start 2 gives 1.
                EventClip.OnUpdate(Resolver, time - m_SelfClip.start, m_SelfClip.duration);
            }

            m_LastTime = time;
        }
        #endregion
        public override void OnGraphStop(Playable playable)
        {
            if (EventClip.IsActive)
            {
                EventClip.OnEnd(Resolver, double.MaxValue);
            }
            EventClip.OnGraphCleanup();
        }
        public TimelineClip GetTimelineClip()
        {
            return m_SelfClip;
        }
    }
}
