// Stand-in for UnityEngine's physics queries and trigger messages (Physics, RaycastHit, QueryTriggerInteraction): plain, no engine.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }

    /// <summary>
    /// Holds only the collider, point, normal and distance, while Unity's RaycastHit also reports
    /// triangleIndex, textureCoord, barycentricCoordinate and lightmap coordinates.
    /// </summary>
    public struct RaycastHit
    {
        private Collider m_Collider;
        private Vector3 m_Point;
        private Vector3 m_Normal;
        private float m_Distance;

        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            m_Collider = collider;
            m_Point = point;
            m_Normal = normal;
            m_Distance = distance;
        }

        public Vector3 point
        {
            get { return m_Point; }
            set { m_Point = value; }
        }

        public Vector3 normal
        {
            get { return m_Normal; }
            set { m_Normal = value; }
        }

        public float distance
        {
            get { return m_Distance; }
            set { m_Distance = value; }
        }

        public Collider collider
        {
            get { return m_Collider; }
        }

        public Rigidbody rigidbody
        {
            get { return m_Collider != null ? m_Collider.attachedRigidbody : null; }
        }

        // The Rigidbody's transform when the collider has one, else the collider's.
        public Transform transform
        {
            get
            {
                Rigidbody body = rigidbody;
                if (body != null)
                {
                    return body.transform;
                }
                return m_Collider != null ? m_Collider.transform : null;
            }
        }
    }

    public static partial class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        private static readonly Vector3 s_DefaultGravity = new Vector3(0f, -9.81f, 0f);
        private static Vector3 s_Gravity = s_DefaultGravity;
        private static bool s_QueriesHitTriggers = true;

        // Trigger pairs that overlapped at the last Simulate.
        private static HashSet<Pair> s_Pairs = new HashSet<Pair>();

        static Physics()
        {
            Engine.onReset.Add(Reset);
        }

        public static Vector3 gravity
        {
            get { return s_Gravity; }
            set { s_Gravity = value; }
        }

        public static bool queriesHitTriggers
        {
            get { return s_QueriesHitTriggers; }
            set { s_QueriesHitTriggers = value; }
        }

        /// <summary>
        /// Runs on Engine.onReset, a hook Unity does not have. Clearing s_Pairs here means pairs
        /// that overlapped before a reset get no OnTriggerExit at the next Simulate.
        /// </summary>
        private static void Reset()
        {
            s_Gravity = s_DefaultGravity;
            s_QueriesHitTriggers = true;
            s_Pairs.Clear();
        }

        // ---- Raycasts -------------------------------------------------------------------

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, 0f, direction, out _, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, 0f, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray.origin, 0f, ray.direction, out _, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray.origin, 0f, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(start, 0f, end - start, out _, (end - start).magnitude, layerMask, queryTriggerInteraction);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(start, 0f, end - start, out hitInfo, (end - start).magnitude, layerMask, queryTriggerInteraction);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, radius, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool SphereCast(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray.origin, radius, ray.direction, out _, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray.origin, radius, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        // ---- Overlaps -------------------------------------------------------------------

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in LiveColliders())
            {
                if (Accepts(c, layerMask, queryTriggerInteraction) && c.shape.Distance(position) <= radius)
                {
                    found.Add(c);
                }
            }
            return found.ToArray();
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            foreach (Collider c in LiveColliders())
            {
                if (Accepts(c, layerMask, queryTriggerInteraction) && c.shape.Distance(position) <= radius)
                {
                    return true;
                }
            }
            return false;
        }

        // ---- Internals ------------------------------------------------------------------

        // Enabled colliders on active objects in loaded scenes (prefabs are in no scene).
        internal static List<Collider> LiveColliders()
        {
            List<Collider> live = new List<Collider>();
            foreach (Component c in Engine.s_components)
            {
                if (c is Collider collider && collider.enabled && !c.m_destroyed && c.m_gameObject.live)
                {
                    live.Add(collider);
                }
            }
            return live;
        }

        private static bool Accepts(Collider c, int layerMask, QueryTriggerInteraction query)
        {
            if ((layerMask & (1 << c.gameObject.layer)) == 0)
            {
                return false;
            }
            if (c.isTrigger)
            {
                return query == QueryTriggerInteraction.Collide || (query == QueryTriggerInteraction.UseGlobal && s_QueriesHitTriggers);
            }
            return true;
        }

        // A ray (radius 0) or sphere sweep; colliders that already hold or touch the start are
        // not hit, as in Unity.
        private static bool Cast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction query)
        {
            hitInfo = default(RaycastHit);
            float length = direction.magnitude;
            if (length < 1e-9f || maxDistance < 0f)
            {
                return false;
            }
            Vector3 dir = direction / length;
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in LiveColliders())
            {
                if (!Accepts(c, layerMask, query))
                {
                    continue;
                }
                Shape shape = c.shape;
                Bounds box = shape.Bounds();
                box.Expand(radius * 2f);
                if (!RayHitsBox(box, origin, dir, best))
                {
                    continue;
                }
                float t;
                Vector3 normal;
                Vector3 point;
                if (radius <= 0f)
                {
                    if (!shape.Raycast(origin, dir, best, out t, out normal))
                    {
                        continue;
                    }
                    point = origin + dir * t;
                }
                else
                {
                    if (shape.Distance(origin) <= radius || !shape.Sweep(origin, origin, radius, dir, best, out t, out normal, out point))
                    {
                        continue;
                    }
                }
                if (t <= best)
                {
                    best = t;
                    found = true;
                    hitInfo = new RaycastHit(c, point, normal, t);
                }
            }
            return found;
        }

        internal static bool RayHitsBox(Bounds box, Vector3 origin, Vector3 dir, float maxDistance)
        {
            Vector3 min = box.min;
            Vector3 max = box.max;
            float tmin = 0f;
            float tmax = maxDistance;
            for (int i = 0; i < 3; i++)
            {
                float o = origin[i], d = dir[i];
                if (Mathf.Abs(d) < 1e-9f)
                {
                    if (o < min[i] || o > max[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (min[i] - o) / d;
                float t2 = (max[i] - o) / d;
                if (t1 > t2)
                {
                    float tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                }
                tmin = Mathf.Max(tmin, t1);
                tmax = Mathf.Min(tmax, t2);
                if (tmin > tmax)
                {
                    return false;
                }
            }
            return true;
        }

        // Whether c moves (a CharacterController, or a collider with a Rigidbody): only pairs with
        // a mover and a trigger get trigger messages.
        private static bool IsMover(Collider c)
        {
            return c is CharacterController || c.attachedRigidbody != null;
        }

        // Called once a frame by Engine.Step after FixedUpdate: moves rigidbodies, then sends
        // OnTriggerEnter/Stay/Exit to both objects of each trigger pair (disabled scripts too).
        // Like Unity's physics step it does not run while time stands still (timeScale 0).
        internal static void Simulate()
        {
            float dt = Time.deltaTime;
            if (dt <= 0f)
            {
                return;
            }
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                body.Step(dt);
            }

            List<Collider> live = LiveColliders();
            HashSet<Pair> now = new HashSet<Pair>();
            List<Pair> order = new List<Pair>();
            for (int i = 0; i < live.Count; i++)
            {
                Collider x = live[i];
                if (!IsMover(x))
                {
                    continue;
                }
                Shape sx = x.shape;
                Bounds bx = sx.Bounds();
                for (int j = 0; j < live.Count; j++)
                {
                    Collider y = live[j];
                    // Pairs where neither side is a trigger are skipped. Unlike Unity's physics,
                    // nothing here resolves solid contacts or sends OnCollisionEnter,
                    // OnCollisionStay or OnCollisionExit.
                    if (i == j || (!x.isTrigger && !y.isTrigger) || x.gameObject == y.gameObject)
                    {
                        continue;
                    }
                    Rigidbody body = x.attachedRigidbody;
                    if (body != null && body == y.attachedRigidbody)
                    {
                        continue;
                    }
                    Shape sy = y.shape;
                    if (!bx.Intersects(sy.Bounds()) || !Shape.Overlap(sx, sy))
                    {
                        continue;
                    }
                    Pair pair = new Pair(y.isTrigger ? y : x, y.isTrigger ? x : y);
                    if (now.Add(pair))
                    {
                        order.Add(pair);
                    }
                }
            }

            List<Pair> gone = new List<Pair>();
            foreach (Pair pair in s_Pairs)
            {
                if (!now.Contains(pair))
                {
                    gone.Add(pair);
                }
            }
            HashSet<Pair> before = s_Pairs;
            s_Pairs = now;

            foreach (Pair pair in gone)
            {
                Send(pair, "OnTriggerExit");
            }
            foreach (Pair pair in order)
            {
                Send(pair, before.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            }
        }

        // Sends to the trigger's object, then to the other's; a destroyed or inactive side gets nothing.
        private static void Send(Pair pair, string message)
        {
            Deliver(pair.trigger, pair.other, message);
            Deliver(pair.other, pair.trigger, message);
        }

        private static void Deliver(Collider to, Collider other, string message)
        {
            if (to == null || !to.gameObject.activeInHierarchy)
            {
                return;
            }
            try
            {
                to.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // A trigger collider and the collider overlapping it; equal whichever order they come in.
        private struct Pair : IEquatable<Pair>
        {
            public readonly Collider trigger;
            public readonly Collider other;

            public Pair(Collider trigger, Collider other)
            {
                this.trigger = trigger;
                this.other = other;
            }

            public bool Equals(Pair p)
            {
                return (ReferenceEquals(trigger, p.trigger) && ReferenceEquals(other, p.other))
                    || (ReferenceEquals(trigger, p.other) && ReferenceEquals(other, p.trigger));
            }

            public override bool Equals(object obj)
            {
                return obj is Pair && Equals((Pair)obj);
            }

            public override int GetHashCode()
            {
                return RuntimeHelpers.GetHashCode(trigger) ^ RuntimeHelpers.GetHashCode(other);
            }
        }
    }
}
