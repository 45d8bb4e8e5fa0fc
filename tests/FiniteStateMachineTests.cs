/*
 * Tests the generic FiniteStateMachine on a door: Closed is a plain state, and Open holds its own
 * sub-machine of Opening and Wide sub-states. The states record their Begin and End calls in the
 * owner's Log, and a StateChanged handler records transitions, so the tests can check the order of
 * calls. Parameter objects on Open and Opening let the tests see that handing out parameters
 * resets them and that Reset(true) also resets the sub-states' parameters.
 */
using System.Collections.Generic;
using Xunit;

namespace Dorretix.Tests
{
    public enum Door
    {
        Closed,
        Open
    }

    public enum Swing
    {
        Opening,
        Wide
    }

    /// <summary>
    /// Reset puts Angle back to 90, its starting value; the tests take 90 as the sign that a reset
    /// happened.
    /// </summary>
    public class DoorParameters : IFSMParameters
    {
        public int Angle = 90;

        public void Reset()
        {
            Angle = 90;
        }
    }

    public class DoorOwner
    {
        public readonly List<string> Log = new List<string>();
    }

    public class ClosedState : FSMState<DoorOwner, Door>
    {
        public override Door StateId => Door.Closed;

        public override void Begin(bool useDefaultParameters)
        {
            Owner.Log.Add("begin Closed");
        }

        public override void End(Door nextStateID)
        {
            Owner.Log.Add("end Closed");
        }
    }

    /// <summary>
    /// Both a state of the door machine and the owner of its Swing sub-states; Opening, added
    /// first, is the sub-state Open starts in and the one it is set back to when the door leaves
    /// Open.
    /// </summary>
    public class OpenState : ClassSubFSMState<DoorOwner, Door, OpenState, Swing>, IFSMParemeteredState
    {
        public readonly DoorParameters Parameters = new DoorParameters();

        public OpenState()
        {
            AddSubState<OpeningState>();
            AddSubState<WideState>();
        }

        public override Door StateId => Door.Open;

        public IFSMParameters GetParameters()
        {
            return Parameters;
        }

        public override void Begin(bool useDefaultParameters)
        {
            Owner.Log.Add("begin Open");
        }
    }

    public class OpeningState : FSMState<OpenState, Swing>, IFSMParemeteredState
    {
        public readonly DoorParameters Parameters = new DoorParameters();

        public override Swing StateId => Swing.Opening;

        public IFSMParameters GetParameters()
        {
            return Parameters;
        }

        /// <summary>
        /// Moves to Wide at its first check; the test runs it through TestSubFSMTransitions, which
        /// returns true because this transition takes place.
        /// </summary>
        public override bool TestTransitions()
        {
            return Owner.GoToSubState(Swing.Wide);
        }
    }

    public class WideState : FSMState<OpenState, Swing>
    {
        public override Swing StateId => Swing.Wide;
    }

    public class FiniteStateMachineTests
    {
        private readonly DoorOwner m_Owner = new DoorOwner();
        private readonly FiniteStateMachine<DoorOwner, Door> m_Fsm;

        public FiniteStateMachineTests()
        {
            m_Fsm = new FiniteStateMachine<DoorOwner, Door>(m_Owner);
            m_Fsm.Add<ClosedState>();
            m_Fsm.Add<OpenState>();
        }

        [Fact]
        public void MovesBetweenContextsAndSubStates()
        {
            var changes = new List<(Door, Door)>();
            // Starting into Closed raises no change, so the only pair recorded is Closed to Open.
            m_Fsm.StateChanged += (from, to) => changes.Add((from, to));
            m_Fsm.Start();
            m_Fsm.GoTo(Door.Open);

            var open = (OpenState)m_Fsm.CurrentState;
            Assert.True(m_Fsm.IsIn(Door.Open));
            Assert.True(m_Fsm.CameFrom(Door.Closed));
            Assert.Equal(new[] { "begin Closed", "end Closed", "begin Open" }, m_Owner.Log);
            Assert.Equal(new[] { (Door.Closed, Door.Open) }, changes);
            Assert.Equal(Swing.Opening, open.GetCurrentSubState());
            // A fresh entry into Open has no previous sub-state until a sub-state transition has
            // run.
            Assert.False(open.HasPreviousSubState());

            Assert.True(open.TestSubFSMTransitions());
            Assert.True(open.IsInSubstate(Swing.Wide));
            Assert.Equal(Swing.Opening, open.GetPreviousSubState());
            Assert.Equal("Wide", m_Fsm.GetCurrentSubStateNamePerState(Door.Open));

            m_Fsm.GoTo(Door.Closed);
            // CameFrom with a sub-state matches only the exact sub-state that was left, Wide here.
            Assert.True(m_Fsm.CameFrom(Door.Open, Swing.Wide));
            Assert.False(m_Fsm.CameFrom(Door.Open, Swing.Opening));
            // Leaving the context reset its sub-machine to its default sub-state.
            Assert.Equal((int)Swing.Opening, m_Fsm.GetCurrentSubStatePerState(Door.Open));
            m_Fsm.GoTo(Door.Open);
            // Entering Open again starts its sub-machine fresh, with no previous sub-state left
            // over from the last visit.
            Assert.False(open.HasPreviousSubState());
        }

        [Fact]
        public void StartsInTheFirstStateAddedAndSubStatesByInt()
        {
            m_Fsm.Start();
            Assert.True(m_Fsm.IsIn(Door.Closed));

            m_Fsm.GoTo(Door.Open);
            // The int 1 is Wide; the previous sub-state is Opening, the one Open was entered in.
            m_Fsm.CurrentState.GoToSubState((int)Swing.Wide);
            Assert.Equal((int)Swing.Wide, m_Fsm.CurrentState.GetCurrentSubStateInt());
            Assert.Equal("Opening", m_Fsm.CurrentState.GetPreviousSubStateName());

            var names = new List<string>();
            var values = new List<int>();
            // Names and values come back in the order the sub-states were added, paired with their
            // enum values 0 and 1.
            m_Fsm.GetSubStateNamesAndValuesPerState((int)Door.Open, names, values);
            Assert.Equal(new[] { "Opening", "Wide" }, names);
            Assert.Equal(new[] { 0, 1 }, values);
        }

        [Fact]
        public void ParametersAreResetBeforeTheyAreHandedOut()
        {
            m_Fsm.Start();
            m_Fsm.GoTo(Door.Open);
            var open = (OpenState)m_Fsm.CurrentState;
            // Angle is changed to 10 here, so the 90 read back below shows that GetParameters
            // reset the same object before returning it.
            open.Parameters.Angle = 10;

            var parameters = m_Fsm.GetParameters<DoorParameters>(Door.Open);
            Assert.Same(open.Parameters, parameters);
            Assert.Equal(90, parameters.Angle);

            // The sub-state's parameters are reached both through OpenState and through the
            // machine by int ids, and both give the same object; the 45 stays because it was set
            // after the call.
            var subParameters = open.GetParameters<DoorParameters>(Swing.Opening);
            subParameters.Angle = 45;
            Assert.Same(subParameters, m_Fsm.GetParameters((int)Door.Open, (int)Swing.Opening));
            Assert.Equal(45, subParameters.Angle);

            // Reset with parameters reaches the sub-states' parameters too, and ends the context.
            m_Fsm.Reset(true);
            Assert.Equal(90, subParameters.Angle);
            // After Reset the machine is unstarted and back in Closed, the first state added.
            Assert.False(m_Fsm.Started);
            Assert.True(m_Fsm.IsIn(Door.Closed));
        }
    }
}
