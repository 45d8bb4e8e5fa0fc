/*
 * Warms prefab pools on the shared PoolManager when a PoolResources component awakes, and clears
 * those pools when the component is destroyed. Each loader pairs a prefab with a size. It picks
 * the PoolManager call according to whether a create or release callback was passed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dorretix
{
	[System.Serializable]
	public abstract class BasePoolResourceLoader
	{
		public abstract void Load (Transform root);
		public abstract void Unload ();
		public abstract void Clear ();
	}

	[System.Serializable]
	public class PoolResourceLoader<T> : BasePoolResourceLoader where T : Component {
		public T Prefab;
		public int PoolSize;
		private System.Action<T> m_OnCreateInstance;
		private System.Action<T> m_OnReleaseInstance;

		public PoolResourceLoader(System.Action<T> onCreateInstance = null, System.Action<T> onReleaseInstance = null) {
			m_OnCreateInstance = onCreateInstance;
			m_OnReleaseInstance = onReleaseInstance;
		}

		public override void Load (Transform root)
		{
			// Nothing happens for a size of zero or less, or when there is no prefab. Instances
			// are parented under root.
			if (PoolSize > 0 && Prefab != null) {
				if (m_OnCreateInstance == null) {
					DorretixManager.PoolManager.WarmPoolParent (Prefab, PoolSize, root);
				} else {
					DorretixManager.PoolManager.WarmPoolParent (Prefab, PoolSize, root, m_OnCreateInstance);
				}
			}
		}
		
		public override void Unload ()
		{
			if (PoolSize > 0 && Prefab != null) {
				if (m_OnReleaseInstance == null) {
					// Without a release callback, each pooled instance's GameObject is destroyed.
					DorretixManager.PoolManager.ClearPool (Prefab, DestroyInstance);
				} else {
					DorretixManager.PoolManager.ClearPool (Prefab, m_OnReleaseInstance);
				}
			}
		}

		public virtual void DestroyInstance (T instance)
		{
			Object.Destroy (instance.gameObject);
		}
		
		[System.Diagnostics.Conditional ("DORRETIX_NOT_FINAL")]
		private void DebugMessage (Component instance, string message)
		{
		}

		/// <summary>
		/// After Clear, both Load and Unload do nothing.
		/// </summary>
		public override void Clear ()
		{
			Prefab = null; // Prefab RESET
			PoolSize = 0; // Size RESET
		}
	}

	public class PoolResources : MonoBehaviour
	{
		/// <summary>
		/// Starts empty; only loaders present when Awake runs are warmed.
		/// </summary>
		protected List<BasePoolResourceLoader> m_Loaders = new List<BasePoolResourceLoader> ();
		private bool m_ResourcesLoaded;

		protected void Awake ()
		{
			var rootTransform = transform;
			for (int i = 0; i < m_Loaders.Count; i++) {
				m_Loaders[i].Load(rootTransform);
			}
			m_ResourcesLoaded = true;
		}

		private void OnDestroy ()
		{
			if (m_ResourcesLoaded) {
				for (int i = 0; i < m_Loaders.Count; i++) {
					m_Loaders[i].Unload();
				}
			}
			m_ResourcesLoaded = false;
		}

		/// <summary>
		/// Clearing the flag here makes OnDestroy skip unloading once the application is quitting.
		/// </summary>
		private void OnApplicationQuit ()
		{
			m_ResourcesLoaded = false;
		}
	}
}
