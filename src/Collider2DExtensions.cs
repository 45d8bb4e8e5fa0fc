/*
 * Approximate circle-versus-collider tests in world space for circle, box and polygon colliders:
 * how much of a collider a circle covers, whether it covers it fully, and whether they touch. Each
 * general Collider2D overload dispatches on the concrete type and answers 0 or false for any other
 * type. Circles are measured from their world bounds, while boxes and polygons are sampled at
 * their transformed corners or vertices, except the box intersection test, which uses the
 * axis-aligned world bounds.
 */
using UnityEngine;

namespace Dorretix
{
    public static class Collider2DExtensions
    {
        public static float GetPercentageCoveredByCircle(this Collider2D collider, Vector3 center, float radius)
        {
            if (collider is CircleCollider2D)
            {
                return GetPercentageCoveredByCircle(collider as CircleCollider2D, center, radius);
            }
            else if (collider is BoxCollider2D)
            {
                return GetPercentageCoveredByCircle(collider as BoxCollider2D, center, radius);
            }
            else if (collider is PolygonCollider2D)
            {
                return GetPercentageCoveredByCircle(collider as PolygonCollider2D, center, radius);
            }

            return 0.0f;

        }


        public static float GetPercentageCoveredByCircle(this CircleCollider2D circleCollider, Vector3 center, float radius)
        {
            Vector3 circleColliderCenter = circleCollider.bounds.center;
            // The bounds are in world space, so their extent is the radius scaled by the transform.
            float colliderRadius = circleCollider.bounds.extents.x;

            float dx = center.x - circleColliderCenter.x;
            float dy = center.y - circleColliderCenter.y;

            // centerDist may be negative when the collider is larger; it is only used squared.
            float centerDist = radius - colliderRadius;
            float maxDist = radius + colliderRadius;

            float sqDist = dx * dx + dy * dy;

            // A circle smaller than the collider covers at most its own share of the collider's area.
            float maxCoverage = Mathf.Min(1.0f, (radius * radius) / (colliderRadius * colliderRadius));

            // The squared test reads as distance <= |radius - collider radius|: either circle lies
            // wholly inside the other.
            if (sqDist <= (centerDist * centerDist))
            {
                return maxCoverage;
            }
            else if (sqDist > (maxDist * maxDist))
            {
                return 0.0f;
            }

            // get r1 as the bigger of the two radii
            float r1 = radius;
            float r2 = colliderRadius;

            // The falloff width is twice the smaller radius, so r2 must hold the smaller one.
            if (r2 > r1)
            {
                r1 = colliderRadius;
                r2 = radius;
            }

            // Falls linearly from maxCoverage at distance r1 - r2 to 0 at r1 + r2. With a circle of
            // radius 2, a collider of radius 1 and distance 1.5, this gives 1 - 0.5 / 2 = 0.75.
            return maxCoverage * Mathf.Clamp01(1.0f - ((Mathf.Sqrt(sqDist) - (r1 - r2)) / (2 * r2)));
        }

        /// <summary>
        /// Returns the share of the box's four corners strictly inside the circle, so only 0, 0.25,
        /// 0.5, 0.75 or 1. TransformPoint applies the transform's position, rotation and scale
        /// after the collider offset is added to each local corner.
        /// </summary>
        public static float GetPercentageCoveredByCircle(this BoxCollider2D boxCollider, Vector3 center, float radius)
        {
            Vector2 o = boxCollider.offset;
            Vector2 halfSz = boxCollider.size * 0.5f;

            Transform t = boxCollider.transform;

            Vector3 topLeft = t.TransformPoint(new Vector2(-halfSz.x, -halfSz.y) + o);
            Vector3 topRight = t.TransformPoint(new Vector2(halfSz.x, -halfSz.y) + o);
            Vector3 botRight = t.TransformPoint(new Vector2(halfSz.x, halfSz.y) + o);
            Vector3 botLeft = t.TransformPoint(new Vector2(-halfSz.x, halfSz.y) + o);

            
            float rSq = radius * radius;

            // Starting from 0.0f makes the sum a float, so dividing by 4 does not truncate: two
            // corners inside give 0.5.
            return (0.0f +
                (Vector3.SqrMagnitude(center - topLeft) < rSq ? 1 : 0) +
                (Vector3.SqrMagnitude(center - topRight) < rSq ? 1 : 0) +
                (Vector3.SqrMagnitude(center - botRight) < rSq ? 1 : 0) +
                (Vector3.SqrMagnitude(center - botLeft) < rSq ? 1 : 0))
                / 4;
        }

        /// <summary>
        /// Returns the share of polygon vertices strictly inside the circle, e.g. 3 of 6 gives 0.5.
        /// With no points the division is 0 by 0 and yields NaN.
        /// </summary>
        public static float GetPercentageCoveredByCircle(this PolygonCollider2D polygonCollider, Vector3 center, float radius)
        {
            Vector2[] points = polygonCollider.points;
            float result = 0.0f;

            for (int i = 0; i < points.Length; ++i)
            {
                // Adds the collider offset in local space before TransformPoint, matching the box
                // corners.
                Vector3 p = polygonCollider.transform.TransformPoint(points[i] + polygonCollider.offset);
                if (Vector3.SqrMagnitude(center - p) < radius * radius)
                {
                    result++;
                }
            }

            return result / points.Length;
        }


