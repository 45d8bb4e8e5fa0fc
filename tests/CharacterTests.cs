/*
 * Exercises a character built on CharacterContextsFSM: Hero has an Idle context whose Breathing
 * sub-state plays Stand and then moves on to Looking, and a Jump context whose Rising sub-state
 * plays Leap. The fixture builds an inactive root with a child sprite that carries an Animator,
 * sets the helper's and hero's private fields through Engine.SetField, and activates the root
 * last. Hero records its setup hooks and Rising's start in Log, so a test can check the order in
 * which they run. The other tests drive contexts and sub-states by enum and by int, animation
 * playback and timing, pausing and resetting, and facing direction.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Dorretix.Tests
{
    public enum HeroContext
    {
        Idle,
        Jump
    }

    public enum HeroAnimation
    {
        Stand,
        Leap
    }

    public enum IdleSubState
    {
        Breathing,
        Looking
    }

    public enum JumpSubState
    {
        Rising
    }

    public class HeroComponentsHelper : BaseComponentsHelper
    {
    }

    /// <summary>
    /// The setup hooks only record their names in Log, and every movement, interpolation and
    /// contact override is an empty body or a fixed answer (on the ground, not moving, not touching
    /// a wall), so only the state machine and animation code act.
    /// </summary>
    public class Hero : CharacterContextsFSM<Hero, HeroContext, HeroAnimation>
    {
        /// <summary>
        /// SetAnimations indexes Clips[0] and Clips[1], so this must hold at least two clips by the
        /// time it runs; the fixture assigns it after AddComponent and before activating the root.
        /// </summary>
        public AnimationClip[] Clips;
        public readonly List<string> Log = new List<string>();

        protected override void SetAnimations(out AnimationInfo<HeroAnimation>[] animations)
        {
            Log.Add("animations");
            animations = new[]
            {
                new AnimationInfo<HeroAnimation>(HeroAnimation.Stand, Clips[0]),
                new AnimationInfo<HeroAnimation>(HeroAnimation.Leap, Clips[1])
            };
        }

        protected override void CacheComponents()
        {
            Log.Add("cache");
        }

        /// <summary>
        /// Idle is added before Jump, and the tests find the hero in Idle both at the start and
        /// after Reset.
        /// </summary>
        protected override void SpecificAwake()
        {
            Log.Add("awake");
            FSM.Add<IdleContext>();
            FSM.Add<JumpContext>();
        }

        public override void StartPositionInterpolator(Vector3 to, float duration, PositionInterpolator.AxisFlags axes, bool resetSpeedOnEnd, Utils.Easing.Type easing = Utils.Easing.Type.Linear, Utils.Easing.Type easingY = Utils.Easing.Type.Inherit) { }
        public override void StartPositionInterpolator(Vector3 to, float duration, PositionInterpolator.AxisFlags axes, bool resetSpeedOnEnd, AnimationCurve easingCurve, AnimationCurve easingCurveY = null) { }
        public override void StartPositionInterpolator(Vector3 to, float duration, float initialElpasedTime, PositionInterpolator.AxisFlags axes, bool resetSpeedOnEnd, Utils.Easing.Type easing = Utils.Easing.Type.Linear, Utils.Easing.Type easingY = Utils.Easing.Type.Inherit, PositionInterpolator.InterpolatorType interpolatorType = PositionInterpolator.InterpolatorType.Smoothed) { }
        public override void StartPositionInterpolator(Vector3 to, float duration, float initialElpasedTime, PositionInterpolator.AxisFlags axes, bool resetSpeedOnEnd, AnimationCurve easingCurve, AnimationCurve easingCurveY = null, PositionInterpolator.InterpolatorType interpolatorType = PositionInterpolator.InterpolatorType.Smoothed) { }
        public override void StopPositionInterpolator() { }
        public override void StartRotationInterpolator(Vector2 toPivot, float toAngle, float duration, Utils.Easing.Type easing = Utils.Easing.Type.Linear) { }
        public override void StartRotationInterpolator(Vector2 toPivot, float toAngle, float duration, AnimationCurve easingCurve) { }
        public override void StopRotationInterpolator() { }
        public override bool IsInterpolatingPosition() => false;
        public override bool IsInterpolatingRotation() => false;
        public override PositionInterpolator GetPositionInterpolator() => null;
        public override void PauseInterpolator() { }
        public override void ResumeInterpolator() { }
        public override int GetActingContextInt() => 0;
        public override CharacterActingParameters GetActingContextParameters() => null;
        public override void SetActingContextParameters(CharacterActingParameters parameters) { }
        public override void AddExternalImpulse(Vector2 force) { }
        public override void AddExternalCorrection(Vector2 correctedPosition, Vector2 contactNormal, bool useRepulsionMode) { }
        public override bool IsAffectedByRepellers() => false;
        public override bool IsTouchingGround() => true;
        public override bool IsTouchingWalkableGround() => true;
        public override bool IsTouchingWall() => false;
        public override bool IsMoving() => false;
        public override void ForceMove(Vector2 deltaMovement, bool jumpStarted = false) { }
        public override void Move(Vector2 deltaMovement, bool jumpStarted = false) { }
    }

    /// <summary>
    /// Breathing is added first and is the sub-state Idle starts in; after Idle is left, its
    /// recorded sub-state is Breathing again even if Looking was current.
    /// </summary>
    public class IdleContext : AnimationClassSubFSMAnimationState<Hero, HeroContext, HeroAnimation, IdleContext, IdleSubState>
    {
        public IdleContext()
        {
            AddSubState<BreathingSubState>();
            AddSubState<LookingSubState>();
        }

        public override HeroContext StateId => HeroContext.Idle;

        /// <summary>
        /// The &amp;&amp; means GoToContext is only called on the frame Stand is about to finish;
        /// until then Idle stays, and the method returns what GoToContext returns.
        /// </summary>
        public override bool TestTransitions()
        {
            return Owner.WillAnimationFinish(HeroAnimation.Stand) && Owner.GoToContext(HeroContext.Jump);
        }
    }

    public class BreathingSubState : FSMAnimationSubState<Hero, HeroContext, IdleContext, IdleSubState, HeroAnimation>
    {
        public override IdleSubState StateId => IdleSubState.Breathing;

        public override void Begin(bool useDefaultParameters)
        {
            Owner.PlayAnimation(HeroAnimation.Stand);
        }

        /// <summary>
        /// Leaves for Looking at its first check; Looking has no transition of its own, so it lasts
        /// until Idle's own test moves the hero to Jump.
        /// </summary>
        public override bool TestTransitions()
        {
            return GoToSubState(IdleSubState.Looking);
        }
    }

    public class LookingSubState : FSMAnimationSubState<Hero, HeroContext, IdleContext, IdleSubState, HeroAnimation>
    {
        public override IdleSubState StateId => IdleSubState.Looking;
    }

    public class JumpContext : AnimationClassSubFSMAnimationState<Hero, HeroContext, HeroAnimation, JumpContext, JumpSubState>
    {
        public JumpContext()
        {
            AddSubState<RisingSubState>();
        }

        public override HeroContext StateId => HeroContext.Jump;
    }

    public class RisingSubState : FSMAnimationSubState<Hero, HeroContext, JumpContext, JumpSubState, HeroAnimation>
    {
        public override JumpSubState StateId => JumpSubState.Rising;

        public override void Begin(bool useDefaultParameters)
        {
            // SuperFSM is the owning Hero, so this entry lands in the hero's Log, at index 3 after
            // the three setup entries.
            SuperFSM.Log.Add("rising");
            Owner.PlayAnimation(HeroAnimation.Leap);
        }

        /// <summary>
        /// Coming from Stand, Leap is synchronised to frame 3; from any other animation it starts
        /// at frame 0.
        /// </summary>
        public override int TrySynchAnimations(HeroAnimation currentAnimation, HeroAnimation nextAnimation)
        {
            return currentAnimation == HeroAnimation.Stand ? 3 : 0;
        }
    }

    public class CharacterTests : SceneTest
    {
        /// <summary>
        /// Animator parameter that receives the hero's signed time scale; the tests read it to
        /// check both the direction and the speed.
        /// </summary>
        private static readonly int kTimeScale = Animator.StringToHash("TimeScale");
        /// <summary>
        /// Stand lasts 0.5 s at 10 fps, so it has 5 frames; Leap lasts 1 s at 10 fps and loops,
        /// giving the 10 frames the first test expects. Other sits in the controller but not in
        /// Hero.Clips, so it gets no AnimationInfo.
        /// </summary>
        private readonly AnimationClip m_Stand = new AnimationClip { name = "Stand", length = 0.5f, frameRate = 10f };
        private readonly AnimationClip m_Leap = new AnimationClip { name = "Leap", length = 1f, frameRate = 10f, isLooping = true };
        private readonly AnimationClip m_Other = new AnimationClip { name = "Other", length = 1f };
        private readonly Hero m_Hero;
        private readonly HeroComponentsHelper m_Helper;
        private readonly Animator m_Animator;

        /// <summary>
        /// The root stays inactive while the animator, helper fields and Hero.Clips are set, and
        /// SetActive(true) comes last, so the setup the first test checks finds all of them in
        /// place.
        /// </summary>
        public CharacterTests()
        {
            new GameObject("Manager").AddComponent<TimeManager>();
            var root = NewInactive("Hero");
            var sprite = new GameObject("Sprite");
            sprite.transform.SetParent(root.transform, false);
            m_Animator = sprite.AddComponent<Animator>();
            m_Animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { m_Stand, m_Leap, m_Other } };
            m_Helper = root.AddComponent<HeroComponentsHelper>();
            Engine.SetField(m_Helper, "Transform", root.transform);
            Engine.SetField(m_Helper, "SpriteTransform", sprite.transform);
            Engine.SetField(m_Helper, "Animator", m_Animator);
            m_Hero = root.AddComponent<Hero>();
            m_Hero.ComponentsHelper = m_Helper;
            m_Hero.Clips = new[] { m_Stand, m_Leap };
            Engine.SetField(m_Hero, "m_Animator", m_Animator);
            root.SetActive(true);
        }

        [Fact]
        public void RunsUntilTheAnimationFinishesAndTheContextChanges()
        {
            Assert.Equal(new[] { "cache", "animations", "awake" }, m_Hero.Log);

            // Breathing gives way to Looking at once, but Stand keeps playing because Looking
            // starts no animation of its own.
            RunFrames(4);
            Assert.True(m_Hero.IsInContextAndSubState(HeroContext.Idle, IdleSubState.Looking));
            Assert.True(m_Hero.IsPlayingAnimation(HeroAnimation.Stand));

            // Idle leaves only when Stand will finish, so this fifth frame is the one where Stand,
            // 5 frames long, is found about to finish.
            RunFrames(1);
            Assert.True(m_Hero.IsInContext(HeroContext.Jump));
            // CameFrom also matches the sub-state, so the Jump entry remembers that Idle was left
            // from Looking, not from Breathing.
            Assert.True(m_Hero.CameFrom(HeroContext.Idle, IdleSubState.Looking));
            Assert.Equal("rising", m_Hero.Log[3]);
            Assert.True(m_Hero.IsPlayingAnimation(HeroAnimation.Leap));
            // The jump started on the frame its sub-state synchronised to, then played one frame.
            Assert.Equal(4, m_Hero.GetCurrentFrameAs(HeroAnimation.Leap));
            Assert.Equal(10, m_Hero.GetCurrentAnimationFrameCount());
        }

        [Fact]
        public void ContextsAndSubStatesByInt()
        {
            RunFrames(1);
            m_Hero.GoToSubState((int)IdleSubState.Looking);
            Assert.True(m_Hero.IsInContextAndSubState((int)HeroContext.Idle, (int)IdleSubState.Looking));
            Assert.Equal((int)IdleSubState.Looking, m_Hero.GetCurrentSubState());

            m_Hero.GoToContextInt((int)HeroContext.Jump);
            Assert.True(m_Hero.IsInContextInt((int)HeroContext.Jump));
            Assert.Equal((int)HeroContext.Jump, m_Hero.GetCurrentContextInt());
            // After Idle is left for Jump, Idle's recorded sub-state is back at Breathing, its
            // first sub-state, although Looking was current.
            Assert.Equal("Breathing", m_Hero.GetCurrentSubStateNamesPerContext(HeroContext.Idle));
        }

        [Fact]
        public void PlayAnimationSetsScaleAndDirectionFirst()
        {
            // With the second argument true, TimeScale is written as -1, and
            // SetAnimatorTimeScale(2) then gives -2, so the sign is kept across a change of scale.
            m_Hero.PlayAnimation(HeroAnimation.Leap, true);
            Assert.Equal(-1f, m_Animator.GetFloat(kTimeScale));
            m_Hero.SetAnimatorTimeScale(2f);
            Assert.Equal(-2f, m_Animator.GetFloat(kTimeScale));

            // Playing by name at frame 5 makes the sign positive again, and frame 5 of Leap's 10
            // frames is normalized time 0.5.
            m_Hero.PlayAnimationAtFrame("Leap", 5);
            Assert.Equal(1f, m_Animator.GetFloat(kTimeScale));
            Assert.Equal(0.5f, m_Hero.GetCurrentNonClampedNormalizedTime());

            // Other has no entry in Hero's animation list, so there is no valid AnimationInfo, yet
            // a check by name through acting parameters still finds it playing.
            m_Hero.PlayAnimation("Other");
            Assert.False(m_Hero.HasValidAnimationInfo());
            Assert.True(m_Hero.IsPlayingAnimation(new CharacterActingParameters { AnimationName = "Other" }));
        }

        [Fact]
        public void FinishingAndLoopingWithAndWithoutEarlyAnimator()
        {
            // Stand at normalized time 0.9 is 0.45 s into its 0.5 s; one more 0.1 s step reaches
            // 0.55 s, past its end, so it will finish. Stand does not loop, and Leap is not the
            // animation playing.
            Utils.DeltaTime = 0.1f;
            m_Hero.PlayAnimationAtNormalizedTime(HeroAnimation.Stand, 0.9f);
            Assert.True(m_Hero.WillAnimationFinish(HeroAnimation.Stand));
            Assert.False(m_Hero.WillAnimationLoop(HeroAnimation.Stand));
            Assert.False(m_Hero.WillAnimationFinish(HeroAnimation.Leap));
            Assert.False(m_Hero.WillAnimationFinish(HeroAnimation.Stand, true));

            // With an EarlyAnimatorUpdate present, the same 0.9 no longer counts as about to
            // finish; at 1.2 both finishing checks pass and GetCurrentNormalizedTime is clamped to
            // 1.
            Engine.SetField(m_Helper, "EarlyAnimator", m_Animator.gameObject.AddComponent<EarlyAnimatorUpdate>());
            Assert.False(m_Hero.WillAnimationFinish(HeroAnimation.Stand));
            Assert.False(m_Hero.IsAnimationFinished(new CharacterActingParameters { AnimationName = "Stand" }));
            m_Hero.PlayAnimationAtNormalizedTime(HeroAnimation.Stand, 1.2f);
            Assert.True(m_Hero.WillAnimationFinish(HeroAnimation.Stand));
            Assert.True(m_Hero.IsAnimationFinished(new CharacterActingParameters { AnimationName = "Stand" }));
            Assert.Equal(1f, m_Hero.GetCurrentNormalizedTime());

            // Leap loops, so a normalized time of 2.25 is read back as 0.25 of the current loop.
            m_Hero.PlayAnimationAtNormalizedTime(HeroAnimation.Leap, 2.25f);
            Assert.True(m_Hero.CurrentAnimationLoops());
            Assert.Equal(0.25f, m_Hero.GetCurrentNormalizedTime());
            Assert.False(m_Hero.WillAnimationLoop(HeroAnimation.Leap, true));
        }

        [Fact]
        public void PauseResumeAndReset()
        {
            RunFrames(1);
            // Pause both sets the animator speed to 0 and disables the hero component; Resume
            // undoes both.
            m_Hero.Pause();
            Assert.Equal(0f, m_Animator.speed);
            Assert.False(m_Hero.enabled);
            m_Hero.Resume();
            Assert.Equal(1f, m_Animator.speed);
            Assert.True(m_Hero.enabled);

            m_Hero.GoToContext(HeroContext.Jump);
            m_Hero.SetAnimatorTimeScale(3f);
            // Reset, called after a context change and a time scale of 3, returns the hero to Idle
            // and TimeScale to 1, and leaves the machine unstarted until StartFSM runs.
            m_Hero.Reset();
            Assert.False(m_Hero.FSMStarted);
            Assert.True(m_Hero.IsInContext(HeroContext.Idle));
            Assert.Equal(1f, m_Animator.GetFloat(kTimeScale));
            m_Hero.StartFSM();
            Assert.True(m_Hero.FSMStarted);
        }

        [Fact]
        public void FacingHelpers()
        {
            // The second hero stays inactive and uses one transform as both its root and its
            // sprite transform; only the fields and position set here are given to it.
            var other = NewInactive("Other").AddComponent<Hero>();
            var otherHelper = other.gameObject.AddComponent<HeroComponentsHelper>();
            Engine.SetField(otherHelper, "Transform", other.transform);
            Engine.SetField(otherHelper, "SpriteTransform", other.transform);
            other.ComponentsHelper = otherHelper;
            // At x = 5 this hero stands to the right of m_Hero at the origin, which faces right at
            // the start, so looking at each other needs it to face left.
            other.transform.position = new Vector3(5, 0, 0);

            Assert.False(m_Hero.IsLookingLeft());
            Assert.Equal(Vector3.right, m_Hero.Forward);
            Assert.False(m_Hero.AreLookingAtEachOther(other));
            // Facing toward x = 0 turns the second hero left, which mirrors directions: (2, 1) in
            // its looking direction becomes (-2, 1).
            other.FaceHorizontally(0f);
            Assert.True(other.IsLookingLeft());
            Assert.True(m_Hero.AreLookingAtEachOther(other));
            Assert.Equal(new Vector3(-1, 0, 0), other.Forward);
            Assert.Equal(new Vector2(-2, 1), other.GetVectorInLookingDirection(new Vector2(2, 1)));

            // Facing toward x = 10 keeps m_Hero looking right; the two multipliers of 2 compound,
            // so each axis of the local scale ends at 4.
            m_Hero.FaceHorizontally(10f);
            Assert.True(m_Hero.IsLookingRight());
            m_Hero.ApplyLocalScaleMultiplier(2f);
            m_Hero.ApplyLocalScaleMultiplier(2f);
            Assert.Equal(new Vector3(4, 4, 4), m_Hero.Transform.localScale);
        }
    }
}
