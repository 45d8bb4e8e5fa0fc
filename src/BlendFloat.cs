using UnityEngine;

namespace Dorretix
{
    /// <summary>
    /// A float blended from one value to another over a duration on Utils.Time.
    /// </summary>
    public class BlendFloat
    {
        private float m_From;
        private float m_To;
        private Timer m_Timer = new Timer();

        public void Start(float from, float to, float duration)
        {
            m_From = from;
            m_To = to;
            m_Timer.Start(duration);
        }

        public float Value => Mathf.Lerp(m_From, m_To, m_Timer.GetProgressRatio());
    }
}
