/*
 * Base track for event clips whose mixer receives the track's clip list, index for index with its
 * inputs, so each clip behaviour learns its own start and end.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Dorretix
{
    [TrackColor(0.855f, 0.8623f, 0.870f)]
    public abstract class EventTrackAsset : TrackAsset
    {
        public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            var runtimeDialogueTrackMixer = ScriptPlayable<EventMixerBehaviour>.Create(graph, inputCount);
           
            runtimeDialogueTrackMixer.GetBehaviour().Clips = GetClips() as TimelineClip[];
            return runtimeDialogueTrackMixer;
        }
    }
}
