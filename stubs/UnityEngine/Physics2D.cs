// Stand-in for Unity's 2D physics types (Collider2D, CircleCollider2D, BoxCollider2D,
// PolygonCollider2D, Rigidbody2D). Nothing is simulated: each frame, trigger colliders get
// OnTriggerEnter2D and OnTriggerExit2D when another collider's world bounds start or stop
// overlapping theirs. Not Unity's code; written from what the project calls.
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        private static readonly HashSet<(Collider2D trigger, Collider2D other)> s_Touching = new HashSet<(Collider2D, Collider2D)>();

        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        public Bounds bounds => GetBounds();

        internal abstract Bounds GetBounds();

        // The world-space box around the given local points.
        internal Bounds GetBounds(IEnumerable<Vector2> outline)
        {
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue);
            Vector3 max = new Vector3(float.MinValue, float.MinValue);
            foreach (Vector2 point in outline)
            {
                Vector3 world = transform.TransformPoint(point + offset);
                min = new Vector3(Mathf.Min(min.x, world.x), Mathf.Min(min.y, world.y), transform.position.z);
                max = new Vector3(Mathf.Max(max.x, world.x), Mathf.Max(max.y, world.y), transform.position.z);
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }

        // Unity's 2D physics ignores depth, so only x and y are compared.
        private static bool Overlap2D(Bounds a, Bounds b) =>
            a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y;

        /// <summary>
        /// Unlike Unity, no Rigidbody2D is needed for a pair to count, no OnTriggerStay2D is sent,
        /// and only the trigger's own GameObject hears of the pair, whereas Unity also tells the
        /// other collider's GameObject.
        /// </summary>
        internal static void SendTriggerMessages()
        {
            var colliders = new List<Collider2D>();
            foreach (var component in Component.s_All)
            {
                if (component is Collider2D collider && collider.isActiveAndEnabled)
                {
                    colliders.Add(collider);
                }
            }
            var touching = new HashSet<(Collider2D, Collider2D)>();
            foreach (var trigger in colliders)
            {
                foreach (var other in colliders)
                {
                    if (trigger.isTrigger && other.gameObject != trigger.gameObject && Overlap2D(trigger.bounds, other.bounds))
                    {
                        touching.Add((trigger, other));
                    }
                }
            }
            foreach (var pair in touching)
            {
                if (!s_Touching.Contains(pair))
                {
                    pair.Item1.gameObject.SendMessageToScripts("OnTriggerEnter2D", pair.Item2);
                }
            }
            foreach (var pair in s_Touching)
            {
                if (!touching.Contains(pair) && pair.trigger.IsAlive)
                {
                    pair.trigger.gameObject.SendMessageToScripts("OnTriggerExit2D", pair.other);
                }
            }
            s_Touching.Clear();
            s_Touching.UnionWith(touching);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        // The circle grows with the larger of the x and y scales, as in Unity.
        internal override Bounds GetBounds()
        {
            // Uses the local scale only, so a scaled parent does not enlarge the circle as it
            // would in Unity, though the centre still follows the full world transform.
            Vector3 scale = transform.localScale;
            float diameter = 2f * radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
            return new Bounds(transform.TransformPoint(offset), new Vector3(diameter, diameter, 0f));
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);

        internal override Bounds GetBounds()
        {
            Vector2 half = size * 0.5f;
            return GetBounds(new[] { new Vector2(-half.x, -half.y), new Vector2(half.x, -half.y), new Vector2(half.x, half.y), new Vector2(-half.x, half.y) });
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = new Vector2[0];

        internal override Bounds GetBounds() => GetBounds(points);
    }

    public class Rigidbody2D : Component
    {
        public bool simulated { get; set; } = true;
    }
}
