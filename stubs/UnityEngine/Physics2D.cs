// Stand-in for the Unity engine (Physics2D, RaycastHit2D, Collider2D, BoxCollider2D, CircleCollider2D): hits by x/y geometry (offset and size scaled by lossyScale, no rotation).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset = Vector2.zero;

        internal Vector2 WorldCenter
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector3 position = transform.position;
                return new Vector2(position.x + offset.x * scale.x, position.y + offset.y * scale.y);
            }
        }

        // Distance along the ray where it enters the shape (0 when the origin is inside), or -1.
        internal virtual float Intersect(Vector2 origin, Vector2 direction)
        {
            // Any Collider2D that is not a box or a circle gives -1 here, so the ray never hits
            // it, while Unity casts against every collider shape.
            return -1f;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override float Intersect(Vector2 origin, Vector2 direction)
        {
            Vector3 scale = transform.lossyScale;
            Vector2 center = WorldCenter;
            float halfX = Math.Abs(size.x * scale.x) / 2f;
            float halfY = Math.Abs(size.y * scale.y) / 2f;
            float enter = 0f;
            float exit = float.PositiveInfinity;
            if (!Slab(origin.x, direction.x, center.x - halfX, center.x + halfX, ref enter, ref exit)
                || !Slab(origin.y, direction.y, center.y - halfY, center.y + halfY, ref enter, ref exit))
            {
                return -1f;
            }
            return enter;
        }

        private static bool Slab(float origin, float direction, float min, float max, ref float enter, ref float exit)
        {
            if (direction == 0f)
            {
                return origin >= min && origin <= max;
            }
            float t1 = (min - origin) / direction;
            float t2 = (max - origin) / direction;
            enter = Math.Max(enter, Math.Min(t1, t2));
            exit = Math.Min(exit, Math.Max(t1, t2));
            return enter <= exit;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override float Intersect(Vector2 origin, Vector2 direction)
        {
            Vector3 scale = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
            Vector2 toOrigin = origin - WorldCenter;
            float c = toOrigin.sqrMagnitude - r * r;
            if (c <= 0f)
            {
                return 0f;
            }
            float b = Vector2.Dot(toOrigin, direction);
            float a = direction.sqrMagnitude;
            float discriminant = b * b - a * c;
            if (a == 0f || b > 0f || discriminant < 0f)
            {
                return -1f;
            }
            return (-b - (float)Math.Sqrt(discriminant)) / a;
        }
    }

    /// <summary>
    /// Only the collider, its transform and the distance are kept; Unity's hit also gives point,
    /// normal, fraction and rigidbody, which this stub does not have.
    /// </summary>
    public struct RaycastHit2D
    {
        private Collider2D _collider;
        private float _distance;

        internal RaycastHit2D(Collider2D collider, float distance)
        {
            _collider = collider;
            _distance = distance;
        }

        public Collider2D collider
        {
            get { return _collider; }
        }

        public Transform transform
        {
            get { return _collider != null ? _collider.transform : null; }
        }

        public float distance
        {
            get { return _distance; }
        }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;

        // Enabled colliders of active scene objects, on the default raycast layers, nearest first; a zero direction tests the origin point.
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction)
        {
            Vector2 dir = direction.normalized;
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (Object found in Object.FindObjectsOfType(typeof(Collider2D)))
            {
                Collider2D collider = (Collider2D)found;
                if (!collider.enabled || (DefaultRaycastLayers & (1 << collider.gameObject.layer)) == 0)
                {
                    continue;
                }
                float t = collider.Intersect(origin, dir);
                if (t >= 0f)
                {
                    hits.Add(new RaycastHit2D(collider, t));
                }
            }
            return hits.OrderBy(hit => hit.distance).ToArray();
        }
    }
}
