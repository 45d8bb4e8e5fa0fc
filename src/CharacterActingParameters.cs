/*
 * Serializable settings for an acting animation a character plays, naming the clip and how it
 * starts, flips, scales and times.
 */
using UnityEngine;

namespace Dorretix
{
    [System.Serializable]
    public class CharacterActingParameters : IFSMParameters
    {
        public bool OverrideTimelineControl;

        public string AnimationName;
        public bool PauseCurrentAnimation;
        public bool HorizontalFlipOnStart;
        public bool HorizontalFlipOnExit;
        public float ScaleMultiplier = 1f;
        public float TimeScale = 1f;
        public bool UpdateVelocity;
        public bool OverrideStartFrame;
        public int StartFrame;

        /// <summary>
        /// Restores the same values as the field initializers, so a reset instance matches a new
        /// one, with ScaleMultiplier and TimeScale back at 1.
        /// </summary>
        public void Reset()
        {
            OverrideTimelineControl = false;
            AnimationName = null;
            PauseCurrentAnimation = false;
            HorizontalFlipOnStart = false;
            HorizontalFlipOnExit = false;
            ScaleMultiplier = 1f;
            TimeScale = 1f;
            UpdateVelocity = false;
            OverrideStartFrame = false;
            StartFrame = 0;
        }
    }
}
