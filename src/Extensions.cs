/*
 * Small extension helpers: cyclic stepping and fast integer conversion for enums, 2D rotation and
 * range checks for vectors, random or matched signs for numbers, and color alpha replacement.
 * Every method returns a new value and leaves its input unchanged.
 */
using UnityEngine;

namespace Dorretix
{
    public static class EnumExtensions
    {
        /// <summary>
        /// Steps through Enum.GetValues, which lists values in ascending unsigned order, and wraps
        /// past the end: for A, B, C, C.Next() is A. A value with no defined member has index -1
        /// and yields the first member.
        /// </summary>
        public static T Next<T>(this T src) where T : struct
        {
            if (!typeof(T).IsEnum)
            {
                throw new System.ArgumentException(string.Format("Argument {0} is not an Enum", typeof(T).FullName));
            }

            T[] arr = (T[])System.Enum.GetValues(src.GetType());
            int index = System.Array.IndexOf<T>(arr, src) + 1;
            return (arr.Length == index) ? arr[0] : arr[index];
        }

        /// <summary>
        /// Wraps the other way, so A.Previous() is C; an undefined value gives index -2 and yields
        /// the last member.
        /// </summary>
        public static T Previous<T>(this T src) where T : struct
        {
            if (!typeof(T).IsEnum)
            {
                throw new System.ArgumentException(string.Format("Argument {0} is not an Enum", typeof(T).FullName));
            }

            T[] arr = (T[])System.Enum.GetValues(src.GetType());
            int index = System.Array.IndexOf<T>(arr, src) - 1;

            return index >= 0 ? arr[index] : arr[arr.Length-1];
        }


        /// <summary>
        /// Delegates to PerformanceUtils.FastEnumConvert in both directions.
        /// </summary>
        public static int ToInt<T>(this T enumValue) where T : System.IConvertible
        {
            return PerformanceUtils.FastEnumConvert.ToInt32(enumValue);
        }

        public static T ToEnum<T>(this int value) where T : System.IConvertible
        {
            return PerformanceUtils.FastEnumConvert.ToEnum<T>(value);
        }
    }

    public static class Vector3Extension
    {
        public static Vector3 Abs(this Vector3 v)
        {
            v.x = Mathf.Abs(v.x);
            v.y = Mathf.Abs(v.y);
            v.z = Mathf.Abs(v.z);
            return v;
        }

        /// <summary>
        /// Positive degrees turn counterclockwise in the xy plane and z is kept: (1, 0, 0) by 90
        /// gives about (0, 1, 0).
        /// </summary>
        public static Vector3 Rotate2D(this Vector3 v, float degrees)
        {
            float s = Mathf.Sin(degrees * Mathf.Deg2Rad);
            float c = Mathf.Cos(degrees * Mathf.Deg2Rad);

            float _X = v.x;
            float _Y = v.y;

            v.x = (c * _X) - (s * _Y);
            v.y = (s * _X) + (c * _Y);

            return v;
        }

        public static Vector3 XFlipped(this Vector3 v)
        {
            return new Vector3(-v.x, v.y, v.z);
        }

        /// <summary>
        /// Treats x as the inclusive minimum and y as the inclusive maximum; z is ignored.
        /// </summary>
        public static bool IsInRange(this Vector3 v, float value)
        {
            return value >= v.x && value <= v.y;
        }
    }

    public static class SignExtensions
    {
        /// <summary>
        /// Random.value lies in [0, 1], so each sign comes out about half the time.
        /// </summary>
        public static int WithRandomSign(this int value)
        {
            return (Random.value < 0.5f) ? value : -value;
        }

        public static float WithRandomSign(this float value)
        {
            return (Random.value < 0.5f) ? value : -value;
        }

        /// <summary>
        /// returns |value| if sign is positive or - |value| if sign is negative
        /// </summary>
        public static float WithSign(this float value, float sign)
        {
            // Keeps value when signs match and negates it otherwise: -3 with sign 2 gives 3, and 3
            // with sign -1 gives -3. Mathf.Sign treats 0 as positive.
            return (Mathf.Sign(value) == Mathf.Sign(sign)) ? value : value * -1.0f;
        }
    }

    public static class Vector2Extension
    {
        public static Vector2 Rotate(this Vector2 v, float degrees)
        {
            float s = Mathf.Sin(degrees * Mathf.Deg2Rad);
            float c = Mathf.Cos(degrees * Mathf.Deg2Rad);

            float _X = v.x;
            float _Y = v.y;

            v.x = (c * _X) - (s * _Y);
            v.y = (s * _X) + (c * _Y);

            return v;
        }

        /// <summary>
        /// The float Random.Range includes both ends, with x as min and y as max.
        /// </summary>
        public static float RandomInRange(this Vector2 v)
        {
            return Random.Range(v.x, v.y);
        }

        public static bool IsInRange(this Vector2 v, float value)
        {
            return value >= v.x && value <= v.y;
        }

        public static Vector2 XFlipped(this Vector2 v)
        {
            return new Vector2(-v.x, v.y);
        }

        public static Vector2 YFlipped(this Vector2 v)
        {
            return new Vector2(v.x, -v.y);
        }
    }


    public static class ColorExtensions
    {
        public static Color WithAlpha(this Color originalColor, float alpha)
        {
            Color col = originalColor;
            col.a = alpha;
            return col;
        }
    }
}
