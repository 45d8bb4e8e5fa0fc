using UnityEngine;

namespace Dorretix
{
    public static class AnimationUtils
    {
        /// <summary>
        /// The fraction within the current loop for a looping state; otherwise the normalized time
        /// clamped to 0..1.
        /// </summary>
        public static float GetNormalizedTime(AnimatorStateInfo stateInfo)
        {
            if (stateInfo.loop)
            {
                return stateInfo.normalizedTime - Mathf.FloorToInt(stateInfo.normalizedTime);
            }
            return Mathf.Clamp01(stateInfo.normalizedTime);
        }
    }
}
