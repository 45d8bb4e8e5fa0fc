/*
 * Keeps reusable items of one reference type: GetItem hands an item out and records it as used,
 * and ReleaseItem or TryReleaseItem puts it back on the available stack. Every item ever built
 * stays in m_BuiltItems so that Clear can destroy it.
 */
using System;
using System.Collections.Generic;

namespace Dorretix
{
    /// <summary>
    /// Builds poolSize items up front and builds more on demand when every item is in use.
    /// </summary>
    public class Pool<T> : IInputPool<T>, IOutputPool<T> where T : class
    {
        private readonly Func<T> m_Builder;
        private readonly List<T> m_BuiltItems;
        private readonly Stack<T> m_AvailableItems;
        private readonly List<T> m_UsedItems;

        public Pool(Func<T> builder, int poolSize)
        {
            m_Builder = builder;
            m_BuiltItems = new List<T>(poolSize);
            m_AvailableItems = new Stack<T>(poolSize);
            m_UsedItems = new List<T>(poolSize);
            for (int i = 0; i < poolSize; i++)
            {
                m_AvailableItems.Push(Build());
            }
        }

        public int Count => m_AvailableItems.Count;

        public int CountUsedItems => m_UsedItems.Count;

        public T GetItem()
        {
            // An empty stack builds a new item rather than failing; with poolSize 2, a third
            // GetItem before any release builds a third.
            T item = m_AvailableItems.Count > 0 ? m_AvailableItems.Pop() : Build();
            m_UsedItems.Add(item);
            return item;
        }

        /// <summary>
        /// Only items this pool handed out are taken back; anything else is ignored.
        /// </summary>
        public void ReleaseItem(T item)
        {
            TryReleaseItem(item);
        }

        public bool TryReleaseItem(object item)
        {
            // The removal from m_UsedItems is the check, so an item that was not handed out, or
            // was already released, is never pushed twice.
            if (item is T typedItem && PerformanceUtils.RemoveElement(m_UsedItems, typedItem))
            {
                m_AvailableItems.Push(typedItem);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Items still in use are destroyed too, and later GetItem calls build new ones.
        /// </summary>
        public void Clear(Action<T> destroyAction)
        {
            for (int i = 0; i < m_BuiltItems.Count; i++)
            {
                destroyAction(m_BuiltItems[i]);
            }
            m_BuiltItems.Clear();
            m_AvailableItems.Clear();
            m_UsedItems.Clear();
        }

        private T Build()
        {
            T item = m_Builder();
            m_BuiltItems.Add(item);
            return item;
        }
    }
}
