/*
 * Drives a character through a top-level state machine of contexts and wraps a Unity Animator, so
 * animations can be played and queried by enum, state name or hash. Awake fills m_Animations
 * through SetAnimations, and every enum-based lookup indexes that array, so Awake must run before
 * any animation call. Start enters the default context if it has not been entered yet. Each Update
 * updates the current context's sub-FSM, then the context itself, then tests transitions, between
 * the pre and post hooks. Every playback path ends in PlayAnimationInternal, which restores time
 * scale and direction before calling Animator.Play.
 */
using System;
using UnityEngine;

namespace Dorretix
{
    public abstract class CharacterContextsFSM<OwnerType, FSMOwnerContextEnum, AnimationEnum> : BaseCharacterContextsFSM
        where OwnerType : class
        where FSMOwnerContextEnum : struct, IConvertible
        where AnimationEnum : IConvertible
    {
        /// <summary>
        /// The single Animator that every playback, speed, pause and state query in this class goes
        /// through; queries read layer 0 only.
        /// </summary>
        [SerializeField]
        private Animator m_Animator = null;

        /// <summary>
        /// Transform, SpriteTransform and GameObject all forward to this helper, so they throw
        /// NullReferenceException while it is unassigned.
        /// </summary>
        [field: SerializeField, ShowPropertyName]
        public BaseComponentsHelper ComponentsHelper { get; set; } = null;
        public override Transform Transform => ComponentsHelper.Transform;
        public override Transform SpriteTransform => ComponentsHelper.SpriteTransform;
        public GameObject GameObject => ComponentsHelper.GameObject;

        /// <summary>
        /// GetAnimationInfo(AnimationEnum) indexes this array by the enum's integer value, so
        /// SetAnimations must store each entry at the index equal to its enum value. Entry 0 also
        /// serves as the fallback for unregistered animator states. It stays null until Awake.
        /// </summary>
        protected AnimationInfo<AnimationEnum>[] m_Animations = null;
        protected abstract void SetAnimations(out AnimationInfo<AnimationEnum>[] animations);

        /// <summary>
        /// FSM.Reset(true) ends the current context, resets every state's parameters, and leaves
        /// Started false, so the next Start call enters the default context again.
        /// </summary>
        public override void Reset()
        {
            FSM.Reset(true);

            SetAnimatorSpeed(1.0f);
            // Time scale and direction are restored only while the Animator is active and enabled;
            // otherwise they keep their old values until the next PlayAnimationInternal sets both.
            if (m_Animator.isActiveAndEnabled)
            {
                SetAnimatorTimeScale(1.0f);

                SetAnimatorPlayDirection(false);
            }
            base.Reset();
        }

        protected FiniteStateMachine<OwnerType, FSMOwnerContextEnum> FSM { get; }
        /// <summary>
        /// OwnerType is meant to be the deriving class itself; the `as` cast yields null otherwise,
        /// and that null would then be handed to every state as its owner.
        /// </summary>
        public CharacterContextsFSM() : base()
        {
            FSM = new FiniteStateMachine<OwnerType, FSMOwnerContextEnum>(this as OwnerType);
        }

        /// <summary>
        /// CacheComponents runs before SetAnimations, and both run before SpecificAwake, so an
        /// override of SpecificAwake can already use cached components and m_Animations.
        /// </summary>
        public void Awake()
        {
            CacheComponents();
            SetAnimations(out m_Animations);
            SpecificAwake();
        }
        public void OnDestroy()
        {
            SpecificDestroy();
        }
        /// <summary>
        /// SpecificStart runs first and may start the FSM itself through StartFSM; the Started
        /// check keeps the default context from being begun twice.
        /// </summary>
        public void Start()
        {
            SpecificStart();

            if(!FSM.Started)
            {
                FSM.Start();
            }
        }

        /// <summary>
        /// The order is fixed: the sub-FSM updates before its parent context. If the context's own
        /// transition fires, sub-state transitions are not tested that frame. FSM.CurrentState is
        /// only set after the FSM has been started.
        /// </summary>
        public void Update()
        {
            SpecificPreUpdateIfEngineRunning();

            FSM.CurrentState.UpdateSubFSM();

            FSM.Update();

            if (!FSM.CurrentState.TestTransitions())
            {
                FSM.CurrentState.TestSubFSMTransitions();
            }

            SpecificPostUpdateIfEngineRunning();
        }

        #region Public Methods
        /// <summary>
        /// Unlike Start, this does not check Started, and it begins the default context without
        /// ending the current one.
        /// </summary>
        public override void StartFSM()
        {
            FSM.Start();
        }

        public override bool FSMStarted => FSM.Started;
        public bool IsInContext(FSMOwnerContextEnum context)
        {
            return FSM.IsIn(context);
        }

        /// <summary>
        /// The sub-state is compared as an integer, so any enum whose integer value matches the
        /// state's current sub-state counts as equal.
        /// </summary>
        public bool IsInContextAndSubState<Substate>(FSMOwnerContextEnum context, Substate subState)
            where Substate : IConvertible
        {
            return FSM.IsIn(context) && FSM.GetCurrentSubStatePerState(context) == PerformanceUtils.FastEnumConvert.ToInt32(subState);
        }

        /// <summary>
        /// FSM.GoTo uses a dictionary indexer, so a context that was never added throws
        /// KeyNotFoundException; otherwise this always returns true.
        /// </summary>
        public bool GoToContext(FSMOwnerContextEnum context, bool useDefaultParameters = true)
        {
            FSM.GoTo(context, useDefaultParameters);
            return true;
        }

        public override void GoToContextInt(int contextIdx, bool useDefaultParameters = true)
        {
            FSM.GoTo(contextIdx.ToEnum<FSMOwnerContextEnum>(), useDefaultParameters);
        }

        public override void GoToSubState(int subStateIdx, bool useDefaultParameters = true)
        {
            FSM.CurrentState.GoToSubState(subStateIdx, useDefaultParameters);
        }

        public override IFSMParameters GetParameters(int state, int subState)
        {
            return FSM.GetParameters(state, subState);
        }
        public T GetParameters<T>(FSMOwnerContextEnum state)
            where T : IFSMParameters
        {
            return FSM.GetParameters<T>(state);
        }

        public override bool IsInContextInt(int contextIdx)
        {
            return FSM.IsIn(contextIdx.ToEnum<FSMOwnerContextEnum>());
        }

        public FSMOwnerContextEnum GetCurrentContext()
        {
            return FSM.CurrentState.StateId;
        }

        public bool CameFrom(FSMOwnerContextEnum stateId)
        {
            return FSM.CameFrom(stateId);
        }

        public bool CameFrom<Substate>(FSMOwnerContextEnum stateId, Substate subState)
            where Substate : IConvertible
        {
            return FSM.CameFrom(stateId, subState);
        }

        public override int GetCurrentContextInt()
        {
            return GetCurrentContext().ToInt();
        }

        public override int GetCurrentSubState()
        {
            return FSM.GetCurrentSubStatePerState(GetCurrentContext());
        }

        public int GetCurrentSubStatePerContext(FSMOwnerContextEnum context)
        {
            return FSM.GetCurrentSubStatePerState(context);
        }

        public string GetCurrentSubStateNamesPerContext(FSMOwnerContextEnum context)
        {
            return FSM.GetCurrentSubStateNamePerState(context);
        }


        /// <summary>
        /// Integer counterpart of the generic overload above: the context index is converted to the
        /// enum both for the IsIn check and for the sub-state lookup.
        /// </summary>
        public override bool IsInContextAndSubState(int context, int subState)
        {
            return IsInContextInt(context) && FSM.GetCurrentSubStatePerState(PerformanceUtils.FastEnumConvert.ToEnum<FSMOwnerContextEnum>(context)) == subState;
        }

        public void PlayAnimation(string animationName, bool playBackwards = false)
        {
            PlayAnimation(Animator.StringToHash(animationName), playBackwards);
        }
        public void PlayAnimation(int animationHash, bool playBackwards = false)
        {
            // need to play at a normalized time very close 0.0f and not exactly normalized to 0.0f so that animator
            // behaviors don't register spurious 0-speed values and die.
            PlayAnimationInternal(animationHash, 0.001f, playBackwards);
        }
        /// <summary>
        /// Starts at frame 0, converted to normalized time by the registered AnimationInfo, rather
        /// than at the 0.001 used by the hash overload.
        /// </summary>
        public void PlayAnimation(AnimationEnum animation, bool playBackwards = false)
        {
            PlayAnimationAtFrame(animation, 0, playBackwards);
        }
        public void PlayAnimationAtNormalizedTime(AnimationEnum animation, float normalizedTime, bool playBackwards = false)
        {
            PlayAnimationInternal(animation, normalizedTime, playBackwards);
        }
        public void PlayAnimationAtFrame(string animationName, int frameNum, bool playBackwards = false)
        {
            PlayAnimationAtFrame(Animator.StringToHash(animationName), frameNum, playBackwards);
        }
        /// <summary>
        /// GetAnimationInfo(int) returns null for a hash that is not in m_Animations, so an
        /// unregistered name makes animInfo.Animation throw NullReferenceException.
        /// </summary>
        private void PlayAnimationAtFrame(int animationHash, int frameNum,  bool playBackwards = false)
        {
            AnimationInfo<AnimationEnum> animInfo = GetAnimationInfo(animationHash);
            PlayAnimationAtFrame(animInfo.Animation, frameNum, playBackwards);
        }
        public void PlayAnimationAtFrame(AnimationEnum animation, int frameNum, bool playBackwards = false)
        {
            AnimationInfo<AnimationEnum> animInfo = GetAnimationInfo(animation);
            PlayAnimationInternal(animInfo.NameHash, animInfo.GetNormalizedTimeForFrame(frameNum), playBackwards);
        }

        private void PlayAnimationInternal(AnimationEnum animation, float normalizedStartTime, bool playBackwards)
        {
            PlayAnimationInternal(GetAnimationInfo(animation).NameHash, normalizedStartTime, playBackwards);
        }
        /// <summary>
        /// The order is fixed: the subclass hook runs first, then movement is re-enabled, time
        /// scale is set to 1 and the direction is applied, and only then Animator.Play is called.
        /// Layer -1 tells Animator.Play to use the first layer that holds a state with this hash.
        /// </summary>
        private void PlayAnimationInternal(int nameHash, float normalizedStartTime, bool playBackwards)
        {
            SpecificPlayAnimation(nameHash, normalizedStartTime);

            IsMovementEnabled = true;

            SetAnimatorTimeScale(1.0f);
            SetAnimatorPlayDirection(playBackwards);

            m_Animator.Play(nameHash, -1, normalizedStartTime);
        }

        /// <summary>
        /// Stops the Animator by disabling it. Pause() below does something different: it sets
        /// speed to 0 and disables this component.
        /// </summary>
        public void PauseCurrentAnimation()
        {
            m_Animator.enabled = false;
        }
        public void ResumeCurrentAnimation()
        {
            m_Animator.enabled = true;
        }

        public override bool CurrentAnimationLoops()
        {
            return GetCurrentAnimatorStateInfo().loop;
        }

        /// <summary>
        /// True only while the named animation is the current layer-0 state and AnimationUtils
        /// reports a normalized time of at least 1.
        /// </summary>
        public override bool IsAnimationFinished(CharacterActingParameters actingParameters)
        {
            return IsPlayingAnimation(actingParameters) && GetCurrentNormalizedTime() >= 1.0f;
        }

        public override bool IsPlayingAnimation(CharacterActingParameters actingParameters)
        {
            return GetCurrentAnimatorStateInfo().IsName(actingParameters.AnimationName);
        }

        public bool IsPlayingAnimation(AnimationEnum animation)
        {
            // Matches the layer-0 state's short name hash against the hash registered for the enum
            // in m_Animations.
            return GetCurrentAnimatorStateInfo().shortNameHash == GetAnimationInfo(animation).NameHash;
        }

        public bool WillAnimationFinish(AnimationEnum animation, bool playingBackwards = false)
        {
            return WillAnimationCycleEnd(false, animation, playingBackwards);
        }
        public bool WillAnimationLoop(AnimationEnum animation, bool playingBackwards = false)
        {
            return WillAnimationCycleEnd(true, animation, playingBackwards);
        }
        /// <summary>
        /// Returns false unless the animation is playing and its loop flag equals isLoop, so
        /// WillAnimationFinish only answers for non-looping clips and WillAnimationLoop only for
        /// looping ones. Normalized time is turned into seconds with the registered Length. With an
        /// EarlyAnimator the exact end is checked; otherwise the code looks one frame ahead.
        /// Example: Length 1.0, normalizedTime 0.99 and DeltaTime 0.0167 give 0.99 + 0.0167 =
        /// 1.0067 ≥ 1, so true. At 0.97 the sum is 0.9867 &lt; 1, so false.
        /// </summary>
        private bool WillAnimationCycleEnd(bool isLoop, AnimationEnum animation, bool playingBackwards = false)
        {
            if(!IsPlayingAnimation(animation))
            {
                return false;
            }

            AnimatorStateInfo animatorInfo = GetCurrentAnimatorStateInfo();

            if(animatorInfo.loop != isLoop)
            {
                return false;
            }

            var animInfo = GetAnimationInfo(animation);
            float length = animInfo.Length;
            float timePlayed = animatorInfo.normalizedTime * length;

            if (ComponentsHelper.EarlyAnimator != null)
            {
                if (playingBackwards)
                {
                    return timePlayed <= 0.0f;
                }
                else
                {
                    return timePlayed >= length;
                }
            }

            // Playing backwards, the end is near 0, so the cycle counts as ending once less than
            // one frame's delta time of play remains.
            if (playingBackwards)
            {
                return timePlayed < Utils.DeltaTime;
            }
            else
            {
                return timePlayed + Utils.DeltaTime >= length;
            }

        }

        /// <summary>
        /// Raw Animator value: its integer part counts completed loops, and it can exceed 1.
        /// </summary>
        public override float GetCurrentNonClampedNormalizedTime()
        {
            return GetCurrentAnimatorStateInfo().normalizedTime;
        }

        public float GetCurrentNormalizedTime()
        {
            return AnimationUtils.GetNormalizedTime(GetCurrentAnimatorStateInfo());
        }
        public float GetAnimationFrameRate(AnimationEnum animation)
        {
            return GetAnimationInfo(animation).FrameRate;
        }
        /// <summary>
        /// Reads the current normalized time through the given animation's frame data, whichever
        /// animation is actually playing.
        /// </summary>
        public int GetCurrentFrameAs(AnimationEnum animation)
        {
            return GetAnimationInfo(animation).GetFrameNumber(GetCurrentNormalizedTime());
        }
        public float GetNormalizedTimeForFrame(AnimationEnum animation, int frameNumber)
        {
            return GetAnimationInfo(animation).GetNormalizedTimeForFrame(frameNumber);
        }
        public override int GetCurrentAnimationFrameCount()
        {
            return GetCurrentAnimationInfo().TotalFrames;
        }
        public float GetAnimationLength(AnimationEnum animation)
        {
            return GetAnimationInfo(animation).Length;
        }
        public int GetFrameCount(AnimationEnum animation)
        {
            return GetAnimationInfo(animation).TotalFrames;
        }
        public AnimationEnum GetCurrentAnimation()
        {
            return GetCurrentAnimationInfo().Animation;
        }

        public virtual void SetAnimatorSpeed(float desiredSpeed)
        {
            m_Animator.speed = desiredSpeed;
        }

        protected virtual void SetAnimatorPlayDirection(bool playBackwards)
        {
            m_Animator.SetPlayDirection(playBackwards);
        }

        public override void SetAnimatorTimeScale(float timeScale)
        {
            m_Animator.SetTimeScale(timeScale);
        }

        /// <summary>
        /// Pause sets speed to 0, then pauses the interpolator, then disables this component;
        /// Resume below undoes these steps in reverse order.
        /// </summary>
        public override void Pause()
        {
            SetAnimatorSpeed(0.0f);
            PauseInterpolator();
            this.enabled = false;
        }
        public override void Resume()
        {
            ResumeInterpolator();
            SetAnimatorSpeed(1.0f);
            this.enabled = true;
        }

        /// <summary>
        /// Linear scan of m_Animations for the current layer-0 state hash;
        /// ClassSubFSMAnimationState checks this before it tries to sync animations.
        /// </summary>
        public bool HasValidAnimationInfo()
        {
            int animationHash = GetCurrentAnimatorStateInfo().shortNameHash;
            for(int i = 0; i<m_Animations.Length; i++)
            {
                if(m_Animations[i].NameHash == animationHash)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Falls back to m_Animations[0] when the current state is not registered, so
        /// GetCurrentAnimation then reports the first entry's animation.
        /// </summary>
        protected AnimationInfo<AnimationEnum> GetCurrentAnimationInfo()
        {
            int animHash = GetCurrentAnimatorStateInfo().shortNameHash;
            for(int i = 0; i<m_Animations.Length; i++)
            {
                if(m_Animations[i].NameHash == animHash)
                {
                    return m_Animations[i];
                }
            }
            return m_Animations[0];
        }

        protected AnimatorStateInfo GetCurrentAnimatorStateInfo()
        {
            return m_Animator.GetCurrentAnimatorStateInfo(0);
        }

        /// <summary>
        /// The enum's integer value must lie within m_Animations, or the indexer throws
        /// IndexOutOfRangeException.
        /// </summary>
        protected AnimationInfo<AnimationEnum> GetAnimationInfo(AnimationEnum anim)
        {
            return m_Animations[anim.ToInt()];
        }
        /// <summary>
        /// Linear search; returns null when no entry has this hash, and callers above dereference
        /// the result directly.
        /// </summary>
        protected AnimationInfo<AnimationEnum> GetAnimationInfo(int nameHash)
        {
            for(int i = 0; i<m_Animations.Length; i++)
            {
                if (m_Animations[i].NameHash == nameHash)
                {
                    return m_Animations[i];
                }
            }
            return null;
        }

        #endregion

        #region Protected Virtual Methods

        protected virtual void CacheComponents()
        { }

        protected virtual void SpecificAwake()
        { }
        protected virtual void SpecificStart()
        { }
        protected virtual void SpecificDestroy()
        { }

        /// <summary>
        /// Runs before movement, time scale, direction and Animator.Play are changed, with the hash
        /// and start time that are about to be played.
        /// </summary>
        protected virtual void SpecificPlayAnimation(int nameHash, float normalizedStartTime)
        { }

        protected virtual void SpecificPreUpdateIfEngineRunning()
        { }
        protected virtual void SpecificPostUpdateIfEngineRunning()
        { }

        #endregion
    }
}
