// Small replacement for the PlayMaker add-on's PlayMakerFSM component, written from its one caller
// (SendPlaymakerEventClip). No state machine runs here: the component keeps the events it was
// sent, in order, so the host can see them.
using System.Collections.Generic;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    public List<string> ReceivedEvents { get; } = new List<string>();

    public void SendEvent(string eventName)
    {
        ReceivedEvents.Add(eventName);
    }
}
