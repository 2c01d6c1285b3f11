// Stand-in for the Unity engine (not on this machine): box colliders as world-axis boxes, raycasts, overlap,
// trigger and collision events, rigidbodies, and the navigation agent that walks straight to its destination.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 extents => size / 2;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        public bool Intersects(Bounds b) =>
            min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
        public Vector3 ClosestPoint(Vector3 p) =>
            new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)));
            }
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public Collider collider;
        public ContactPoint[] contacts;
        public GameObject gameObject => collider.gameObject;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        static IEnumerable<Collider> Live(int mask) =>
            Host.Live<Collider>().Where(c => c.enabled && (mask & (1 << c.gameObject.layer)) != 0);

        public static bool Raycast(Ray ray, out RaycastHit hit) => Raycast(ray, out hit, float.PositiveInfinity);
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) => Raycast(ray, out hit, maxDistance, DefaultRaycastLayers);
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = default;
            float best = maxDistance;
            foreach (Collider c in Live(layerMask))
            {
                float d = Enter(c.bounds, ray);
                if (d >= 0 && d <= best) { best = d; hit = new RaycastHit { collider = c, point = ray.GetPoint(d) }; }
            }
            return hit.collider != null;
        }

        // Slab test: the distance at which the ray enters the box, or -1.
        static float Enter(Bounds b, Ray r)
        {
            // t0 starts at zero, so a ray whose origin lies inside a box hits it at distance 0;
            // Unity's Raycast does not report colliders that the ray starts inside.
            float t0 = 0, t1 = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float o = r.origin[i], d = r.direction[i], lo = b.min[i], hi = b.max[i];
                if (Math.Abs(d) < 1e-8f) { if (o < lo || o > hi) return -1; continue; }
                float a = (lo - o) / d, c = (hi - o) / d;
                if (a > c) (a, c) = (c, a);
                t0 = Math.Max(t0, a); t1 = Math.Min(t1, c);
                if (t0 > t1) return -1;
            }
            return t0;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = ~0) =>
            Live(layerMask).Where(c => (c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius).ToArray();

        // Once a frame: enter events for pairs of enabled colliders that have begun to overlap.
        internal static void SendEvents(HashSet<(Collider, Collider)> touching)
        {
            var cols = Host.Live<Collider>().Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    if (a.gameObject == b.gameObject) continue;
                    Bounds ba = a.bounds, bb = b.bounds;
                    if (!ba.Intersects(bb)) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b))) continue;
                    // Any overlapping pair is messaged even when neither object has a Rigidbody;
                    // Unity sends trigger and collision messages only when at least one of the
                    // pair has a Rigidbody.
                    if (a.isTrigger || b.isTrigger)
                    {
                        Host.Send(a.gameObject, "OnTriggerEnter", b, false);
                        Host.Send(b.gameObject, "OnTriggerEnter", a, false);
                    }
                    else
                    {
                        Vector3 p = (Vector3.Scale(Vector3.one * 0.5f, Max(ba.min, bb.min) + Min(ba.max, bb.max)));
                        Host.Send(a.gameObject, "OnCollisionEnter", new Collision { collider = b, contacts = new[] { new ContactPoint { point = p } } }, false);
                        Host.Send(b.gameObject, "OnCollisionEnter", new Collision { collider = a, contacts = new[] { new ContactPoint { point = p } } }, false);
                    }
                }
            touching.Clear();
            touching.UnionWith(now);
        }
        static Vector3 Max(Vector3 a, Vector3 b) => new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));
        static Vector3 Min(Vector3 a, Vector3 b) => new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class Rigidbody : Component, ITick
    {
        public Vector3 velocity;
        public float mass = 1;
        public bool isKinematic, useGravity = true;
        public RigidbodyConstraints constraints;

        public void AddForce(Vector3 force) => velocity += force / mass * Time.deltaTime;

        public void AddExplosionForce(float force, Vector3 position, float radius)
        {
            Vector3 d = transform.position - position;
            if (d.magnitude > radius) return;
            AddForce((d.sqrMagnitude > 0 ? d.normalized : Vector3.up) * force * (1 - d.magnitude / radius));
        }

        void ITick.Tick()
        {
            if (isKinematic) return;
            if (useGravity) velocity += Physics.gravity * Time.deltaTime;
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) velocity.x = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) velocity.y = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) velocity.z = 0;
            // Nothing stops or deflects the body at colliders, so it passes through them, unlike a
            // Unity Rigidbody.
            transform.position += velocity * Time.deltaTime;
        }
    }
}

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour, ITick
    {
        public float speed = 3.5f, stoppingDistance;
                public Vector3 velocity { get; private set; }
        public bool hasPath { get; private set; }
        public bool pathPending => false;
        public float remainingDistance => hasPath ? Vector3.Distance(transform.position, target) : 0;
        Vector3 target;

        public bool SetDestination(Vector3 p)
        {
            if (!enabled || !gameObject.activeInHierarchy)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            target = p;
            hasPath = true;
            return true;
        }

        void ITick.Tick()
        {
            velocity = Vector3.zero;
            if (!hasPath) return;
            Vector3 d = target - transform.position;
            if (d.magnitude <= stoppingDistance || d.magnitude < 1e-3f)
            {
                if (d.magnitude < 1e-3f || stoppingDistance > 0) hasPath = false;
                return;
            }
            Vector3 step = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime) - transform.position;
            velocity = step / Time.deltaTime;
            transform.position += step;
            Vector3 flat = new Vector3(d.x, 0, d.z);
            if (flat.sqrMagnitude > 1e-6f) transform.rotation = Quaternion.LookRotation(flat);
        }
    }

    /// <summary>
    /// Has no effect here, so agents walk straight through it; in Unity, agents steer around
    /// obstacles.
    /// </summary>
    public class NavMeshObstacle : Behaviour { }
}
