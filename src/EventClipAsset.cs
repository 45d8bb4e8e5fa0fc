/*
 * Base timeline clip asset whose subclasses react to start, update and end callbacks instead of
 * blending. CreatePlayable pairs the asset with a new EventClipBehaviour, which the track mixer
 * initializes and then drives each frame, calling OnStart, OnUpdate and OnEnd or OnInstantEnd.
 * These callbacks toggle IsActive, and IsActive gates OnUpdate.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Dorretix
{

    [Serializable]
    public abstract class EventClipAsset : PlayableAsset, ITimelineClipAsset
    {
        /// <summary>
        /// Behaviour of the playable created last; the asset keeps only one.
        /// </summary>
        protected EventClipBehaviour m_ClipBehaviour;

        public bool IsActive { get; set; }

        public ClipCaps clipCaps
        {
            // No blending, looping, speed or extrapolation options are offered for these clips.
            get { return ClipCaps.None; }
        }

        public override double duration
        {
            get
            {
                // Before any playable exists, the default playable-asset duration is used;
                // afterwards the timeline clip's own duration is used, or 0 until the behaviour is
                // initialized.
                if (m_ClipBehaviour == null)
                {
                    return base.duration;
                }
                else
                {
                    return m_ClipBehaviour.GetDuration();
                }
            }
        }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var playable = ScriptPlayable<EventClipBehaviour>.Create(graph);
            m_ClipBehaviour = playable.GetBehaviour();
            m_ClipBehaviour.EventClip = this;
            // The graph's resolver is passed back to every callback so exposed references can be
            // resolved.
            m_ClipBehaviour.Resolver = graph.GetResolver();
            return playable;
        }

        public virtual void OnGraphStop()
        {
            IsActive = false;
        }

        public virtual void OnStart(IExposedPropertyTable resolver) 
        {
            IsActive = true;
        }
        public virtual void OnEnd(IExposedPropertyTable resolver, double time) 
        {
            IsActive = false;
        }
        public virtual void OnInstantEnd(IExposedPropertyTable resolver) 
        {
            IsActive = false;
        }
        public virtual void OnGraphCleanup() { }
        public virtual void OnUpdate(IExposedPropertyTable resolver, double currentTime, double duration) { }

        /// <summary>
        /// Resolves on every call and keeps the result in exposedObj, so each director, and each
        /// new binding, gets its own object.
        /// </summary>
        protected void CacheExposedReferences<T>(IExposedPropertyTable resolver, ExposedReference<T> Obj, ref T exposedObj) where T : UnityEngine.Object
        {
            exposedObj = Obj.Resolve(resolver);
        }
    }
}
