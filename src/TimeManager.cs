/*
 * Copies Unity's scaled and unscaled time values into Utils fields each Update, so other code can
 * read them from Utils.
 */
using UnityEngine;

namespace Dorretix
{
    public class TimeManager : MonoBehaviour
    {
        protected void Update()
        {
            Utils.DeltaTime = Time.deltaTime;
            Utils.UnscaledDeltaTime = Time.unscaledDeltaTime;
            Utils.Time = Time.time;
            Utils.UnscaledTime = Time.unscaledTime;
        }
    }
}
