/*
 * Checks the pooling layer: PoolManager builds copies of a prefab in advance, hands them out,
 * takes them back and destroys them, keyed by the exact prefab object, and also pools plain C#
 * objects by type. EnemyPoolResources is a PoolResources component with one SpriteRenderer loader;
 * NewResources fills it in while inactive so warming happens when it wakes, and destroying the
 * component clears the pool unless the application is quitting or the loader was cleared first.
 * GraphicUtils property blocks come from the same manager's pool.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Dorretix.Tests
{
    public class EnemyPoolResources : PoolResources
    {
        /// <summary>
        /// Filled in by NewResources before the object wakes: Prefab and PoolSize say what to warm.
        /// </summary>
        public PoolResourceLoader<SpriteRenderer> Enemies = new PoolResourceLoader<SpriteRenderer>();

        public EnemyPoolResources()
        {
            // Registering in the constructor puts the loader in m_Loaders before Awake, so the
            // base class finds it when it warms its pools.
            m_Loaders.Add(Enemies);
        }
    }

    public class PoolTests : SceneTest
    {
        private readonly PoolManager m_Pools;
        private readonly SpriteRenderer m_Prefab;

        public PoolTests()
        {
            var manager = new GameObject("Manager");
            m_Pools = manager.AddComponent<PoolManager>();
            // Default parent for pooled instances when no other parent is given.
            m_Pools.InstancesParent = new GameObject("Instances").transform;
            manager.AddComponent<DorretixManager>();
            m_Prefab = NewInactive("Enemy").AddComponent<SpriteRenderer>();
        }

        [Fact]
        public void WarmsAcquiresReleasesAndClearsPools()
        {
            var built = new List<SpriteRenderer>();
            // The callback runs once per instance built, both while warming and when acquisition
            // has to grow the pool: the third acquire after warming two builds one more.
            m_Pools.WarmPool(m_Prefab, 2, instance => built.Add(instance));
            Assert.Equal(2, built.Count);

            var first = m_Pools.AcquireInstance(m_Prefab);
            var second = m_Pools.AcquireInstance(m_Prefab);
            var third = m_Pools.AcquireInstance(m_Prefab);
            Assert.Equal(3, built.Count);
            Assert.NotSame(m_Prefab, first);
            Assert.Same(m_Pools.InstancesParent, first.transform.parent);
            Assert.NotSame(first, second);
            // A released instance is the next one handed out for its prefab.
            m_Pools.ReleaseInstance(second);
            Assert.Same(second, m_Pools.AcquireInstance(m_Prefab));

            var destroyed = new List<SpriteRenderer>();
            // ClearPool destroys every instance it built, including ones still handed out, calling
            // the callback for each in build order; afterwards the prefab has no pool and
            // AcquireInstance returns null.
            m_Pools.ClearPool(m_Prefab, instance => destroyed.Add(instance));
            Assert.Equal(built, destroyed);
            Assert.Null(m_Pools.AcquireInstance(m_Prefab));

            // Element pools hold plain objects by type: the factory builds one List<int>, which
            // comes back after release, and ClearElementPool removes the pool.
            m_Pools.WarmPool(1, () => new List<int>());
            var list = m_Pools.AcquireElement<List<int>>();
            m_Pools.ReleaseElement(list);
            Assert.Same(list, m_Pools.AcquireElement<List<int>>());
            m_Pools.ClearElementPool<List<int>>();
            Assert.Null(m_Pools.AcquireElement<List<int>>());
        }

        [Fact]
        public void InstancesGoBackOnlyToThePoolThatHandedThemOut()
        {
            var other = NewInactive("Other").AddComponent<SpriteRenderer>();
            var parent = new GameObject("Parent").transform;
            // WarmPoolParent puts this prefab's instances under the given parent instead of
            // InstancesParent.
            m_Pools.WarmPoolParent(m_Prefab, 1, parent);
            m_Pools.WarmPool(other, 1);
            var enemy = m_Pools.AcquireInstance(m_Prefab);
            var otherInstance = m_Pools.AcquireInstance(other);
            Assert.Same(parent, enemy.transform.parent);

            // After release the enemy is not handed out for the other prefab, which builds a new
            // instance, but comes back on the next request for its own prefab.
            m_Pools.ReleaseInstance(enemy);
            var secondOther = m_Pools.AcquireInstance(other);
            Assert.NotSame(enemy, secondOther);
            Assert.NotSame(otherInstance, secondOther);
            Assert.Same(enemy, m_Pools.AcquireInstance(m_Prefab));
        }

        [Fact]
        public void OnlyTheExactWarmedPrefabFindsAPoolAndTheFirstWarmStays()
        {
            Assert.Null(m_Pools.AcquireInstance(m_Prefab));

            int firstBuilds = 0;
            int secondBuilds = 0;
            m_Pools.WarmPool(m_Prefab, 1, instance => firstBuilds++);
            // A second warm of the same prefab does nothing, even with a larger size; a lookalike
            // with the same name and components still finds no pool.
            m_Pools.WarmPool(m_Prefab, 3, instance => secondBuilds++);
            Assert.Equal(1, firstBuilds);
            Assert.Equal(0, secondBuilds);

            var lookalike = NewInactive("Enemy").AddComponent<SpriteRenderer>();
            Assert.Null(m_Pools.AcquireInstance(lookalike));
        }

        /// <summary>
        /// Inactive while Prefab and PoolSize are set, so warming on activation uses them.
        /// </summary>
        private EnemyPoolResources NewResources(int poolSize)
        {
            var resources = NewInactive("Resources").AddComponent<EnemyPoolResources>();
            resources.Enemies.Prefab = m_Prefab;
            resources.Enemies.PoolSize = poolSize;
            resources.gameObject.SetActive(true);
            return resources;
        }

        [Fact]
        public void PoolResourcesWarmOnAwakeAndClearOnDestroy()
        {
            var resources = NewResources(1);
            var enemy = m_Pools.AcquireInstance(m_Prefab);
            // Instances warmed by the resources component are parented under it.
            Assert.Same(resources.transform, enemy.transform.parent);

            // Destroying the component destroys its instances, which then compare equal to null
            // through Unity's overloaded ==, and removes the pool.
            Object.Destroy(resources.gameObject);
            Assert.True(enemy == null);
            Assert.Null(m_Pools.AcquireInstance(m_Prefab));
        }

        [Fact]
        public void PoolResourcesLeavePoolsAfterQuitOrClear()
        {
            var quitting = NewResources(1);
            // Destroying while quitting leaves the pool intact, as does destroying after the
            // loader's Clear.
            Application.Quit();
            Object.Destroy(quitting.gameObject);
            Assert.NotNull(m_Pools.AcquireInstance(m_Prefab));

            var cleared = NewResources(1);
            cleared.Enemies.Clear();
            Object.Destroy(cleared.gameObject);
            Assert.NotNull(m_Pools.AcquireInstance(m_Prefab));
        }

        [Fact]
        public void PropertyBlocksComeFromTheManagersPool()
        {
            var block = GraphicUtils.GetMaterialPropertyBlock();
            Assert.NotNull(block);
            GraphicUtils.ReleaseMaterialPropertyBlock(block);
            // Releasing a block returns it to the pool, so the next request hands out the same
            // object.
            Assert.Same(block, GraphicUtils.GetMaterialPropertyBlock());
        }
    }
}