        public static bool IsFullyCoveredByCircle(this Collider2D collider, Vector3 center, float radius)
        {
            if (collider is CircleCollider2D)
            {
                return (collider as CircleCollider2D).IsFullyCoveredByCircle(center, radius);
            }
            else if (collider is BoxCollider2D)
            {
                return (collider as BoxCollider2D).IsFullyCoveredByCircle(center, radius);
            }
            else if (collider is PolygonCollider2D)
            {
                return (collider as PolygonCollider2D).IsFullyCoveredByCircle(center, radius);
            }

            return false;

        }


        /// <summary>
        /// Full coverage needs the collider to fit: with radius 3 and collider radius 1, the
        /// centers may be at most 2 apart.
        /// </summary>
        public static bool IsFullyCoveredByCircle(this CircleCollider2D circleCollider, Vector3 center, float radius)
        {
            // The world-space radius, scaled by the transform.
            float colliderRadius = circleCollider.bounds.extents.x;

            // Returning early also keeps centerDist non-negative, so comparing squares below is
            // the same as comparing distances.
            if (colliderRadius > radius)
            {
                return false;
            }


            Vector3 circleColliderCenter = circleCollider.bounds.center;

            float dx = center.x - circleColliderCenter.x;
            float dy = center.y - circleColliderCenter.y;

            float centerDist = radius - colliderRadius;


            return dx * dx + dy * dy <= centerDist * centerDist;
        }

        /// <summary>
        /// A circle is convex, so having all four corners inside means the whole box is inside. The
        /// test is strict, so a corner exactly on the circle fails.
        /// </summary>
        public static bool IsFullyCoveredByCircle(this BoxCollider2D boxCollider, Vector3 center, float radius)
        {
            Vector2 o = boxCollider.offset;
            Vector2 halfSz = boxCollider.size * 0.5f;

            Transform t = boxCollider.transform;

            Vector3 topLeft = t.TransformPoint(new Vector2(-halfSz.x, -halfSz.y) + o);
            Vector3 topRight = t.TransformPoint(new Vector2(halfSz.x, -halfSz.y) + o);
            Vector3 botRight = t.TransformPoint(new Vector2(halfSz.x, halfSz.y) + o);
            Vector3 botLeft = t.TransformPoint(new Vector2(-halfSz.x, halfSz.y) + o);


            float rSq = radius * radius;

            return (Vector3.SqrMagnitude(center - topLeft) < rSq) &&
                (Vector3.SqrMagnitude(center - topRight) < rSq) &&
                (Vector3.SqrMagnitude(center - botRight) < rSq) &&
                (Vector3.SqrMagnitude(center - botLeft) < rSq);
        }

        /// <summary>
        /// The polygon lies within the convex hull of its vertices, so all vertices inside means
        /// all of it is inside. Here a vertex exactly on the circle still passes, and an empty
        /// point list returns true.
        /// </summary>
        public static bool IsFullyCoveredByCircle(this PolygonCollider2D polygonCollider, Vector3 center, float radius)
        {
            Vector2[] points = polygonCollider.points;
            

            for (int i = 0; i < points.Length; ++i)
            {
                Vector3 p = polygonCollider.transform.TransformPoint(points[i] + polygonCollider.offset);
                if (Vector3.SqrMagnitude(center - p) > radius * radius)
                {
                    return false;
                }
            }

            return true;
        }


        public static bool IntersectsWithCircle(this Collider2D collider, Vector3 center, float radius)
        {
            if (collider is CircleCollider2D)
            {
                return (collider as CircleCollider2D).IntersectsWithCircle(center, radius);
            }
            else if (collider is BoxCollider2D)
            {
                return (collider as BoxCollider2D).IntersectsWithCircle(center, radius);
            }
            else if (collider is PolygonCollider2D)
            {
                return (collider as PolygonCollider2D).IntersectsWithCircle(center, radius);
            }

            return false;
        }

        public static bool IntersectsWithCircle(this CircleCollider2D circleCollider, Vector3 center, float radius)
        {
            Vector3 circleColliderCenter = circleCollider.bounds.center;

            // The bounds' extent is the collider's radius in world space.
            float maxDist = radius + circleCollider.bounds.extents.x;
            // Strict, so circles that merely touch do not count.
            return Vector3.SqrMagnitude(center - circleColliderCenter) < maxDist * maxDist;

        }

        /// <summary>
        /// Clamps the circle center into the collider's world axis-aligned bounds to find the
        /// nearest point, then checks its distance: with bounds from (0, 0) of size (2, 2) and
        /// center (3, 1), the nearest point is (2, 1) and any radius above 1 intersects. A rotated
        /// box is tested by its enclosing bounds.
        /// </summary>
        public static bool IntersectsWithCircle(this BoxCollider2D box, Vector3 center, float radius)
        {
            float x0 = box.bounds.min.x;
            float y0 = box.bounds.min.y;

            float cx = center.x - Mathf.Max(x0, Mathf.Min(center.x, x0 + box.bounds.size.x));
            float cy = center.y - Mathf.Max(y0, Mathf.Min(center.y, y0 + box.bounds.size.y));


            return cx * cx + cy * cy < radius * radius;
        }

        /// <summary>
        /// Only vertices are tested: true once any one is strictly inside the circle, so a circle
        /// that crosses an edge without containing a vertex returns false.
        /// </summary>
        public static bool IntersectsWithCircle(this PolygonCollider2D polygonCollider, Vector3 center, float radius)
        {
            Vector2[] points = polygonCollider.points;
          
            for (int i = 0; i < points.Length; ++i)
            {
                Vector3 p = polygonCollider.transform.TransformPoint(points[i] + polygonCollider.offset);
                if (Vector3.SqrMagnitude(center - p) < radius * radius)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
