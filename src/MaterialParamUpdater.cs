/*
 * Tweens one value on a group of sprites. Start records the endpoints and starts a timer. Each
 * Update turns the timer's progress into a ratio, lerps from the start value to the target into
 * m_Current and pushes the result through the SpritesAccessor. Subclasses choose the value type
 * and where it goes: a float or vector material parameter by ID, a color stored as a material
 * vector, or the sprites' own color. Update has to be called every frame while HasNotFinished, and
 * once more after a zero-duration Start.
 */
using UnityEngine;

namespace Dorretix
{
    public abstract class MaterialParamUpdater<T>
    {
        protected int m_ParamID;
        protected SpritesAccessor m_Sprites;
        protected T m_From;
        protected T m_Target;
        protected T m_Current;
        protected float m_Duration;
        /// <summary>
        /// HasFinished is derived from whether this timer is started, so a new updater counts as
        /// finished.
        /// </summary>
        private  Timer m_Timer = new Timer();
        protected float m_ProgressRatio;
        /// <summary>
        /// Set by a zero-duration Start so that the next Update writes the target once, even though
        /// no timer runs.
        /// </summary>
        protected bool m_ForceUpdate;

        public MaterialParamUpdater(int paramID, SpritesAccessor sprites) {
            m_ParamID = paramID;
            m_Sprites = sprites;
        }
        /// <summary>
        /// Passes -1 as the parameter ID; the sprite color updater never reads the ID.
        /// </summary>
        public void Setup(SpritesAccessor sprites) {
            Setup(-1, sprites);
        }

        public void Setup(int paramID, SpritesAccessor sprites) {
            m_ParamID = paramID;
            m_Sprites = sprites;
        }

        /// <summary>
        /// Clears the ID and the sprites so IsInitialized turns false. The timer and the stored
        /// values are left as they are.
        /// </summary>
        public void Reset() {
            m_ParamID = -1;
            m_Sprites = null;
        }

        public bool IsInitialized => m_Sprites != null;

        /// <summary>
        /// Starts from the value currently read back through the sprites, so the sprites must
        /// already be set.
        /// </summary>
        public void Start(T target, float duration) {
            Start(CurrentMaterialValue(), target, duration);
        }

        public void Start(T from, T target, float duration) {
            m_Duration = duration;
            m_From = from;
            m_Target = target;
            // Only an exact zero takes this path. m_Current jumps to the target and the timer
            // stays stopped.
            if(m_Duration == 0f) {
                m_Timer.Stop();
                m_ProgressRatio = 1f;
                m_Current = m_Target;
                m_ForceUpdate = true;
            } else {
                m_ProgressRatio = 0f;
                m_Timer.Start(m_Duration);
            }
        }

        /// <summary>
        /// No value is written here, so the sprites keep whatever Update last set.
        /// </summary>
        public void Stop() {
            m_Timer.Stop();
            m_ProgressRatio = 0f;
        }

        /// <summary>
        /// Reverses a tween in place. For example, ratio 0.3 over 2 s becomes ratio 0.7 and the
        /// timer restarts as Start(2, 1.4). Lerping between the swapped endpoints at 0.7 gives the
        /// same value as before, so the motion turns back without a jump.
        /// </summary>
        public void RevertState() {
            // Swap
            T aux = m_From;
            m_From = m_Target;
            m_Target = aux;

            m_Timer.Stop();
            // Remaining time from the last start to be reverted, is equals to elapsed time
            float remainingTime = m_Duration;

            // Swap means ProgressRatio is almost 1. Correct that to 0
            m_ProgressRatio = Mathf.Clamp01(1.0f - m_ProgressRatio);

            // Restart timer with proper values
            m_Timer.Start(remainingTime, m_ProgressRatio * remainingTime);
        }
        
        public bool Update()
        {
            // The flag is cleared before anything else, so a forced write happens at most once.
            bool auxForceUpdate = m_ForceUpdate;
            m_ForceUpdate = false;
            if (HasNotFinished) 
            {
                // Pinning the ratio to 1 makes the last write land exactly on the target before
                // the timer stops.
                if (m_Timer.IsElapsed()) {
                    m_Timer.Stop();
                    m_ProgressRatio = 1f;
                } else {
                    m_ProgressRatio = m_Timer.GetProgressRatio();
                }
                Lerp(m_From, m_Target, m_ProgressRatio);
                UpdateMaterialValue();
                return true;
            }
            else if(auxForceUpdate)
            {
                UpdateMaterialValue();
            }

            // Returns true whenever a value was written during this call.
            return auxForceUpdate;
        }

