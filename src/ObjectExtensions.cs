/*
 * Copies an object by a JsonUtility round trip, deserializing it as the source's runtime type.
 */
using UnityEngine;

namespace Dorretix
{
    public static class ObjectExtensions
    {
        public static T CloneJson<T>(this T source)
        {
            return (T)JsonUtility.FromJson(JsonUtility.ToJson(source), source.GetType());
        }
    }
}
