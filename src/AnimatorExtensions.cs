/*
 * Extension methods that keep play direction in the sign of an animator's "TimeScale" float and
 * speed in its magnitude, so each can change one without undoing the other.
 */
using UnityEngine;

namespace Dorretix
{
    public static class AnimatorExtensions
    {
        public static int RESET_PARAMETER = Animator.StringToHash("Reset");
        public const string RESET_PARAMETER_NAME = "Reset";

        public static int TIMESCALE_PARAMETER = Animator.StringToHash("TimeScale");

        

        public static void SetPlayDirection(this Animator animator, bool playBackwards)
        {
            float ts = animator.GetFloat(TIMESCALE_PARAMETER);

            if (ts < 0.0f == playBackwards)
            {
                //They both have the same sign, we must do nothing
                return;
            }

            ts = Mathf.Abs(ts);

            if (playBackwards)
            {
                ts = -ts;
            }

            animator.SetFloat(TIMESCALE_PARAMETER, ts);
        }

        public static void SetTimeScale(this Animator animator, float timeScale)
        {
            // Mathf.Sign never returns 0, so the stored direction survives: a stored -2 and a
            // request of 0.5 give -0.5.
            timeScale = Mathf.Sign(animator.GetFloat(TIMESCALE_PARAMETER)) * timeScale;
            animator.SetFloat(TIMESCALE_PARAMETER, timeScale);
        }
    }
}
