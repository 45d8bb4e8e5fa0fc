using System;
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;
using Dorretix;
using Object = UnityEngine.Object;

namespace Dorretix
{
	/// <summary>
	/// This class is on charge of instantiate game entities to avoid flooding the
	/// Garbage Collector with new instatiations and destructions all over the game execution.
	/// </summary>
	public class PoolManager : MonoBehaviour {

		public Transform InstancesParent;

		/// <summary>
		/// Pairs a pool with the key it was warmed under, so lookups can tell prefab pools from
		/// plain-type pools.
		/// </summary>
		struct PoolInfo {
			public PoolUID UID;
			public IPool Pool;
		}

		/// <summary>
		/// Pools are kept in a list and searched linearly by key, so lookup cost grows with the
		/// number of warmed pools.
		/// </summary>
		private List<PoolInfo> m_Pools = new List<PoolInfo>(kPoolsListInitialCapacity);
		private const int kPoolsListInitialCapacity = 32;
		private const int kInstancesLookupInitialCapacity = 128;

		#region Warm pools
		public void WarmPool<T> (T prefab, int poolSize) where T : UnityEngine.Object
		{
			WarmPoolInternal(poolSize, () => Build(prefab, InstancesParent), PoolUID.FromPrefab(prefab));
		}

		public void WarmPoolParent<T> (T prefab, int poolSize, Transform parent) where T : UnityEngine.Object
		{
			WarmPoolInternal(poolSize, () => Build(prefab, parent), PoolUID.FromPrefab(prefab));
		}

		private T Build<T> (T prefab, Transform parent) where T : UnityEngine.Object {
			return Instantiate (prefab, parent);
		}

		public void WarmPoolParent<T>(T prefab, int poolSize, Transform parent, Action<T> init) where T : UnityEngine.Object {
			Func<T> builder = () => {
				var instance = Build (prefab, parent);
				init (instance);
				return instance;
			};
			WarmPoolInternal(poolSize, builder, PoolUID.FromPrefab(prefab));
		}
		
		public void WarmPool<T> (T prefab, int poolSize, Action<T> init) where T : UnityEngine.Object
		{
			WarmPoolParent(prefab, poolSize, InstancesParent, init);
		}
				

		public void WarmPool<T>(int poolSize, Func<T> builder) where T : class {
			var uid = PoolUID.FromType(typeof(T));
			WarmPoolInternal(poolSize, builder, uid);
		}

		/// <summary>
		/// Warming is idempotent per key: if a pool for this prefab or type already exists, the new
		/// size and builder are ignored and the first pool stays.
		/// </summary>
		private void WarmPoolInternal<T>(int poolSize, Func<T> builder, PoolUID poolUID) where T : class {
			if (FindPool(poolUID) == null) {
				IPool result = new Pool<T>(builder, poolSize);
				m_Pools.Add(new PoolInfo { UID = poolUID, Pool = result });
			}
		}

		#endregion

		#region Pool mgmt

		private void Update() {
		}
		#endregion

		#region Acquire / release

		/// <summary>
		/// Returns an instance of the prefab. If a warm pool buffer exists for that prefab
		/// in the buffer list, returns an instance extracted from it. If no buffer is
		/// associated to the received prefab, returns null.
		/// </summary>
		/// <returns>An instance of the prefab.</returns>
		public T AcquireInstance<T>(T prefab) where T : Object {
			// The key is the prefab object itself, so only the exact prefab reference used to warm
			// the pool finds it.
			var uid = PoolUID.FromPrefab(prefab);
			// Returns null both when no pool was warmed and when the pool's item type does not
			// match T.
			var pool = FindOutputPool<T>(uid);
			if (pool == null) {
				return null;
			}
			return pool.GetItem();
		}

		/// <summary>
		/// Plain objects are keyed by the static type T, so a pool warmed as a base type is not
		/// found when asking for a derived type.
		/// </summary>
		public T AcquireElement<T>() where T : class {
			var pool = FindOutputPool<T>(PoolUID.FromType(typeof(T)));
			if (pool == null) {
				return null;
			}
			return pool.GetItem();
		}

		/// <summary>
		/// Releases an instance, inserting it into the associated buffer. 
		/// </summary>
		public void ReleaseInstance(Object instance)
		{
			// Each prefab pool is offered the instance in order and the first one that accepts it
			// keeps it; instances that no pool accepts are dropped silently.
			for (var i = 0; i < m_Pools.Count; ++i) {
				var poolInfo = m_Pools[i];
				if (poolInfo.UID.IsPrefab && m_Pools[i].Pool.TryReleaseItem(instance)) {
					return;
				}
			}
			// Not found
			// => Do nothing
		}

		public void ReleaseElement<T>(T instance) where T : class {
			// When no pool exists for T, the release does nothing and the instance is left to the
			// garbage collector.
			FindInputPool<T>()?.ReleaseItem(instance);
		}

		#endregion // Acquire && Release instances

		#region Destroy
		/// <summary>
		/// Destories all instances registered on the prefab's pool and clears
		/// the buffer.
		/// </summary>
		public void ClearPool<T>(T prefab, Action<T> destroy) where T : UnityEngine.Object
		{
			var pool = FindOutputPool<T>(PoolUID.FromPrefab(prefab));
			if (pool != null) {
				// The destroy callback runs for each pooled instance before the pool is removed
				// from the list.
				pool.Clear (destroy);
				Remove(pool);
			}
		}

		public void ClearElementPool<T>() where T : class {
			var pool = FindOutputPool<T>(PoolUID.FromType(typeof(T)));
			if (pool != null) {
				// Plain objects need no teardown, so the pool is cleared with an empty callback.
				pool.Clear(instance => { });
				Remove(pool);
			}
		}
		#endregion

		#region Debug
		[Conditional("DORRETIX_NOT_FINAL")]
		private void DebugMessage (Object prefab, string message)
		{
		}
		#endregion

		private IPool FindPool(PoolUID poolUID) {
			for (var i = 0; i < m_Pools.Count; i++) {
				var poolInfo = m_Pools[i];
				// Prefab keys and type keys never compare equal, so a prefab and a type cannot
				// collide on one pool.
				if (poolInfo.UID.Equals(poolUID)) {
					return m_Pools[i].Pool;
				}
			}
			return null;
		}

		private IInputPool<T> FindInputPool<T>() where T : class {
			return FindPool(PoolUID.FromType(typeof(T))) as IInputPool<T>;
		}

		private IOutputPool<T> FindOutputPool<T>(PoolUID poolUID)
		{
			return FindPool(poolUID) as IOutputPool<T>;
		}

		/// <summary>
		/// Removal matches by pool reference, not by key, and removes only the first match.
		/// </summary>
		private void Remove(IPool pool) {
			for (var i = 0; i < m_Pools.Count; ++i) {
				if (m_Pools[i].Pool == pool) {
					m_Pools.RemoveAt(i);
					return;
				}
			}
		}
	}
}
