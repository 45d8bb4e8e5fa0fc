using UnityEngine;
using UnityEngine.Playables;

namespace Dorretix
{
    public class StopEngineOnTimelineEnd : MonoBehaviour
    {
        private PlayableDirector m_Timeline;

        private bool IsPlaying = false;

        private void Start()
        {
            // Needs a PlayableDirector on the same GameObject; without it Update throws.
            m_Timeline = GetComponent<PlayableDirector>();
        }

        private void Update()
        {
            // Latches once the director is seen playing and never resets here; once the latched
            // director stops playing, the application quits.
            if (!this.IsPlaying && m_Timeline.state == PlayState.Playing)
            {
                IsPlaying = true;
            }
            else if (this.IsPlaying && m_Timeline.state != PlayState.Playing)
            {
                Application.Quit();
            }
        }
    }
}
