using UnityEngine;

namespace Dorretix
{
    /// <summary>
    /// The scene's manager: publishes the PoolManager on its GameObject and warms the pools the
    /// shared helpers draw from. It must wake before the components that use them.
    /// </summary>
    public class DorretixManager : MonoBehaviour
    {
        private const int kMaterialPropertyBlockPoolSize = 16;

        public static PoolManager PoolManager { get; private set; }

        protected void Awake()
        {
            PoolManager = GetComponent<PoolManager>();
            PoolManager.WarmPool(kMaterialPropertyBlockPoolSize, () => new MaterialPropertyBlock());
        }
    }
}
