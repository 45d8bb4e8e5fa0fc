namespace Dorretix
{
    /// <summary>
    /// Measures time on Utils.Time, so it follows the game's scaled clock.
    /// </summary>
    public class Timer
    {
        private float m_StartTime;
        private float m_Duration;
        private bool m_IsStarted;

        public void Start(float duration)
        {
            Start(duration, 0f);
        }

        /// <summary>
        /// Starts as if elapsedTime had already passed.
        /// </summary>
        public void Start(float duration, float elapsedTime)
        {
            m_Duration = duration;
            m_StartTime = Utils.Time - elapsedTime;
            m_IsStarted = true;
        }

        public void Stop()
        {
            m_IsStarted = false;
        }

        public bool IsStarted()
        {
            return m_IsStarted;
        }

        public bool IsElapsed()
        {
            return m_IsStarted && Utils.Time - m_StartTime >= m_Duration;
        }

        public float GetProgressRatio()
        {
            if (m_Duration <= 0f)
            {
                return 1f;
            }
            return UnityEngine.Mathf.Clamp01((Utils.Time - m_StartTime) / m_Duration);
        }
    }
}
