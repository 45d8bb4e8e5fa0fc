/*
 * Extension helpers on GameObject fetch a component or add one when it is absent, by generic type
 * or by System.Type, and test the object's layer against a LayerMask.
 */
using UnityEngine;

namespace Dorretix
{
    public static class GameObjectExtensions
    {
        public static T GetOrAddComponent<T>(this GameObject owner) where T : MonoBehaviour
        {
            T result = owner.GetComponent<T>();
            if (result == null)
            {
                result = owner.AddComponent<T>();
            }

            return result;
        }

        public static Component GetOrAddComponent(this GameObject owner, System.Type type)
        {
            Component result = owner.GetComponent(type);
            if (result == null)
            {
                result = owner.AddComponent(type);
            }

            return result;
        }

        public static bool IsInLayerMask(this GameObject obj, LayerMask mask)
        {
            // Each bit of the mask stands for one layer; layer 3, for example, tests bit value 8.
            return (mask.value & (1 << obj.layer)) != 0;
        }
    }
}
