/*
 * Untyped pool contract that reports available and in-use counts and can release an item given as
 * any object.
 */
namespace Dorretix
{
    public interface IPool
    {
        int Count // Number of available object
        {
            get;
        }

        int CountUsedItems
        {
            get;
        }

        bool TryReleaseItem(object item);
    }
}
