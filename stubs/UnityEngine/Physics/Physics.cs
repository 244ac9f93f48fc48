// Stand-in for UnityEngine.Physics and Physics2D (Unity engine): overlap queries against the world bounds of active, enabled colliders on the mask's layers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        public const int AllLayers = -1;
        public const int DefaultRaycastLayers = -5;

        // Colliders whose bounds the sphere touches, nearest bounds centre first, written into results; returns the count.
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = DefaultRaycastLayers)
        {
            // A collider counts as hit when its world bounds touch the sphere, and hits are sorted
            // by the distance to their bounds centres. Unity tests the collider's own shape and
            // returns the hits in no set order.
            List<Collider> hits = Object.FindObjectsOfType<Collider>()
                .Where(c => c.IsQueryable && (layerMask & (1 << c.gameObject.layer)) != 0)
                .Select(c => new { Collider = c, Bounds = c.bounds })
                .Where(h => SqrDistance(h.Bounds, position) <= radius * radius)
                .OrderBy(h => (h.Bounds.center - position).sqrMagnitude)
                .Select(h => h.Collider)
                .ToList();
            int count = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < count; i++)
            {
                results[i] = hits[i];
            }
            return count;
        }

        internal static float SqrDistance(Bounds bounds, Vector3 point)
        {
            Vector3 min = bounds.min;
            Vector3 max = bounds.max;
            float dx = Math.Max(0f, Math.Max(min.x - point.x, point.x - max.x));
            float dy = Math.Max(0f, Math.Max(min.y - point.y, point.y - max.y));
            float dz = Math.Max(0f, Math.Max(min.z - point.z, point.z - max.z));
            return dx * dx + dy * dy + dz * dz;
        }
    }

    public static class Physics2D
    {
        public const int AllLayers = -1;
        public const int DefaultRaycastLayers = -5;

        // 2D colliders whose XY bounds the circle touches, nearest bounds centre first; returns the count.
        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers)
        {
            Vector3 p = new Vector3(point.x, point.y, 0f);
            // As in the 3D query, Unity tests the real shape here and leaves the order of the hits
            // unset.
            List<Collider2D> hits = Object.FindObjectsOfType<Collider2D>()
                .Where(c => c.IsQueryable && (layerMask & (1 << c.gameObject.layer)) != 0)
                .Select(c => new { Collider = c, Bounds = c.bounds })
                .Where(h => Physics.SqrDistance(Flat(h.Bounds), p) <= radius * radius)
                .OrderBy(h => ((Vector2)h.Bounds.center - point).sqrMagnitude)
                .Select(h => h.Collider)
                .ToList();
            int count = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < count; i++)
            {
                results[i] = hits[i];
            }
            return count;
        }

        private static Bounds Flat(Bounds b)
        {
            return new Bounds(new Vector3(b.center.x, b.center.y, 0f), new Vector3(b.size.x, b.size.y, 0f));
        }
    }
}
