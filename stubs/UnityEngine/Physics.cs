// Stands in for the Unity engine: plain physics (rigidbody velocity, box/sphere triggers, raycast), the perspective camera and the screen.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Acceleration = 5 }

    // No gravity; the velocity is zeroed when the object is deactivated.
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }

        // Acceleration: one fixed step's worth, whatever the mass.
        public void AddForce(Vector3 force, ForceMode mode) => velocity += force * Time.fixedDeltaTime;
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set { m_Enabled = value; if (!value) Physics.Drop(this); } }
        internal bool Live => enabled && !destroyed && gameObject.activeInHierarchy && !gameObject.isAsset;

        // World box: centre and extent times scale, rotation ignored.
        internal virtual (Vector3 min, Vector3 max) Box() => (transform.position, transform.position);
        internal (Vector3, Vector3) Box(Vector3 center, Vector3 half)
        {
            var c = transform.TransformPoint(center);
            var s = transform.lossyScale;
            half = new Vector3(Math.Abs(half.x * s.x), Math.Abs(half.y * s.y), Math.Abs(half.z * s.z));
            return (c - half, c + half);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override (Vector3, Vector3) Box() => Box(center, size / 2);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        /// <summary>
        /// The sphere is treated as its bounding cube for overlaps and raycasts, so contacts near
        /// the cube's corners count here where Unity's sphere would miss them.
        /// </summary>
        internal override (Vector3, Vector3) Box()
        {
            var s = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            var c = transform.TransformPoint(center);
            return (c - Vector3.one * r, c + Vector3.one * r);
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        /// <summary>
        /// Only the collider is filled in; Unity's RaycastHit also reports point, normal and
        /// distance.
        /// </summary>
        public Collider collider;
    }

    public static class Physics
    {
        internal static HashSet<long> pairs = new HashSet<long>();
        static IEnumerable<Collider> Colliders() => Host.comps.OfType<Collider>().Where(c => c.Live);

        // The nearest enabled collider the ray crosses, triggers included; one the ray starts inside is not hit.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = default;
            float best = maxDistance;
            foreach (var c in Colliders().ToArray())
            {
                var (min, max) = c.Box();
                float t0 = 0, t1 = best;
                bool inside = true, miss = false;
                for (int i = 0; i < 3 && !miss; i++)
                {
                    float o = ray.origin[i], d = ray.direction[i];
                    inside &= o >= min[i] && o <= max[i];
                    if (Math.Abs(d) < 1e-9f) { miss = o < min[i] || o > max[i]; continue; }
                    float a = (min[i] - o) / d, b = (max[i] - o) / d;
                    t0 = Math.Max(t0, Math.Min(a, b));
                    t1 = Math.Min(t1, Math.Max(a, b));
                    miss = t0 > t1;
                }
                if (miss || inside) continue;
                best = t0;
                hitInfo = new RaycastHit { collider = c };
            }
            return hitInfo.collider is not null;
        }

        // One fixed step: move the bodies, then OnTriggerEnter/OnTriggerStay to both objects of each overlapping pair.
        internal static void Step()
        {
            foreach (var rb in Host.comps.OfType<Rigidbody>().ToArray())
                if (!rb.destroyed && rb.gameObject.activeInHierarchy) rb.transform.position += rb.velocity * Time.fixedDeltaTime;
            var cs = Colliders().ToArray();
            var boxes = cs.Select(c => c.Box()).ToArray();
            var now = new HashSet<long>();
            var events = new List<(Collider, Collider, string)>();
            for (int i = 0; i < cs.Length; i++)
                for (int j = i + 1; j < cs.Length; j++)
                {
                    // Unity needs a trigger and a Rigidbody in the pair; here any two overlapping
                    // live colliders on different GameObjects get messages.
                    if (cs[i].gameObject == cs[j].gameObject || !Overlap(boxes[i], boxes[j])) continue;
                    long key = ((long)cs[i].id << 32) | (uint)cs[j].id;
                    now.Add(key);
                    events.Add((cs[i], cs[j], pairs.Contains(key) ? "OnTriggerStay" : "OnTriggerEnter"));
                }
            // A pair that stops overlapping just leaves the set; no OnTriggerExit is sent, unlike
            // Unity.
            pairs = now;
            foreach (var (a, b, msg) in events)
            {
                if (!a.Live || !b.Live) continue;
                Send(a.gameObject, msg, b);
                Send(b.gameObject, msg, a);
            }
        }

        // A collider that stops taking part starts over: its next overlap is a new OnTriggerEnter.
        internal static void Drop(Collider c) => pairs.RemoveWhere(k => (int)(k >> 32) == c.id || (int)k == c.id);

        static bool Overlap((Vector3 min, Vector3 max) a, (Vector3 min, Vector3 max) b) =>
            a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y && a.min.z <= b.max.z && b.min.z <= a.max.z;

        static void Send(GameObject g, string msg, Collider other)
        {
            if (g.destroyed) return;
            foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray()) if (mb.awoken && !mb.destroyed) Host.Call(mb, msg, other);
        }
    }

    // Perspective only; the aspect comes from the screen.
    public class Camera : Behaviour
    {
        public float fieldOfView = 60, nearClipPlane = 0.3f;
        public float aspect => (float)Screen.width / Screen.height;
        float Tan => (float)Math.Tan(fieldOfView * Math.PI / 360);

        public Ray ScreenPointToRay(Vector3 position)
        {
            var d = new Vector3((2 * position.x / Screen.width - 1) * Tan * aspect, (2 * position.y / Screen.height - 1) * Tan, 1);
            var dir = transform.rotation * d;
            return new Ray(transform.position + dir * nearClipPlane, dir);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((l.x / (l.z * Tan * aspect) + 1) / 2, (l.y / (l.z * Tan) + 1) / 2, l.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        /// <summary>
        /// Applies at once and ignores fullscreen; Unity switches resolution after the current
        /// frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }
}