        public T From => m_From;
        public T Target => m_Target;
        public T Current => m_Current;
        public float ProgressRatio => m_ProgressRatio;
        public bool HasFinished => !m_Timer.IsStarted();
        public bool HasNotFinished => !HasFinished;
        public float Duration => m_Duration;

        /// <summary>
        /// Writes the value at once and leaves the timer alone, so a running tween overwrites it on
        /// its next Update.
        /// </summary>
        public abstract void SetMaterialValue(T value);
        protected abstract void Lerp(T from, T target, float progressRatio);
        protected abstract void UpdateMaterialValue();
        protected abstract T CurrentMaterialValue();

    }

    public class MaterialFloatUpdater : MaterialParamUpdater<float>
    {
        public MaterialFloatUpdater(int paramID, SpritesAccessor sprites) : base(paramID, sprites) { }

        public override void SetMaterialValue(float value)
        {
            m_Current = value;
            UpdateMaterialValue();
        }

        protected override void Lerp(float from, float target, float progressRatio) {
            m_Current = Mathf.Lerp(from, target, progressRatio);
        }

        protected override void UpdateMaterialValue()
        {
            m_Sprites.SetMaterialFloat(m_ParamID, m_Current);
        }

        protected override float CurrentMaterialValue() {
            return m_Sprites.GetMaterialFloat(m_ParamID);
        }
    }

    /// <summary>
    /// Drives the sprites' own color rather than a material parameter, so the parameter ID stays
    /// -1. The parameterless constructor needs Setup before the updater is used.
    /// </summary>
    public class SpriteColorUpdater : MaterialParamUpdater<Color>
    {
        public SpriteColorUpdater() : base(-1, null) { }
        public SpriteColorUpdater(SpritesAccessor sprites) : base(-1, sprites) { }

        public override void SetMaterialValue(Color value)
        {
            m_Current = value;
            UpdateMaterialValue();
        }

        protected override void Lerp(Color from, Color target, float progressRatio) {
            m_Current = Color.Lerp(from, target, progressRatio);
        }

        protected override void UpdateMaterialValue()
        {
            m_Sprites.SetColor(m_Current);
        }

        protected override Color CurrentMaterialValue() {
            return m_Sprites.GetColor();
        }
    }
    
    public class MaterialVector3Updater : MaterialParamUpdater<Vector3>
    {
        public MaterialVector3Updater(int paramID, SpritesAccessor sprites) : base(paramID, sprites) { }

        public override void SetMaterialValue(Vector3 value)
        {
            m_Current = value;
            UpdateMaterialValue();
        }

        protected override void Lerp(Vector3 from, Vector3 target, float progressRatio) {
            m_Current = Vector3.Lerp(from, target, progressRatio);
        }

        protected override void UpdateMaterialValue()
        {
            m_Sprites.SetMaterialVector(m_ParamID, m_Current);
        }

        protected override Vector3 CurrentMaterialValue() {
            return m_Sprites.GetMaterialVector(m_ParamID);
        }
    }
    
    /// <summary>
    /// Stores the color as a material vector by ID, converting it implicitly on write and on read.
    /// </summary>
    public class MaterialColorUpdater : MaterialParamUpdater<Color>
    {
        public MaterialColorUpdater(int paramID, SpritesAccessor sprites) : base(paramID, sprites) { }

        public override void SetMaterialValue(Color value)
        {
            m_Current = value;
            UpdateMaterialValue();
        }

        protected override void Lerp(Color from, Color target, float progressRatio) {
            m_Current = Color.Lerp(from, target, progressRatio);
        }

        protected override void UpdateMaterialValue()
        {
            m_Sprites.SetMaterialVector(m_ParamID, m_Current);
        }

        protected override Color CurrentMaterialValue() {
            return m_Sprites.GetMaterialVector(m_ParamID);
        }
    }
}
