// Stand-in for Unity's Playables API (Playable, ScriptPlayable<T>, PlayableGraph,
// PlayableBehaviour, PlayableAsset, PlayableDirector): a director builds a graph from its asset and
// evaluates it once a frame at its time. Not Unity's code; written from what the project calls.
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused,
        Playing
    }

    /// <summary>
    /// This is empty in this stub, while Unity's FrameData carries values such as deltaTime and the
    /// effective weight.
    /// </summary>
    public struct FrameData
    {
    }

    public interface IPropertyCollector
    {
    }

    /// <summary>
    /// Unity's PlayableBehaviour also has callbacks such as PrepareFrame, OnBehaviourPlay and
    /// OnBehaviourPause; this stub has only these three, and only they are ever called.
    /// </summary>
    public class PlayableBehaviour
    {
        public virtual void OnGraphStart(Playable playable)
        {
        }

        public virtual void OnGraphStop(Playable playable)
        {
        }

        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
        }
    }

    internal class PlayableNode
    {
        public PlayableGraph Graph;
        public PlayableBehaviour Behaviour;
        public readonly List<Playable> Inputs = new List<Playable>();
        public double Time;
    }

    public struct Playable
    {
        internal PlayableNode m_Node;

        public static Playable Create(PlayableGraph graph, int inputCount = 0) => graph.CreateNode(null, inputCount);

        public int GetInputCount() => m_Node.Inputs.Count;
        public Playable GetInput(int inputPort) => m_Node.Inputs[inputPort];
        public PlayableGraph GetGraph() => m_Node.Graph;
        public double GetTime() => m_Node.Time;

        public void ConnectInput(int inputPort, Playable sourcePlayable) => m_Node.Inputs[inputPort] = sourcePlayable;

        public int AddInput(Playable sourcePlayable)
        {
            m_Node.Inputs.Add(sourcePlayable);
            return m_Node.Inputs.Count - 1;
        }
    }

    public struct ScriptPlayable<T> where T : PlayableBehaviour, new()
    {
        private PlayableNode m_Node;

        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0) =>
            new ScriptPlayable<T> { m_Node = graph.CreateNode(new T(), inputCount).m_Node };

        public T GetBehaviour() => (T)m_Node.Behaviour;

        public static implicit operator Playable(ScriptPlayable<T> playable) => new Playable { m_Node = playable.m_Node };
        public static explicit operator ScriptPlayable<T>(Playable playable) => new ScriptPlayable<T> { m_Node = playable.m_Node };
    }

    public struct PlayableGraph
    {
        private readonly PlayableDirector m_Director;
        internal readonly List<PlayableNode> Nodes;

        internal PlayableGraph(PlayableDirector director)
        {
            m_Director = director;
            Nodes = new List<PlayableNode>();
        }

        internal Playable CreateNode(PlayableBehaviour behaviour, int inputCount)
        {
            var node = new PlayableNode { Graph = this, Behaviour = behaviour };
            for (int i = 0; i < inputCount; i++)
            {
                node.Inputs.Add(default);
            }
            Nodes.Add(node);
            return new Playable { m_Node = node };
        }

        public IExposedPropertyTable GetResolver() => m_Director;

        // The first playable made is the one the asset builds the rest under.
        public Playable GetRootPlayable(int index) => new Playable { m_Node = Nodes[index] };
    }

    public interface IPlayableAsset
    {
        double duration { get; }
        Playable CreatePlayable(PlayableGraph graph, GameObject owner);
    }

    public abstract class PlayableAsset : ScriptableObject, IPlayableAsset
    {
        public virtual double duration => double.PositiveInfinity;

        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
    }

    // Plays from its current time, which the host may set before Play.
    public class PlayableDirector : Behaviour, IExposedPropertyTable
    {
        private readonly Dictionary<string, Object> m_References = new Dictionary<string, Object>();
        private PlayableGraph m_Graph;
        private bool m_GraphStarted;

        public PlayableAsset playableAsset { get; set; }
        public double time { get; set; }
        public PlayState state { get; private set; }

        public void Play()
        {
            m_Graph = new PlayableGraph(this);
            playableAsset.CreatePlayable(m_Graph, gameObject);
            m_GraphStarted = false;
            state = PlayState.Playing;
        }

        public void Stop()
        {
            if (state != PlayState.Playing)
            {
                return;
            }
            state = PlayState.Paused;
            foreach (var node in m_Graph.Nodes)
            {
                node.Behaviour?.OnGraphStop(new Playable { m_Node = node });
            }
        }

        // One frame of playback, run by the frame step: the time advances, every behaviour gets
        // ProcessFrame, and past the asset's end the director stops.
        internal void Tick(float deltaTime)
        {
            if (state != PlayState.Playing)
            {
                return;
            }
            if (!m_GraphStarted)
            {
                m_GraphStarted = true;
                foreach (var node in m_Graph.Nodes)
                {
                    node.Behaviour?.OnGraphStart(new Playable { m_Node = node });
                }
            }
            else
            {
                time += deltaTime;
            }
            // Only the first playable made gets the director's time, so GetTime on any other
            // playable returns 0 here; in Unity, each playable has its own time, which advances as
            // the graph plays.
            m_Graph.Nodes[0].Time = time;
            foreach (var node in m_Graph.Nodes.ToArray())
            {
                // playerData is always null here, whereas Unity passes a track mixer the object
                // bound to its track.
                node.Behaviour?.ProcessFrame(new Playable { m_Node = node }, new FrameData(), null);
            }
            if (time >= playableAsset.duration)
            {
                Stop();
            }
        }

        public void SetReferenceValue(PropertyName id, Object value) => m_References[id.ToString()] = value;

        public Object GetReferenceValue(PropertyName id, out bool idValid)
        {
            idValid = m_References.TryGetValue(id.ToString(), out var value);
            return value;
        }
    }
}
