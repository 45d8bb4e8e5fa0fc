/*
 * Tests ListenableTrigger listener notifications and FollowBezier movement along a BezierCurve.
 * NewTrigger builds a trigger box at a given x and stores the box in the trigger's private
 * m_Caller field. NewMover builds a small circle collider. NewFollower builds an inactive follower
 * whose speed-change triggers all use speed 4; tests adjust its fields before calling
 * SetActive(true). The constructor adds a TimeManager object for every test.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Dorretix.Tests
{
    /// <summary>
    /// Logs "enter" or "exit" followed by the culprit collider's name, in call order.
    /// </summary>
    public class RecordingListener : ITriggerListener
    {
        public readonly List<string> Calls = new List<string>();

        public void OnListenedTriggerEnter(ListenableTrigger trigger, Collider2D culprit)
        {
            Calls.Add("enter " + culprit.name);
        }

        public void OnListenedTriggerExit(ListenableTrigger trigger, Collider2D culprit)
        {
            Calls.Add("exit " + culprit.name);
        }
    }

    /// <summary>
    /// Accepts only objects named "Hero", so the rock collider's events are filtered out.
    /// </summary>
    public class HeroOnlyTrigger : ListenableTrigger
    {
        protected override bool IsDesiredCharacter(GameObject obj)
        {
            return obj.name == "Hero";
        }
    }

    public class TriggerAndBezierTests : SceneTest
    {
        private readonly RecordingListener m_Listener = new RecordingListener();

        public TriggerAndBezierTests()
        {
            new GameObject("Manager").AddComponent<TimeManager>();
        }

        private static T NewTrigger<T>(float x) where T : ListenableTrigger
        {
            var gameObject = new GameObject("Trigger");
            gameObject.transform.position = new Vector3(x, 0, 0);
            var box = gameObject.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            var trigger = gameObject.AddComponent<T>();
            // Writes the private field by its name "m_Caller"; the string must match that field
            // exactly.
            Engine.SetField(trigger, "m_Caller", box);
            return trigger;
        }

        private static CircleCollider2D NewMover(string name, float x)
        {
            var collider = new GameObject(name).AddComponent<CircleCollider2D>();
            collider.radius = 0.1f;
            collider.transform.position = new Vector3(x, 0, 0);
            return collider;
        }

        [Fact]
        public void ListenersSeeCollidersEnterAndLeave()
        {
            // The hero starts at x -5, outside the box at 0. It moves onto the box and then to x
            // 5, giving one enter and then one exit.
            var trigger = NewTrigger<ListenableTrigger>(0);
            trigger.RegisterListener(m_Listener);
            var hero = NewMover("Hero", -5);
            RunFrames(1);
            hero.transform.position = Vector3.zero;
            RunFrames(1);
            Assert.Equal(new[] { "enter Hero" }, m_Listener.Calls);
            hero.transform.position = new Vector3(5, 0, 0);
            RunFrames(1);
            Assert.Equal(new[] { "enter Hero", "exit Hero" }, m_Listener.Calls);
        }

        [Fact]
        public void LateListenersUnregisteringAndDestroyedTriggers()
        {
            var trigger = NewTrigger<HeroOnlyTrigger>(0);
            var hero = NewMover("Hero", 0);
            var rock = NewMover("Rock", 0);
            // Hero and rock already overlap the trigger before any listener exists. Registering is
            // expected to report the hero's enter to the new listener at once, but not the rock's.
            RunFrames(1);
            trigger.RegisterListener(m_Listener);
            Assert.Equal(new[] { "enter Hero" }, m_Listener.Calls);

            // Rock is not "Hero", so its exit is expected to leave the log unchanged.
            trigger.DoExitTrigger(rock);
            Assert.Single(m_Listener.Calls);

            var late = new RecordingListener();
            trigger.RegisterListener(late);
            trigger.UnregisterListener(m_Listener);
            // After UnregisterListener, m_Listener hears nothing more. The late listener gets the
            // hero's enter on registering and an exit when the trigger is destroyed.
            Object.Destroy(trigger.gameObject);
            Assert.Single(m_Listener.Calls);
            Assert.Equal(new[] { "enter Hero", "exit Hero" }, late.Calls);
        }

        private static BezierCurve NewCurve(bool close, params Vector3[] points)
        {
            var curve = new GameObject("Curve").AddComponent<BezierCurve>();
            curve.controlPoints = points;
            curve.close = close;
            return curve;
        }

        private static FollowBezier NewFollower(BezierCurve curve, params ListenableTrigger[] triggers)
        {
            // Built inactive, so each test can set fields before SetActive(true).
            var follower = NewInactive("Follower");
            follower.AddComponent<CircleCollider2D>().radius = 0.1f;
            var follow = follower.AddComponent<FollowBezier>();
            follow.m_Bezier = curve;
            // Gives every listed trigger the same speed of 4.
            follow.ChangeSpeedTriggers = System.Array.ConvertAll(triggers, t => new FollowBezier.ChangeSpeedTrigger { trigger = t, speed = 4f });
            return follow;
        }

        [Fact]
        public void FollowerChangesSpeedInTriggersAndStopsAtTheEnd()
        {
            // A straight line from x 0 to 10 at an absolute speed of 2. Five 0.5 s frames reach x
            // 5, where the trigger sets speed 4. One more frame gives 5 + 4 × 0.5 = 7. Two more
            // would pass 10, so the follower stops at the end and deactivates the "Finished"
            // object.
            var curve = NewCurve(false, new Vector3(0, 0), new Vector3(10f / 3, 0), new Vector3(20f / 3, 0), new Vector3(10, 0));
            var follow = NewFollower(curve, NewTrigger<ListenableTrigger>(5));
            follow.m_SpeedIsCurveRelative = false;
            follow.m_Speed = 2f;
            var finished = new GameObject("Finished");
            follow.m_DeactivateObjectWhenFinished = finished;
            follow.gameObject.SetActive(true);

            RunFrames(5, 0.5f);
            Assert.Equal(5f, follow.transform.position.x, 3);
            RunFrames(1, 0.5f);
            Assert.Equal(7f, follow.transform.position.x, 3);
            RunFrames(2, 0.5f);
            Assert.Equal(10f, follow.transform.position.x, 3);
            Assert.False(finished.activeSelf);
        }

        [Fact]
        public void ClosedCurvesWrapAndTheFollowerTurnsAtItsRotationSpeed()
        {
            // A closed path from y 0 up to 10 and back, 20 units round. Starting at progress 0.9,
            // a 0.5 s step at speed 0.6 gives 1.2, which wraps to 0.2, or y 4.
            var curve = NewCurve(true, new Vector3(0, 0), new Vector3(0, 10f / 3), new Vector3(0, 20f / 3), new Vector3(0, 10), new Vector3(0, 20f / 3), new Vector3(0, 10f / 3));
            var follow = NewFollower(curve);
            follow.m_InitialProgress = 0.9f;
            follow.m_Speed = 0.6f;
            follow.m_Orientate = true;
            follow.m_RotationSpeed = 90f;
            follow.gameObject.SetActive(true);

            RunFrames(1, 0.5f);
            Assert.Equal(4f, follow.transform.position.y, 3);
            Vector3 facing = follow.transform.right;
            // Equal x and y of transform.right mean a 45-degree heading, which is 90 degrees per
            // second over 0.5 s.
            Assert.Equal(facing.x, facing.y, 3);
            // A step of more than one whole turn still wraps into the curve: 0.2 + 2.1 is 0.3.
            RunFrames(1, 3.5f);
            Assert.Equal(6f, follow.transform.position.y, 3);
        }

        [Fact]
        public void InsideTheMasterTriggerOtherTriggersAreIgnored()
        {
            var master = NewTrigger<ListenableTrigger>(0);
            var other = NewTrigger<ListenableTrigger>(0);
            // Trigger 0 is the master, with speed 1; the other keeps speed 4. While the follower
            // is inside the master, entering the other must not change the speed. After the
            // follower leaves the master, entering the other sets speed 4.
            var follow = NewFollower(NewCurve(false, Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero), master, other);
            follow.MasterTriggerIdx = 0;
            follow.ChangeSpeedTriggers[0].speed = 1f;
            follow.m_Orientate = true;
            follow.m_InitialAngle = 90f;
            // The initial angle and the rotation both point right along +y, so transform.right.y
            // is 1.
            follow.transform.rotation = Quaternion.Euler(0, 0, 90);
            follow.gameObject.SetActive(true);
            // Not moving on its single-point curve, the follower keeps facing up.
            RunFrames(1);
            Assert.Equal(1f, follow.transform.right.y, 3);
            var culprit = follow.GetComponent<Collider2D>();

            follow.OnListenedTriggerEnter(master, culprit);
            follow.OnListenedTriggerEnter(other, culprit);
            Assert.Equal(1f, follow.m_Speed);
            follow.OnListenedTriggerExit(other, culprit);
            follow.OnListenedTriggerEnter(other, culprit);
            Assert.Equal(1f, follow.m_Speed);
            follow.OnListenedTriggerExit(master, culprit);
            follow.OnListenedTriggerEnter(other, culprit);
            Assert.Equal(4f, follow.m_Speed);
        }
    }
}
