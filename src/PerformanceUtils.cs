using System;
using System.Collections.Generic;

namespace Dorretix
{
    public static class PerformanceUtils
    {
        /// <summary>
        /// Removes the first occurrence and keeps the order of the rest, since list order is draw
        /// or call order for the callers. Returns whether anything was removed.
        /// </summary>
        public static bool RemoveElement<T>(List<T> list, T element)
        {
            int index = list.IndexOf(element);
            if (index < 0)
            {
                return false;
            }
            list.RemoveAt(index);
            return true;
        }

        public static class FastEnumConvert
        {
            public static int ToInt32<T>(T value) where T : IConvertible
            {
                return value.ToInt32(null);
            }

            public static T ToEnum<T>(int value) where T : IConvertible
            {
                return (T)Enum.ToObject(typeof(T), value);
            }
        }

        /// <summary>
        /// Compares enums by their integer value, so dictionaries keyed by enum avoid the default
        /// comparer.
        /// </summary>
        public class EnumIntEqComp<T> : IEqualityComparer<T> where T : IConvertible
        {
            public bool Equals(T x, T y)
            {
                return FastEnumConvert.ToInt32(x) == FastEnumConvert.ToInt32(y);
            }

            public int GetHashCode(T obj)
            {
                return FastEnumConvert.ToInt32(obj);
            }
        }
    }
}
