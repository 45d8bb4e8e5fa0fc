using System;
using UnityEngine;

namespace Dorretix
{
    /// <summary>
    /// One entry of a character's animation table: the enum value and the clip it plays.
    /// </summary>
    public class AnimationInfo<TEnum>
    {
        public AnimationInfo(TEnum animation, AnimationClip clip)
        {
            Animation = animation;
            NameHash = Animator.StringToHash(clip.name);
            Length = clip.length;
            FrameRate = clip.frameRate;
            TotalFrames = Mathf.RoundToInt(clip.length * clip.frameRate);
        }

        public TEnum Animation { get; }
        public int NameHash { get; }
        public float Length { get; }
        public float FrameRate { get; }
        public int TotalFrames { get; }

        /// <summary>
        /// Frame 0 is the start of the clip and frame TotalFrames its end.
        /// </summary>
        public float GetNormalizedTimeForFrame(int frame)
        {
            return TotalFrames > 0 ? frame / (float)TotalFrames : 0f;
        }

        public int GetFrameNumber(float normalizedTime)
        {
            return Mathf.FloorToInt(normalizedTime * TotalFrames);
        }
    }
}
