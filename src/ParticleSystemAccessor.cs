using UnityEngine;

namespace Dorretix
{
    /// <summary>
    /// Gives access to a particle system and its renderer, which Unity keeps on the same object.
    /// </summary>
    public class ParticleSystemAccessor : MonoBehaviour
    {
        public ParticleSystem System { get; private set; }
        public ParticleSystemRenderer Renderer { get; private set; }

        protected void Awake()
        {
            System = GetComponent<ParticleSystem>();
            Renderer = GetComponent<ParticleSystemRenderer>();
        }
    }
}
