// Stand-in for Unity's Timeline package (TimelineAsset, TrackAsset, TimelineClip, ClipCaps and the
// track attributes): a timeline's playable has one mixer per track, whose inputs are its clips'
// playables in clip order. Not Unity's code; written from what the project calls.
using System;
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    [Flags]
    public enum ClipCaps
    {
        /// <summary>
        /// Unity's ClipCaps also has flags such as Looping, Extrapolation and Blending, but only
        /// None exists here.
        /// </summary>
        None = 0
    }

    public interface ITimelineClipAsset
    {
        ClipCaps clipCaps { get; }
    }

    public class TimelineClip
    {
        public double start { get; set; }
        public double duration { get; set; }
        public double end => start + duration;
        public Object asset { get; set; }
    }

    public abstract class TrackAsset : PlayableAsset
    {
        private readonly List<TimelineClip> m_Clips = new List<TimelineClip>();

        public TimelineClip CreateClip<T>() where T : PlayableAsset, new()
        {
            var asset = new T();
            var clip = new TimelineClip { asset = asset, duration = double.IsInfinity(asset.duration) ? 5.0 : asset.duration };
            m_Clips.Add(clip);
            return clip;
        }

        public IEnumerable<TimelineClip> GetClips() => m_Clips.ToArray();

        public override double duration
        {
            get
            {
                double end = 0;
                foreach (var clip in m_Clips)
                {
                    end = Math.Max(end, clip.end);
                }
                return end;
            }
        }

        public virtual Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount) => Playable.Create(graph, inputCount);

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var mixer = CreateTrackMixer(graph, owner, m_Clips.Count);
            for (int i = 0; i < m_Clips.Count; i++)
            {
                // Every clip's playable is connected for the whole playback, whatever the clip's
                // start and duration, and with no input weight; Unity's Timeline runs a clip's
                // playable only while the time is inside the clip and weights its input.
                mixer.ConnectInput(i, ((PlayableAsset)m_Clips[i].asset).CreatePlayable(graph, owner));
            }
            return mixer;
        }

        public virtual void GatherProperties(PlayableDirector director, IPropertyCollector driver)
        {
        }
    }

    public class TimelineAsset : PlayableAsset
    {
        private readonly List<TrackAsset> m_Tracks = new List<TrackAsset>();

        public T CreateTrack<T>() where T : TrackAsset, new()
        {
            var track = new T();
            m_Tracks.Add(track);
            return track;
        }

        public override double duration
        {
            get
            {
                double end = 0;
                foreach (var track in m_Tracks)
                {
                    end = Math.Max(end, track.duration);
                }
                return end;
            }
        }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var root = Playable.Create(graph);
            foreach (var track in m_Tracks)
            {
                root.AddInput(track.CreatePlayable(graph, owner));
            }
            return root;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackColorAttribute : Attribute
    {
        public TrackColorAttribute(float r, float g, float b)
        {
            color = new Color(r, g, b);
        }

        public Color color { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TrackClipTypeAttribute : Attribute
    {
        public TrackClipTypeAttribute(Type clipClass)
        {
            inspectedType = clipClass;
        }

        public readonly Type inspectedType;
    }
}
