// Stand-in for the game engine's physics (not the engine's code): box and sphere colliders with
// world bounds, raycasts, trigger and collision messages, and plain rigidbody motion.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates engine physics with axis-aligned world bounds. Each fixed Step moves non-kinematic
    /// rigidbodies by gravity, drag and velocity, stopping them against other objects' solid
    /// colliders. It then files colliders in a grid and finds overlapping pairs whose first
    /// collider has a rigidbody. Both sides of each pair get trigger or collision messages, chosen
    /// by comparing with the pairs that touched on the previous step.
    /// </summary>
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum QueryTriggerInteraction { UseGlobal, Ignore }
    [Flags] public enum RigidbodyConstraints { None = 0 }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
        public static int NameToLayer(string layerName) { return Array.IndexOf(Layers.Names, layerName); }
    }

    // The project's layer names, read from its settings file (ProjectSettings/TagManager.asset).
    internal static class Layers
    {
        static string[] names;
        internal static string[] Names => names ?? (names = Load());
        static string[] Load()
        {
            string path = System.IO.Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.asset");
            List<string> list = new List<string>();
            bool inLayers = false;
            foreach (string line in System.IO.File.ReadAllLines(path))
            {
                string t = line.Trim();
                if (t == "layers:") { inLayers = true; continue; }
                if (inLayers && t.StartsWith("-")) list.Add(t.Substring(1).Trim());
                else if (inLayers && t.Length > 0) inLayers = false;
            }
            return list.ToArray();
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        /// <summary>
        /// Gives the collider's own transform even when it sits under a rigidbody, whereas Unity
        /// gives the rigidbody's transform in that case.
        /// </summary>
        public Transform transform => collider == null ? null : collider.transform;
    }

    public struct ContactPoint
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Collider thisCollider { get; set; }
        public Collider otherCollider { get; set; }
    }

    public class Collision
    {
        internal ContactPoint[] contactPoints;
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Vector3 relativeVelocity { get; internal set; }
        public ContactPoint[] contacts => contactPoints;
        public ContactPoint GetContact(int index) { return contactPoints[index]; }
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Rigidbody attachedRigidbody { get { for (Transform t = transform; t != null; t = t.parent) { Rigidbody r = t.GetComponent<Rigidbody>(); if (r) return r; } return null; } }
        public abstract Bounds bounds { get; }
        [NoCopy] Bounds cachedBounds;
        [NoCopy] int boundsVersion = -1;
        // The bounds, kept while the transform has not moved.
        internal Bounds WorldBounds
        {
            get
            {
                if (transform.Cached && transform.version == boundsVersion) return cachedBounds;
                cachedBounds = bounds;
                boundsVersion = transform.version;
                return cachedBounds;
            }
        }
        /// <summary>
        /// Box colliders are hit on their axis-aligned world bounds, not on the turned box as in
        /// Unity.
        /// </summary>
        internal virtual bool Raycast(Ray ray, float maxDistance, out float distance, out Vector3 normal)
        {
            Bounds b = WorldBounds;
            normal = Vector3.zero;
            if (!b.IntersectRay(ray, out distance) || distance > maxDistance || b.Contains(ray.origin)) return false;
            Vector3 p = ray.GetPoint(distance) - b.center, e = b.extents;
            float nx = Mathf.Abs(p.x) / Mathf.Max(e.x, 1e-6f), ny = Mathf.Abs(p.y) / Mathf.Max(e.y, 1e-6f), nz = Mathf.Abs(p.z) / Mathf.Max(e.z, 1e-6f);
            if (nx >= ny && nx >= nz) normal = new Vector3(Mathf.Sign(p.x), 0, 0);
            else if (ny >= nz) normal = new Vector3(0, Mathf.Sign(p.y), 0);
            else normal = new Vector3(0, 0, Mathf.Sign(p.z));
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        // The world bounds enclose the box turned and scaled as its transform is.
        public override Bounds bounds
        {
            get
            {
                Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
                return b;
            }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)); } }
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * (2 * WorldRadius));
        internal override bool Raycast(Ray ray, float maxDistance, out float distance, out Vector3 normal)
        {
            Vector3 c = transform.TransformPoint(center), oc = ray.origin - c;
            float r = WorldRadius, b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r, disc = b * b - q;
            distance = -b - Mathf.Sqrt(Mathf.Max(disc, 0));
            normal = (ray.GetPoint(distance) - c).normalized;
            return q > 0 && disc >= 0 && distance >= 0 && distance <= maxDistance;
        }
    }


    /// <summary>
    /// Bodies never rotate in this stub: angularDrag and constraints are never read, and mass is
    /// used only by AddForce.
    /// </summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public bool isKinematic;
        public RigidbodyConstraints constraints;
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        /// <summary>
        /// Changes velocity at once, whereas Unity gathers the force and applies it during the next
        /// physics step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: velocity += force / mass * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }
        /// <summary>
        /// The position is ignored, so no turning force results, unlike Unity.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) { AddForce(force, mode); }
    }

    /// <summary>
    /// Joints here only hold values and never link or drive bodies, unlike Unity's.
    /// </summary>
    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 currentForce;
    }
    public struct JointMotor { public float targetVelocity; }
    public class HingeJoint : Joint { public JointMotor motor; }
    public class SpringJoint : Joint { }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;
        public const int AllLayers = ~0;
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        const float Skin = 0.02f;
        static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void ResetWorld() { ignored.Clear(); touching.Clear(); }

        public static void IgnoreCollision(Collider a, Collider b, bool ignore = true)
        {
            if (!a || !b) return;
            if (ignore) { ignored.Add((a, b)); ignored.Add((b, a)); }
            else { ignored.Remove((a, b)); ignored.Remove((b, a)); }
        }
        public static bool GetIgnoreCollision(Collider a, Collider b) { return ignored.Contains((a, b)); }

        static IEnumerable<Collider> Active() { return Host.Live<Collider>().Where(c => c.enabled); }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        { return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, q); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default(RaycastHit);
            float best = float.MaxValue;
            if (ray.direction == Vector3.zero) return false;
            foreach (Collider c in Active())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && q == QueryTriggerInteraction.Ignore)) continue;
                if (c.Raycast(ray, maxDistance, out float d, out Vector3 n) && d < best)
                {
                    best = d;
                    hitInfo = new RaycastHit { point = ray.GetPoint(d), normal = n, distance = d, collider = c };
                }
            }
            return best < float.MaxValue;
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            return OverlapSphere(position, radius, layerMask, q).Length > 0;
        }
        /// <summary>
        /// Tests each collider's axis-aligned world bounds against the sphere, so it can report
        /// colliders whose real shape lies outside it, whereas Unity tests the shape itself.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            return Active().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && !(c.isTrigger && q == QueryTriggerInteraction.Ignore)
                && c.WorldBounds.SqrDistance(position) <= radius * radius).ToArray();
        }

        // One fixed step: bodies move, then overlapping pairs get their trigger and collision messages.
        internal static void Step(float dt)
        {
            List<Collider> colliders = Active().ToList();
            foreach (Rigidbody body in Host.Live<Rigidbody>())
            {
                if (body.isKinematic) continue;
                if (body.useGravity) body.velocity += gravity * dt;
                body.velocity *= 1f / (1f + body.drag * dt);
                Move(body, colliders, dt);
            }
            Grid grid = new Grid(colliders);
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < grid.count; i++)
            {
                Rigidbody ra = grid.bodies[i];
                if (ra == null) continue;
                Collider a = grid.colliders[i];
                Bounds ba = grid.bounds[i];
                ba.Expand(Skin * 2);
                foreach (int j in grid.Near(ba))
                {
                    Collider b = grid.colliders[j];
                    Rigidbody rb = grid.bodies[j];
                    if (j == i || rb == ra || ignored.Contains((a, b))) continue;
                    if (rb != null && now.Contains((b, a))) continue;
                    if (ba.Intersects(grid.bounds[j])) now.Add((a, b));
                }
            }
            foreach ((Collider a, Collider b) in now)
            {
                bool trigger = a.isTrigger || b.isTrigger;
                bool fresh = !touching.Contains((a, b));
                // Solid pairs get only OnCollisionEnter here, whereas Unity also sends
                // OnCollisionStay and OnCollisionExit.
                if (trigger) { Both(a, b, fresh ? "OnTriggerEnter" : "OnTriggerStay", null); }
                else if (fresh) Both(a, b, "OnCollisionEnter", Contact(a, b));
            }
            foreach ((Collider a, Collider b) in touching)
                if (!now.Contains((a, b)) && (a.isTrigger || b.isTrigger) && a && b) Both(a, b, "OnTriggerExit", null);
            touching.Clear();
            touching.UnionWith(now);
        }

        // Colliders filed by the cells of a flat grid that their bounds cover.
        class Grid
        {
            const float Cell = 8f;
            internal readonly int count;
            internal readonly Collider[] colliders;
            internal readonly Rigidbody[] bodies;
            internal readonly Bounds[] bounds;
            readonly Dictionary<(int, int), List<int>> cells = new Dictionary<(int, int), List<int>>();
            readonly List<int> huge = new List<int>();

            internal Grid(List<Collider> list)
            {
                count = list.Count;
                colliders = list.ToArray();
                bodies = new Rigidbody[count];
                bounds = new Bounds[count];
                for (int i = 0; i < count; i++)
                {
                    bodies[i] = colliders[i].attachedRigidbody;
                    bounds[i] = colliders[i].WorldBounds;
                    (int x0, int z0, int x1, int z1) = Span(bounds[i]);
                    if ((long)(x1 - x0 + 1) * (z1 - z0 + 1) > 64) { huge.Add(i); continue; }
                    for (int x = x0; x <= x1; x++)
                        for (int z = z0; z <= z1; z++)
                        {
                            if (!cells.TryGetValue((x, z), out List<int> cell)) cells[(x, z)] = cell = new List<int>();
                            cell.Add(i);
                        }
                }
            }

            static (int, int, int, int) Span(Bounds b)
            {
                return (Index(b.min.x), Index(b.min.z), Index(b.max.x), Index(b.max.z));
            }
            static int Index(float v) { return (int)Mathf.Clamp(Mathf.Floor(v / Cell), -1e6f, 1e6f); }

            internal IEnumerable<int> Near(Bounds b)
            {
                (int x0, int z0, int x1, int z1) = Span(b);
                if ((long)(x1 - x0 + 1) * (z1 - z0 + 1) > 64) return Enumerable.Range(0, count);
                HashSet<int> found = new HashSet<int>(huge);
                for (int x = x0; x <= x1; x++)
                    for (int z = z0; z <= z1; z++)
                        if (cells.TryGetValue((x, z), out List<int> cell)) found.UnionWith(cell);
                return found;
            }
        }

        static (Collision, Collision) Contact(Collider a, Collider b)
        {
            Bounds ba = a.WorldBounds, bb = b.WorldBounds;
            Vector3 point = bb.ClosestPoint(ba.center);
            Vector3 normal = (ba.center - point).normalized;
            if (normal == Vector3.zero) normal = Vector3.up;
            Vector3 va = a.attachedRigidbody ? a.attachedRigidbody.velocity : Vector3.zero;
            Vector3 vb = b.attachedRigidbody ? b.attachedRigidbody.velocity : Vector3.zero;
            Collision forA = new Collision { collider = b, relativeVelocity = vb - va, contactPoints = new[] { new ContactPoint { point = point, normal = normal, thisCollider = a, otherCollider = b } } };
            Collision forB = new Collision { collider = a, relativeVelocity = va - vb, contactPoints = new[] { new ContactPoint { point = point, normal = -normal, thisCollider = b, otherCollider = a } } };
            return (forA, forB);
        }

        static void Both(Collider a, Collider b, string message, (Collision, Collision)? collisions)
        {
            Deliver(a, message, collisions.HasValue ? (object)collisions.Value.Item1 : b);
            Deliver(b, message, collisions.HasValue ? (object)collisions.Value.Item2 : a);
        }

        static void Deliver(Collider self, string message, object arg)
        {
            Host.SendMessage(self.gameObject, message, arg);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) Host.SendMessage(body.gameObject, message, arg);
        }

        // Moves a body by its velocity one axis at a time, stopping flush at the non-trigger
        // colliders of other objects that it would move into.
        // Non-kinematic bodies below it keep their world place, as the parts of a ragdoll do.
        static void Move(Rigidbody body, List<Collider> colliders, float dt)
        {
            List<(Transform, Vector3)> parts = body.GetComponentsInChildren<Rigidbody>().Where(r => r != body && !r.isKinematic).Select(r => (r.transform, r.transform.position)).ToList();
            MoveAlone(body, colliders, dt);
            foreach ((Transform t, Vector3 p) in parts) t.position = p;
        }

        static void MoveAlone(Rigidbody body, List<Collider> colliders, float dt)
        {
            Collider own = body.GetComponent<Collider>();
            Vector3 delta = body.velocity * dt;
            if (own == null || !own.enabled || own.isTrigger) { body.transform.position += delta; return; }
            Transform root = body.transform.root;
            for (int axis = 0; axis < 3; axis++)
            {
                float d = delta[axis];
                if (d == 0) continue;
                Bounds a = own.WorldBounds;
                bool blocked = false;
                foreach (Collider c in colliders)
                {
                    if (c == own || c.isTrigger || c.transform.root == root || ignored.Contains((own, c))) continue;
                    Bounds b = c.WorldBounds;
                    if (!Overlap(a, b, (axis + 1) % 3) || !Overlap(a, b, (axis + 2) % 3)) continue;
                    if (d > 0 && a.max[axis] <= b.min[axis] + Skin && a.max[axis] + d > b.min[axis]) { d = Mathf.Max(0, b.min[axis] - a.max[axis]); blocked = true; }
                    if (d < 0 && a.min[axis] >= b.max[axis] - Skin && a.min[axis] + d < b.max[axis]) { d = Mathf.Min(0, b.max[axis] - a.min[axis]); blocked = true; }
                }
                Vector3 step = Vector3.zero;
                step[axis] = d;
                body.transform.position += step;
                if (blocked) { Vector3 v = body.velocity; v[axis] = 0; body.velocity = v; }
            }
        }

        static bool Overlap(Bounds a, Bounds b, int axis) { return a.min[axis] < b.max[axis] && a.max[axis] > b.min[axis]; }
    }
}
