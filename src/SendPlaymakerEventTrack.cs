/*
 * Declares a timeline track that holds SendPlaymakerEventClip clips and adds no behaviour.
 */
using UnityEngine;
using UnityEngine.Timeline;

namespace Dorretix
{
    [TrackColor(1, 0.2f, 0.2f), TrackClipType(typeof(SendPlaymakerEventClip))]
    public class SendPlaymakerEventTrack : EventTrackAsset
    {

    }
}
