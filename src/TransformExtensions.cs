/*
 * Transform helpers that change one component of a scale, position or rotation. Because
 * localScale, localPosition and position return Vector3 copies, each helper reads the value, edits
 * one field and assigns it back, and the flip helpers negate a component instead of setting it.
 */
using UnityEngine;

namespace Dorretix
{
    public static class TransformExtensions
    {
        public static void SetLocalScaleX(this Transform t, float s)
        {
            var scale = t.localScale;
            scale.x = s;
            t.localScale = scale;
        }

        public static void SetLocalScaleY(this Transform t, float s)
        {
            var scale = t.localScale;
            scale.y = s;
            t.localScale = scale;
        }

        public static void SetLocalScaleZ(this Transform t, float s)
        {
            var scale = t.localScale;
            scale.z = s;
            t.localScale = scale;
        }

        /// <summary>
        /// Negates in place; calling twice restores the original scale.
        /// </summary>
        public static void FlipLocalScaleX(this Transform t)
        {
            var scale = t.localScale;
            scale.x *= -1.0f;
            t.localScale = scale;
        }

        public static void FlipLocalScaleY(this Transform t)
        {
            var scale = t.localScale;
            scale.y *= -1.0f;
            t.localScale = scale;
        }

        public static void FlipLocalScaleZ(this Transform t)
        {
            var scale = t.localScale;
            scale.z *= -1.0f;
            t.localScale = scale;
        }

        public static void SetLocalPositionX(this Transform t, float s)
        {
            var p = t.localPosition;
            p.x = s;
            t.localPosition = p;
        }

        public static void SetLocalPositionY(this Transform t, float s)
        {
            var p = t.localPosition;
            p.y = s;
            t.localPosition = p;
        }
        
        public static void SetLocalPositionZ(this Transform t, float s)
        {
            var p = t.localPosition;
            p.z = s;
            t.localPosition = p;
        }


        /// <summary>
        /// Sets world-space coordinates, unlike the SetLocal variants above, which work relative to
        /// the parent.
        /// </summary>
        public static void SetPositionX(this Transform t, float s)
        {
            var p = t.position;
            p.x = s;
            t.position = p;
        }

        public static void SetPositionY(this Transform t, float s)
        {
            var p = t.position;
            p.y = s;
            t.position = p;
        }

        public static void SetPositionZ(this Transform t, float s)
        {
            var p = t.position;
            p.z = s;
            t.position = p;
        }

        /// <summary>
        /// Takes x and y from pos and keeps the transform's current world z, e.g. (3, 4) on an
        /// object at z 5 moves it to (3, 4, 5).
        /// </summary>
        public static void Set2DPosition(this Transform t, Vector2 pos)
        {
            var p = new Vector3(pos.x, pos.y, t.position.z);
            t.position = p;
        }

        /// <summary>
        /// Multiplies on the right, so deg is added about the object's own z axis and builds up
        /// across calls.
        /// </summary>
        public static void Add2DRotation(this Transform t, float deg)
        {
            t.localRotation *= Quaternion.Euler(0f, 0f, deg);
        }
    }
}
