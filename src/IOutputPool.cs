/*
 * Hands out pooled items covariantly and clears the pool through a destroy action the caller
 * supplies.
 */
using System;

namespace Dorretix
{
    public interface IOutputPool<out T> : IPool
    {
        T GetItem();

        void Clear(Action<T> destroyAction);
    }
}
