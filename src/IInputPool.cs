/*
 * Takes items back into a pool; the in parameter lets it accept subtypes of T.
 */
namespace Dorretix
{
    public interface IInputPool<in T> : IPool
    {
        void ReleaseItem(T item);
    }
}
