/*
 * Timeline clip that resolves a PlayMaker FSM from the director's bindings when it starts and
 * sends it the named event.
 */
using UnityEngine;

namespace Dorretix
{
    public class SendPlaymakerEventClip : EventClipAsset
    {
        public ExposedReference<global::PlayMakerFSM> PlayMakerFSM;

        public string EventName;

        public override void OnStart(IExposedPropertyTable resolver)
        {
            PlayMakerFSM.Resolve(resolver).SendEvent(EventName);
        }
    }
}
