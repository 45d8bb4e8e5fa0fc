// Stand-in for Unity's animation types (Animator, AnimatorStateInfo, AnimatorUpdateMode,
// AnimationClip, AnimationCurve, RuntimeAnimatorController). The animator has one layer whose
// states are the controller's clips, named after them. Not Unity's code; written from what the
// project calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        // Stand-in only: Unity reads these from the clip's curves and import settings.
        public float length { get; set; } = 1f;
        public bool isLooping { get; set; }

        public float frameRate { get; set; } = 60f;
    }

    public class RuntimeAnimatorController : Object
    {
        // Stand-in only: set by the host, as the editor's controller asset would hold them.
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public enum AnimatorUpdateMode
    {
        Normal,
        AnimatePhysics,
        UnscaledTime
    }

    public struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(int shortNameHash, float normalizedTime, bool loop)
        {
            this.shortNameHash = shortNameHash;
            this.normalizedTime = normalizedTime;
            this.loop = loop;
        }

        public int shortNameHash { get; }
        public float normalizedTime { get; }
        public bool loop { get; }

        public bool IsName(string name) => Animator.StringToHash(name) == shortNameHash;
    }

    public class Animator : Behaviour
    {
        // The project's controllers multiply every state's speed by this float parameter.
        private static readonly int s_SpeedMultiplierHash = StringToHash("TimeScale");

        private readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        private AnimationClip m_Clip;
        private float m_NormalizedTime;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public AnimatorUpdateMode updateMode { get; set; }

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return hash;
            }
        }

        public float GetFloat(int id) => m_Floats.TryGetValue(id, out float value) ? value : 0f;
        public void SetFloat(int id, float value) => m_Floats[id] = value;

        public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName), layer, normalizedTime);

        /// <summary>
        /// The layer argument is ignored here, whereas Unity looks the state up in that layer, or
        /// in any layer for -1.
        /// </summary>
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            var clip = Array.Find(runtimeAnimatorController?.animationClips ?? new AnimationClip[0], c => StringToHash(c.name) == stateNameHash);
            if (clip == null)
            {
                Debug.LogWarning("Animator.Play: state could not be found");
                return;
            }
            // The new state shows at once in GetCurrentAnimatorStateInfo, while in Unity, Play
            // takes effect only at the animator's next update.
            m_Clip = clip;
            m_NormalizedTime = normalizedTime;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            m_Clip == null ? default : new AnimatorStateInfo(StringToHash(m_Clip.name), m_NormalizedTime, m_Clip.isLooping);

        /// <summary>
        /// This only advances the normalized time; Unity's Animator.Update also evaluates the
        /// clips, writes the animated properties, fires animation events and moves between states
        /// by their transitions.
        /// </summary>
        public void Update(float deltaTime)
        {
            if (m_Clip != null)
            {
                float multiplier = m_Floats.TryGetValue(s_SpeedMultiplierHash, out float value) ? value : 1f;
                m_NormalizedTime += deltaTime * speed * multiplier / m_Clip.length;
            }
        }
    }

    public struct Keyframe
    {
        public Keyframe(float time, float value, float inTangent = 0f, float outTangent = 0f)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }

        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
    }

    public class AnimationCurve
    {
        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys { get; set; }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        // Cubic Hermite between the two keys around time, held constant outside them.
        public float Evaluate(float time)
        {
            if (keys.Length == 0)
            {
                return 0f;
            }
            if (time <= keys[0].time)
            {
                return keys[0].value;
            }
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    Keyframe a = keys[i - 1];
                    Keyframe b = keys[i];
                    float dt = b.time - a.time;
                    float t = (time - a.time) / dt;
                    float t2 = t * t;
                    float t3 = t2 * t;
                    return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent
                        + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * dt * b.inTangent;
                }
            }
            return keys[keys.Length - 1].value;
        }
    }
}
