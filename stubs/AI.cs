// Stand-in for the game engine's navigation (not the engine's code): walkable ground found above
// or below a point, agents that walk straight to their destination, and links between two points.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public bool hit { get; set; }
    }

    public struct OffMeshLinkData
    {
        public Vector3 startPos { get; internal set; }
        public Vector3 endPos { get; internal set; }
        public bool valid { get; internal set; }
        public bool activated { get; internal set; }
    }

    public class NavMeshPath
    {
        public NavMeshPathStatus status = NavMeshPathStatus.PathInvalid;
        public Vector3[] corners = new Vector3[0];
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        // Walkable ground: the top of a non-trigger collider under the point with nothing on it. The
        // one nearest the point, above or below it, within maxDistance.
        const float OnSurface = 0.01f;
        /// <summary>
        /// areaMask is ignored and no baked navmesh is read here: the point is matched against the
        /// tops of enabled solid colliders, unlike Unity, which samples only baked navmesh areas in
        /// the mask.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = new Vector3(Mathf.Infinity, Mathf.Infinity, Mathf.Infinity) };
            List<Bounds> solids = Host.Live<Collider>().Where(c => c.enabled && !c.isTrigger).Select(c => c.WorldBounds).ToList();
            foreach (Bounds b in solids)
            {
                Vector3 top = new Vector3(sourcePosition.x, b.max.y, sourcePosition.z);
                float distance = Mathf.Abs(top.y - sourcePosition.y);
                if (distance > maxDistance || (hit.hit && distance >= hit.distance) || !b.Contains(new Vector3(top.x, b.center.y, top.z))) continue;
                if (solids.Any(o => o.Contains(top + Vector3.up * OnSurface))) continue;
                hit = new NavMeshHit { position = top, normal = Vector3.up, distance = distance, hit = true };
            }
            return hit.hit;
        }
    }

    public class NavMeshSurface : Behaviour { }

    public class NavMeshLink : Behaviour
    {
        public Vector3 startPoint;
        public Vector3 endPoint = new Vector3(0, 0, 2.5f);
        public int area;
        internal Vector3 StartWorld => transform.TransformPoint(startPoint);
        internal Vector3 EndWorld => transform.TransformPoint(endPoint);
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float angularSpeed = 120f;
        public float stoppingDistance;
        public float baseOffset;
        public bool autoTraverseOffMeshLink = true;
        public bool updateRotation = true;
        // How near a link's end an agent must come to go on it.
        public const float LinkReach = 2f;
        [NoCopy] Vector3 target;
        [NoCopy] bool hasPathValue;
        [NoCopy] bool stopped;
        [NoCopy] Vector3 velocityValue;
        [NoCopy] NavMeshLink link;
        [NoCopy] OffMeshLinkData linkData;

        public Vector3 destination
        {
            get { return hasPathValue ? target : transform.position; }
            set { target = value; hasPathValue = true; stopped = false; }
        }
        public bool isStopped { get { return stopped; } set { stopped = value; } }
        public Vector3 velocity { get { return velocityValue; } set { velocityValue = value; } }
        /// <summary>
        /// Setting nextPosition does nothing here; in Unity it moves the agent's simulated
        /// position.
        /// </summary>
        public Vector3 nextPosition { get { return transform.position; } set { } }
        public bool isOnNavMesh => enabled && gameObject.activeInHierarchy;
        public bool isOnOffMeshLink => link != null;
        public OffMeshLinkData currentOffMeshLinkData => linkData;
        public Object navMeshOwner => link;
        public void ResetPath() { hasPathValue = false; velocityValue = Vector3.zero; }
        /// <summary>
        /// Always gives a complete two-corner straight path and true here, unlike Unity, which
        /// searches the navmesh and may give a partial or invalid path or false.
        /// </summary>
        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            path.status = NavMeshPathStatus.PathComplete;
            path.corners = new[] { transform.position, targetPosition };
            return true;
        }
        public void CompleteOffMeshLink()
        {
            if (link == null) return;
            transform.position = linkData.endPos;
            link = null;
            linkData = default(OffMeshLinkData);
        }

        internal static void StepAll(float dt)
        {
            List<NavMeshLink> links = Host.Live<NavMeshLink>().Where(l => l.enabled && l.area != 1).ToList();
            foreach (NavMeshAgent agent in Host.Live<NavMeshAgent>().ToList())
                if (agent.enabled && !agent.destroyed) agent.Step(dt, links);
        }

        /// <summary>
        /// Agents move straight at full speed without acceleration or avoidance here, unlike
        /// Unity's agents, which follow navmesh paths and accelerate.
        /// </summary>
        void Step(float dt, List<NavMeshLink> links)
        {
            Vector3 before = transform.position;
            if (link != null)
            {
                if (autoTraverseOffMeshLink)
                {
                    transform.position = Vector3.MoveTowards(before, linkData.endPos, speed * dt);
                    if (transform.position == linkData.endPos) CompleteOffMeshLink();
                }
            }
            else if (hasPathValue && !stopped)
            {
                Vector3 to = target - before;
                if (to.magnitude > stoppingDistance && to.magnitude > 1e-4f)
                {
                    // Like the engine's braking, the last step ends inside the stopping distance.
                    float step = Mathf.Min(speed * dt, to.magnitude);
                    transform.position = before + to.normalized * step;
                    Vector3 flat = new Vector3(to.x, 0, to.z);
                    if (updateRotation && flat.sqrMagnitude > 1e-6f)
                        transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), angularSpeed * dt);
                }
                EnterLink(links);
            }
            velocityValue = (transform.position - before) / dt;
        }

        // An agent at one end of a link whose other end is nearer its destination goes on it.
        void EnterLink(List<NavMeshLink> links)
        {
            Vector3 here = transform.position;
            foreach (NavMeshLink l in links)
            {
                Vector3 s = l.StartWorld, e = l.EndWorld;
                if (Vector3.Distance(here, e) < Vector3.Distance(here, s)) { Vector3 t = s; s = e; e = t; }
                if (Vector3.Distance(here, s) > LinkReach) continue;
                if (Vector3.Distance(e, target) >= Vector3.Distance(s, target)) continue;
                link = l;
                linkData = new OffMeshLinkData { startPos = s, endPos = e, valid = true, activated = true };
                return;
            }
        }
    }
}
