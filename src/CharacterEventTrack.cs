/*
 * Timeline track that accepts only the two character clip types, reusing event track mixing.
 */
using UnityEngine;
using UnityEngine.Timeline;

namespace Dorretix
{

    [TrackColor(0.33f, 0.66f, 0.99f)]
    [TrackClipType(typeof(MoveAndAnimateCharacterClip))]
    [TrackClipType(typeof(AnimateCharacterClip))]
    public class CharacterEventTrack : EventTrackAsset
    {

    }
}
