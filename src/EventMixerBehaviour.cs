/*
 * Track mixer that binds each input behaviour to its timeline clip at graph start. Every frame it
 * then hands all of them the same graph time, so each can detect its own clip's start and end.
 */
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Dorretix
{
    public class EventMixerBehaviour : PlayableBehaviour
    {
        public TimelineClip[] Clips;
        public override void OnGraphStart(Playable playable)
        {
            var totalInputs = playable.GetInputCount();

            for (int i = 0; i < totalInputs; i++)
            {
                // Every input must be an EventClipBehaviour playable; input i is paired with
                // Clips[i].
                ScriptPlayable<EventClipBehaviour> eventPlayable = (ScriptPlayable<EventClipBehaviour>)playable.GetInput(i);
                var eventBehaviour = eventPlayable.GetBehaviour();
                eventBehaviour.Init(Clips[i]);
            }
        }

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            var totalInputs = playable.GetInputCount();
            // Time of the first root playable, so clips compare against timeline time rather than
            // this mixer's local time.
            var time = playable.GetGraph().GetRootPlayable(0).GetTime();

            for (int i = 0; i < totalInputs; i++)
            {
                ScriptPlayable<EventClipBehaviour> eventPlayable = (ScriptPlayable<EventClipBehaviour>)playable.GetInput(i);
                var eventBehaviour = eventPlayable.GetBehaviour();
                eventBehaviour.Update(time);
            }
        }
    }
}
