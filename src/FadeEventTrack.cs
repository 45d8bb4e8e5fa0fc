/*
 * Declares a timeline track that holds FadeEventClip clips and adds nothing to its base.
 */
using UnityEngine;
using UnityEngine.Timeline;

namespace Dorretix
{
    [TrackColor(0.5f, 0.99f, 0.5f), TrackClipType(typeof(FadeEventClip))]
    public class FadeEventTrack : EventTrackAsset
    {

    }
}
