// Stand-in for the Unity engine: physics, plainly. A collider is its world box (bounds). Each fixed
// step, two active colliders whose boxes begin to overlap, at least one of them a trigger, raise
// OnTriggerEnter(other) on the behaviours of both objects, once per contact, and OnTriggerExit when
// they part. Rays, lines and spheres are answered from the same boxes and the layer mask.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Bounds.Intersects here counts only boxes that share a volume, unlike Unity's
    /// Bounds.Intersects, which also counts boxes whose faces just touch.
    /// </summary>
    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }

        public Vector3 center { get; set; }
        public Vector3 size { get; set; }
        public Vector3 min { get { return center - size * 0.5f; } }
        public Vector3 max { get { return center + size * 0.5f; } }

        /// <summary>True where the two boxes share a volume; boxes that only touch do not overlap.</summary>
        public bool Intersects(Bounds other)
        {
            Vector3 a = min, b = max, c = other.min, d = other.max;
            return a.x < d.x && c.x < b.x && a.y < d.y && c.y < b.y && a.z < d.z && c.z < b.z;
        }
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }

        public Vector3 origin { get; }
        public Vector3 direction { get; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public abstract class Collider : Component
    {
        protected Collider() { Physics.colliders.Add(this); }

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        /// <summary>The world box of the collider: a unit box under its transform.</summary>
        public virtual Bounds bounds { get { return Physics.WorldBox(transform, Vector3.zero, Vector3.one); } }

        internal override void OnCloned(Dictionary<Object, Object> map) { Physics.colliders.Add(this); }

        /// <summary>Takes part in contacts and queries: enabled, on an active object of the scene.</summary>
        internal bool Live { get { return enabled && !destroyed && gameObject.activeInHierarchy && !Host.IsAsset(gameObject); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds { get { return Physics.WorldBox(transform, center, size); } }
    }

    /// <summary>
    /// In this stub a sphere collider has no radius or center, so contacts, rays and overlaps use
    /// the unit box under its transform, where Unity tests the sphere shape itself.
    /// </summary>
    public class SphereCollider : Collider { }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        internal static List<Collider> colliders = new List<Collider>();
        static HashSet<Tuple<Collider, Collider>> contacts = new HashSet<Tuple<Collider, Collider>>();
        static readonly HashSet<Tuple<Collider, Collider>> ignored = new HashSet<Tuple<Collider, Collider>>();

        /// <summary>The world box around a box (center, size) of a transform, turned and scaled with it.</summary>
        internal static Bounds WorldBox(Transform t, Vector3 center, Vector3 size)
        {
            Quaternion r = t.rotation;
            Vector3 s = t.lossyScale;
            Vector3 half = Vector3.Scale(s, size) * 0.5f;
            Vector3 x = r * Vector3.right, y = r * Vector3.up, z = r * Vector3.forward;
            Vector3 extents = new Vector3(
                Math.Abs(x.x * half.x) + Math.Abs(y.x * half.y) + Math.Abs(z.x * half.z),
                Math.Abs(x.y * half.x) + Math.Abs(y.y * half.y) + Math.Abs(z.y * half.z),
                Math.Abs(x.z * half.x) + Math.Abs(y.z * half.y) + Math.Abs(z.z * half.z));
            return new Bounds(t.position + r * Vector3.Scale(s, center), extents * 2f);
        }

        /// <summary>One fixed step of contacts: the new ones enter, the ones that parted exit.</summary>
        internal static void Step()
        {
            colliders.RemoveAll(c => c.destroyed);
            List<Collider> live = colliders.FindAll(c => c.Live);
            Bounds[] boxes = live.ConvertAll(c => c.bounds).ToArray();
            HashSet<Tuple<Collider, Collider>> now = new HashSet<Tuple<Collider, Collider>>();
            List<Tuple<Collider, Collider>> entered = new List<Tuple<Collider, Collider>>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    // Unlike Unity, a trigger contact here needs no Rigidbody on either object.
                    // Two solid colliders raise no message at all, where Unity would send
                    // OnCollisionEnter to a pair with a rigidbody.
                    if (!a.isTrigger && !b.isTrigger || a.gameObject == b.gameObject || !boxes[i].Intersects(boxes[j])) continue;
                    Tuple<Collider, Collider> pair = Tuple.Create(a, b);
                    if (ignored.Contains(pair) || ignored.Contains(Tuple.Create(b, a))) continue;
                    now.Add(pair);
                    if (!contacts.Contains(pair)) entered.Add(pair);
                }
            HashSet<Tuple<Collider, Collider>> before = contacts;
            contacts = now;
            foreach (Tuple<Collider, Collider> pair in before)
                if (!now.Contains(pair) && pair.Item1.Live && pair.Item2.Live) Contact(pair, "OnTriggerExit");
            foreach (Tuple<Collider, Collider> pair in entered)
                if (pair.Item1.Live && pair.Item2.Live) Contact(pair, "OnTriggerEnter");
        }

        static void Contact(Tuple<Collider, Collider> pair, string message)
        {
            Host.SendToObject(pair.Item1.gameObject, message, pair.Item2);
            Host.SendToObject(pair.Item2.gameObject, message, pair.Item1);
        }

        /// <summary>No collider and no contact: called by Host.Reset.</summary>
        internal static void Clear()
        {
            colliders = new List<Collider>();
            contacts = new HashSet<Tuple<Collider, Collider>>();
            ignored.Clear();
        }

        /// <summary>The colliders in the mask hit along the ray within maxDistance, nearest first; a box holding the origin is not hit.</summary>
        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            Vector3 d = direction.normalized;
            foreach (Collider c in colliders.ToArray())
            {
                if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds box = c.bounds;
                Vector3 min = box.min, max = box.max;
                float near = 0f, far = maxDistance;
                bool inside = true, missed = false;
                for (int axis = 0; axis < 3 && !missed; axis++)
                {
                    float o = origin[axis], v = d[axis], lo = min[axis], hi = max[axis];
                    if (o < lo || o > hi) inside = false;
                    if (Math.Abs(v) < 1e-8f) { missed = o < lo || o > hi; continue; }
                    float t1 = (lo - o) / v, t2 = (hi - o) / v;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                    missed = near > far;
                }
                if (missed || inside) continue;
                hits.Add(new RaycastHit { point = origin + d * near, distance = near, collider = c });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        static bool First(List<RaycastHit> hits, out RaycastHit hitInfo)
        {
            hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
            return hits.Count > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return First(Cast(origin, direction, maxDistance, DefaultRaycastLayers), out hitInfo);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { return Raycast(origin, direction, out hitInfo, float.PositiveInfinity); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray.origin, ray.direction, out hitInfo); }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            return Cast(origin, direction, maxDistance, layerMask).ToArray();
        }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo) { return Linecast(start, end, out hitInfo, DefaultRaycastLayers); }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
        {
            return First(Cast(start, end - start, (end - start).magnitude, layerMask), out hitInfo);
        }

        /// <summary>The colliders in the mask whose boxes reach within radius of position.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in colliders.ToArray())
            {
                if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds box = c.bounds;
                Vector3 min = box.min, max = box.max;
                // The distance is measured to the collider's world-aligned box, not to its shape.
                // A turned box therefore reaches further than it would in Unity.
                Vector3 closest = new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
                if ((closest - position).sqrMagnitude <= radius * radius) found.Add(c);
            }
            return found.ToArray();
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2)
        {
            ignored.Add(Tuple.Create(collider1, collider2));
            contacts.Remove(Tuple.Create(collider1, collider2));
            contacts.Remove(Tuple.Create(collider2, collider1));
        }
    }
}
