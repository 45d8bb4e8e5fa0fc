/*
 * Each Update copies at most eight current touches into a fixed array. Readers should use only
 * Touches[0] to Touches[TouchCount - 1], because later entries keep values from earlier frames.
 */
using UnityEngine;


namespace Dorretix
{
    public class TouchInputHelper : MonoBehaviour
    {
        public Touch[] Touches { get; } = new Touch[8];
        public int TouchCount { get; private set; }

        protected void Update()
        {
            UpdateTouches();
        }
        private void UpdateTouches()
        {
            // Touches beyond the array's eight slots are dropped.
            TouchCount = Mathf.Min(Touches.Length,Input.touchCount);
            for (int i = 0; i < TouchCount; i++)
            {
                Touches[i] = Input.GetTouch(i);
            }

        }
    }
}
