using UnityEngine;

namespace Dorretix
{
    public static class ParticleSystemExtensions
    {
        /// <summary>
        /// withChildren is passed to both the Play and the Stop call.
        /// </summary>
        public static void StopEvenIfPaused(this ParticleSystem particles, 
            bool withChildren = true, 
            ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            // In the particle system unpause doesn't work as expected since it unpauses also to children that were
            // manually paused....
            // If we are not paused, unpausing is useless, and might cause bugs...
            // insted, we play, which will unpause already paused particles...
            // but in the end were are making the same action, restoring the state to playing format
            if (particles.isPaused)
            {
                particles.Play(withChildren);
            }
            // StopEmitting lets live particles finish. Pass StopEmittingAndClear to remove them at
            // once.
            particles.Stop(withChildren, stopBehavior);
        }
    }
}
