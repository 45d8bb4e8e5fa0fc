/*
 * Declares a timeline track that holds FadeSpriteRendererComponentGroupClip clips. Its
 * GatherProperties override only calls the base, so the track adds no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Dorretix
{
    [TrackColor(0.5f, 0.99f, 0.5f), TrackClipType(typeof(FadeSpriteRendererComponentGroupClip))]
    public class SpriteRendererComponentGroupEventTrack : EventTrackAsset
    {
        public override void GatherProperties(PlayableDirector director, IPropertyCollector driver)
        {
            base.GatherProperties(director, driver);
        }
    }
}
