// Stands in for the Unity engine: colliders, layers and the box, ray and line casts, swept as boxes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public Vector3 center = Vector3.zero;
        protected virtual Vector3 LocalSize => Vector3.one;

        /// <summary>The world box around the collider's eight corners.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 min = Vector3.one * float.MaxValue, max = Vector3.one * float.MinValue, h = LocalSize * 0.5f;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 p = transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
                    min = Vector3.Min(min, p);
                    max = Vector3.Max(max, p);
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        protected override Vector3 LocalSize => size;
    }

    /// <summary>Treated as its bounding box.</summary>
    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        protected override Vector3 LocalSize => Vector3.one * radius * 2;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform => collider?.transform;
        public float distance { get; internal set; }
    }

    public struct LayerMask
    {
        static readonly Dictionary<int, string> layers = new Dictionary<int, string>
        {
            [0] = "Default", [1] = "TransparentFX", [2] = "Ignore Raycast", [4] = "Water", [5] = "UI",
        };

        /// <summary>The start declares the project's own layers.</summary>
        public static void Declare(int layer, string name) => layers[layer] = name;
        public static int NameToLayer(string name) => layers.Where(p => p.Value == name).Select(p => p.Key).DefaultIfEmpty(-1).First();
        public static string LayerToName(int layer) => layers.TryGetValue(layer, out string name) ? name : "";
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>
        /// Where a box of the given half size, moved from origin along direction, first touches each
        /// enabled collider of an active object on the mask; a collider it starts inside is at 0.
        /// </summary>
        static IEnumerable<RaycastHit> Sweep(Vector3 origin, Vector3 half, Vector3 direction, float maxDistance, int layerMask)
        {
            Vector3 dir = direction.normalized;
            foreach (Collider c in Engine.objects.Where(o => o.activeInHierarchy && (layerMask & (1 << o.layer)) != 0).SelectMany(o => o.GetComponents<Collider>()).ToList())
            {
                if (!c.enabled) continue;
                // The collider is tested as the world axis-aligned box around its corners, so a
                // rotated BoxCollider is hit over a larger region than in Unity, which uses the
                // oriented box.
                Bounds b = c.bounds;
                Vector3 min = b.min - half, max = b.max + half;
                double enter = 0, exit = double.MaxValue;
                for (int i = 0; i < 3 && enter <= exit; i++)
                {
                    if (Math.Abs(dir[i]) < 1e-7)
                    {
                        if (origin[i] <= min[i] || origin[i] >= max[i]) enter = double.MaxValue;
                        continue;
                    }
                    double t1 = (min[i] - origin[i]) / dir[i], t2 = (max[i] - origin[i]) / dir[i];
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }
                if (enter <= exit && exit > 0 && enter <= maxDistance)
                    yield return new RaycastHit { collider = c, distance = (float)enter };
            }
        }

        static bool Nearest(IEnumerable<RaycastHit> hits, out RaycastHit hitInfo)
        {
            // A single cast does not report what the box already overlaps where it starts.
            hitInfo = hits.Where(h => h.distance > 0).OrderBy(h => h.distance).FirstOrDefault();
            return hitInfo.collider != null;
        }

        /// <summary>
        /// orientation is ignored and the box stays axis-aligned, unlike Unity, which rotates it.
        /// </summary>
        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
            => Nearest(Sweep(center, halfExtents, direction, maxDistance, layerMask), out hitInfo);

        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
            => Sweep(center, halfExtents, direction, maxDistance, layerMask).ToArray();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
            => Nearest(Sweep(ray.origin, Vector3.zero, ray.direction, maxDistance, layerMask), out hitInfo);
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one, offset = Vector2.zero;
    }

    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }
    }

    public class Rigidbody2D : Component
    {
        /// <summary>
        /// A plain field: nothing moves the body, while Unity's physics step applies velocity.
        /// </summary>
        public Vector2 velocity;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform => collider?.transform;
        public float distance { get; internal set; }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            Vector2 dir = direction.normalized;
            RaycastHit2D best = default;
            float bestT = float.MaxValue;
            foreach (BoxCollider2D c in Engine.objects.Where(o => o.activeInHierarchy && (layerMask & (1 << o.layer)) != 0).SelectMany(o => o.GetComponents<BoxCollider2D>()).ToList())
            {
                if (!c.enabled) continue;
                // The offset is added in world units without the object's scale or rotation, and
                // the box ignores rotation, while Unity applies the transform to both; only
                // BoxCollider2D components are ever hit.
                Vector2 s = Vector2.Scale(c.size, c.transform.lossyScale), p = (Vector2)c.transform.position + c.offset;
                Vector2 min = p - s / 2, max = p + s / 2;
                float enter = 0, exit = distance;
                for (int i = 0; i < 2; i++)
                {
                    float o = i == 0 ? origin.x : origin.y, d = i == 0 ? dir.x : dir.y, lo = i == 0 ? min.x : min.y, hi = i == 0 ? max.x : max.y;
                    if (Math.Abs(d) < 1e-7f) { if (o < lo || o > hi) enter = float.MaxValue; continue; }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }
                if (enter <= exit && enter < bestT) { bestT = enter; best = new RaycastHit2D { collider = c, distance = enter }; }
            }
            return best;
        }

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
            => Raycast(start, end - start, (end - start).magnitude, layerMask);
    }
}
