/*
 * Tests timeline clips played by a PlayableDirector. Each test adds clips to one TimelineAsset
 * through AddClip and sets their exposed names. Play then binds those names to scene objects and
 * starts playback at a chosen time. RunFrames advances time, and the test checks renderer alpha,
 * animator state, recorded callbacks or the director's state. Alpha reads the "_Alpha" value back
 * from a renderer's property block.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Xunit;

namespace Dorretix.Tests
{
    /// <summary>
    /// Logs a label for each callback in call order. Start, end and instant end also call base, so
    /// the base behaviour still runs; update replaces it and does not call base.
    /// </summary>
    public class RecordingClip : EventClipAsset
    {
        public readonly List<string> Calls = new List<string>();

        public override void OnStart(IExposedPropertyTable resolver)
        {
            Calls.Add("start");
            base.OnStart(resolver);
        }

        public override void OnUpdate(IExposedPropertyTable resolver, double currentTime, double duration)
        {
            Calls.Add("update");
        }

        public override void OnEnd(IExposedPropertyTable resolver, double time)
        {
            Calls.Add("end");
            base.OnEnd(resolver, time);
        }

        public override void OnInstantEnd(IExposedPropertyTable resolver)
        {
            Calls.Add("instant end");
            base.OnInstantEnd(resolver);
        }
    }

    /// <summary>
    /// An empty concrete EventTrackAsset, used as the track type when adding RecordingClip
    /// instances.
    /// </summary>
    public class RecordingTrack : EventTrackAsset
    {
    }

    public class TimelineTests : SceneTest
    {
        /// <summary>
        /// Computed once from the property name and shared by every Alpha call.
        /// </summary>
        private static readonly int kAlphaID = Shader.PropertyToID("_Alpha");
        private readonly TimelineAsset m_Timeline = new TimelineAsset();
        private readonly GameObject m_Host = new GameObject("Director");
        /// <summary>
        /// Stays null until Play assigns it.
        /// </summary>
        private PlayableDirector m_Director;

        /// <summary>
        /// Creates a new TTrack for every call, so no two clips share a track. It sets start and
        /// duration in seconds; AddClip(0.5, 0.5) covers 0.5 s to 1.0 s. It returns the clip's
        /// asset cast to T so the test can configure it.
        /// </summary>
        private T AddClip<T, TTrack>(double start, double duration) where T : EventClipAsset, new() where TTrack : TrackAsset, new()
        {
            var clip = m_Timeline.CreateTrack<TTrack>().CreateClip<T>();
            clip.start = start;
            clip.duration = duration;
            return (T)clip.asset;
        }

        /// <summary>
        /// Adds a new PlayableDirector to the host on every call, so each test calls it once. Each
        /// (name, value) pair fills the exposed reference that a clip asked for by that name.
        /// </summary>
        private void Play(double startTime, params (string name, Object value)[] references)
        {
            m_Director = m_Host.AddComponent<PlayableDirector>();
            m_Director.playableAsset = m_Timeline;
            foreach (var reference in references)
            {
                m_Director.SetReferenceValue(reference.name, reference.value);
            }
            // Setting time before Play starts playback part-way in;
            // ClipStartedPastGetsItsEndValueAtOnce starts at 1.5 s.
            m_Director.time = startTime;
            m_Director.Play();
        }

        private static float Alpha(Renderer renderer)
        {
            var block = new MaterialPropertyBlock();
            renderer.GetPropertyBlock(block);
            return block.GetFloat(kAlphaID);
        }

        [Fact]
        public void FadeClipFadesTheBoundRendererAndTheDirectorStopsAtTheEnd()
        {
            var renderer = new GameObject("Sprite").AddComponent<SpriteRenderer>();
            var fade = AddClip<FadeEventClip, FadeEventTrack>(0, 1);
            fade.Target.exposedName = "target";
            Play(0, ("target", renderer));

            // For the 0–1 s fade, alpha is expected to be still 1 after the first frame. After two
            // more frames it is half way at 0.5, and after two more it reaches 0. The director is
            // then paused, not stopped.
            RunFrames(1, 0.25f);
            Assert.Equal(1f, Alpha(renderer));
            RunFrames(2, 0.25f);
            Assert.Equal(0.5f, Alpha(renderer), 3);
            Assert.Equal(PlayState.Playing, m_Director.state);
            RunFrames(2, 0.25f);
            Assert.Equal(0f, Alpha(renderer));
            Assert.Equal(PlayState.Paused, m_Director.state);

            // Bound to another renderer and played again, the same asset fades the new one.
            var other = new GameObject("Other").AddComponent<SpriteRenderer>();
            // Rebinding the same exposed name and rewinding to 0 reuses the same clip asset with
            // the new renderer.
            m_Director.SetReferenceValue("target", other);
            m_Director.time = 0;
            m_Director.Play();
            RunFrames(1, 0.25f);
            Assert.Equal(1f, Alpha(other));
        }

        [Fact]
        public void ClipStartedPastGetsItsEndValueAtOnce()
        {
            var renderer = new GameObject("Sprite").AddComponent<SpriteRenderer>();
            var fade = AddClip<FadeEventClip, FadeEventTrack>(0, 1);
            fade.Target.exposedName = "target";
            fade.TargetAlpha = 0.25f;
            var later = AddClip<RecordingClip, RecordingTrack>(2, 1);
            // Starting at 1.5 s falls after the fade (0–1 s) and before the recording clip (2–3
            // s). The fade must land on its TargetAlpha of 0.25 in one frame, and the later clip
            // must receive no callbacks.
            Play(1.5, ("target", renderer));

            RunFrames(1);
            Assert.Equal(0.25f, Alpha(renderer));
            Assert.Empty(later.Calls);
        }

        [Fact]
        public void FadeClipsJumpedOverLandOnTheirEndValues()
        {
            var renderer = new GameObject("Sprite").AddComponent<SpriteRenderer>();
            var sprite = new GameObject("Grouped").AddComponent<SpriteRenderer>();
            var group = new GameObject("Group").AddComponent<SpriteRendererComponentGroup>();
            group.Elements = new List<SpriteRenderer> { sprite };
            // Both clips last only 0.15 s, shorter than the 0.25 s frame step used below. The test
            // expects each target to still end on its target value.
            var fade = AddClip<FadeEventClip, FadeEventTrack>(0.3, 0.15);
            fade.Target.exposedName = "target";
            fade.InitialAlpha = 0.9f;
            fade.TargetAlpha = 0.2f;
            var groupFade = AddClip<FadeSpriteRendererComponentGroupClip, SpriteRendererComponentGroupEventTrack>(0.3, 0.15);
            groupFade.Targets.exposedName = "group";
            groupFade.FadeMaterialAlpha = true;
            groupFade.TargetMaterialAlpha = 0.25f;
            Play(0, ("target", renderer), ("group", group));

            RunFrames(3, 0.25f);
            Assert.Equal(0.2f, Alpha(renderer));
            Assert.Equal(0.25f, sprite.GetMaterialAlpha());
        }

        [Fact]
        public void ClipBehaviourStartsUpdatesAndEnds()
        {
            // Spans: passed 0.5–1.0 s, jumped 0.3–0.45 s, stopped 0.75–5.75 s. Five frames of 0.25
            // s finish passed, skip over jumped and leave stopped running.
            var passed = AddClip<RecordingClip, RecordingTrack>(0.5, 0.5);
            var jumped = AddClip<RecordingClip, RecordingTrack>(0.3, 0.15);
            var stopped = AddClip<RecordingClip, RecordingTrack>(0.75, 5);
            Play(0);

            RunFrames(5, 0.25f);
            Assert.Equal(new[] { "start", "update", "update", "end" }, passed.Calls);
            // A frame that jumps over the whole clip ends it without starting it.
            Assert.Equal(new[] { "end" }, jumped.Calls);
            Assert.True(stopped.IsActive);

            // Stopping the director must end the still-running clip, adding its "end" call and
            // clearing IsActive.
            m_Director.Stop();
            Assert.Equal(new[] { "start", "update", "update", "end" }, stopped.Calls);
            Assert.False(stopped.IsActive);
        }

        [Fact]
        public void AnimateCharacterClipScrubsTheClipInSeconds()
        {
            // With a 2 s animation, a director time of 1 s gives a normalized time of 1 / 2 = 0.5.
            // After more frames the value is expected to stay at 1 rather than run past the end.
            var walk = new AnimationClip { name = "Walk", length = 2f };
            var animator = new GameObject("Character").AddComponent<Animator>();
            animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { walk } };
            var animate = AddClip<AnimateCharacterClip, CharacterEventTrack>(0, 3);
            animate.Animator.exposedName = "animator";
            animate.Clip = walk;
            Play(0, ("animator", animator));

            RunFrames(5, 0.25f);
            Assert.Equal(1f, m_Director.time, 3);
            Assert.Equal(0.5f, animator.GetCurrentAnimatorStateInfo(0).normalizedTime, 3);
            RunFrames(8, 0.25f);
            Assert.Equal(1f, animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
        }

        [Fact]
        public void MoveAndAnimateCharacterClipMovesAlongTheDirectionPerLoop()
        {
            var walk = new AnimationClip { name = "Walk", length = 1f };
            var character = new GameObject("Character");
            var animator = character.AddComponent<Animator>();
            animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { walk } };
            var from = new GameObject("From").transform;
            var to = new GameObject("To").transform;
            to.position = new Vector3(0, -10, 0);
            // From "from", the character moves toward "to" at y -10, so the motion is straight
            // down. XScaleSign -1 is expected to flip localScale.x to -1.
            var move = AddClip<MoveAndAnimateCharacterClip, CharacterEventTrack>(0, 3);
            move.Clip = walk;
            move.XScaleSign = -1f;
            move.MovementAcceleration = AnimationCurve.Linear(0, 0, 1, 1);
            move.ObjectToMove.exposedName = "object";
            move.InitialPosition.exposedName = "from";
            move.TargetDirection.exposedName = "to";
            move.Animator.exposedName = "animator";
            Play(0, ("object", character.transform), ("from", from), ("to", to), ("animator", animator));

            RunFrames(7, 0.25f);
            // 1.5 s in: normalized time 1.75, one loop done and 0.75 of the next.
            Assert.Equal(1.75f, animator.GetCurrentAnimatorStateInfo(0).normalizedTime, 3);
            // The expected y is -(0.9 + 0.675) = -1.575: 0.9 down for the finished loop plus 0.75
            // of 0.9 for the partial one.
            Assert.Equal(-(0.9f + 0.9f * 0.75f), character.transform.position.y, 3);
            Assert.Equal(-1f, character.transform.localScale.x);
        }

        [Fact]
        public void SendPlaymakerEventClipSendsItsEventOnceOnStart()
        {
            var fsm = new GameObject("Fsm").AddComponent<PlayMakerFSM>();
            // The clip starts at 0.5 s. No event is expected after two frames, and exactly one
            // "OPEN" after many more frames, although the clip lasts 1 s.
            var send = AddClip<SendPlaymakerEventClip, SendPlaymakerEventTrack>(0.5, 1);
            send.PlayMakerFSM.exposedName = "fsm";
            send.EventName = "OPEN";
            Play(0, ("fsm", fsm));

            RunFrames(2, 0.25f);
            Assert.Empty(fsm.ReceivedEvents);
            RunFrames(10, 0.25f);
            Assert.Equal(new[] { "OPEN" }, fsm.ReceivedEvents);
        }

        [Fact]
        public void FadeGroupClipFadesOnlyTheToggledProperties()
        {
            var sprite = new GameObject("Sprite").AddComponent<SpriteRenderer>();
            var group = new GameObject("Group").AddComponent<SpriteRendererComponentGroup>();
            group.Elements = new List<SpriteRenderer> { sprite };
            // Both alphas start at 1. After three frames the fade is half way: material 1 - 0.8 ×
            // 0.5 = 0.6 and renderer 1 - 0.6 × 0.5 = 0.7. After three more frames each alpha is at
            // its target. Red stays 1, because only alpha is faded.
            var fade = AddClip<FadeSpriteRendererComponentGroupClip, SpriteRendererComponentGroupEventTrack>(0, 1);
            fade.Targets.exposedName = "group";
            fade.FadeMaterialAlpha = true;
            fade.TargetMaterialAlpha = 0.2f;
            fade.FadeRendererAlpha = true;
            fade.TargetRendererAlpha = 0.4f;
            Play(0, ("group", group));

            RunFrames(3, 0.25f);
            Assert.Equal(0.6f, sprite.GetMaterialAlpha(), 3);
            Assert.Equal(0.7f, sprite.color.a, 3);
            RunFrames(3, 0.25f);
            Assert.Equal(0.2f, sprite.GetMaterialAlpha(), 3);
            Assert.Equal(0.4f, sprite.color.a, 3);
            Assert.Equal(1f, sprite.color.r);
        }

        [Fact]
        public void StopEngineOnTimelineEndQuitsOnceTheTimelineHasPlayed()
        {
            bool quit = false;
            // The handler is removed in finally so it does not remain subscribed after this test.
            System.Action onQuit = () => quit = true;
            Application.quitting += onQuit;
            try
            {
                // The timeline lasts 0.5 s. Quitting is expected only on the fourth 0.25 s frame,
                // not within the first three.
                AddClip<RecordingClip, RecordingTrack>(0, 0.5);
                Play(0);
                m_Host.AddComponent<StopEngineOnTimelineEnd>();
                RunFrames(3, 0.25f);
                Assert.False(quit);
                RunFrames(1, 0.25f);
                Assert.True(quit);
            }
            finally
            {
                Application.quitting -= onQuit;
            }
        }
    }
}
