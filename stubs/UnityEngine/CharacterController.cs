// Stand-in for UnityEngine's CharacterController (capsule collide-and-slide Move, steps, CollisionFlags, ControllerColliderHit): plain, no engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        Above = 2,
        Below = 4,
        CollidedSides = 1,
        CollidedAbove = 2,
        CollidedBelow = 4
    }

    public class ControllerColliderHit
    {
        internal CharacterController m_Controller;
        internal Collider m_Collider;
        internal Vector3 m_Point;
        internal Vector3 m_Normal;
        internal Vector3 m_MoveDirection;
        internal float m_MoveLength;

        public CharacterController controller { get { return m_Controller; } }
        public Collider collider { get { return m_Collider; } }
        public Rigidbody rigidbody { get { return m_Collider.attachedRigidbody; } }
        public GameObject gameObject { get { return m_Collider.gameObject; } }
        public Transform transform { get { return m_Collider.transform; } }
        public Vector3 point { get { return m_Point; } }
        public Vector3 normal { get { return m_Normal; } }
        public Vector3 moveDirection { get { return m_MoveDirection; } }
        public float moveLength { get { return m_MoveLength; } }
    }

    // An upright capsule. Move sweeps it in three passes (up by stepOffset when grounded and
    // walking, then sideways, then down), keeping skinWidth off solid (non-trigger) colliders and
    // sliding along them; colliders on this object and its children are ignored.
    public class CharacterController : Collider
    {
        [SerializeField] private float m_Height = 2f;
        [SerializeField] private float m_Radius = 0.5f;
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private float m_SlopeLimit = 45f;
        [SerializeField] private float m_StepOffset = 0.3f;
        [SerializeField] private float m_SkinWidth = 0.08f;
        /// <summary>
        /// No public minMoveDistance property is offered for this field, unlike Unity's
        /// CharacterController, which lets callers read and set it.
        /// </summary>
        [SerializeField] private float m_MinMoveDistance = 0.001f;

        [NonSerialized] private CollisionFlags m_Flags;
        [NonSerialized] private Vector3 m_Velocity;
        [NonSerialized] private float m_StepTop;

        public float height { get { return m_Height; } set { m_Height = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }
        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float slopeLimit { get { return m_SlopeLimit; } set { m_SlopeLimit = value; } }
        public float stepOffset { get { return m_StepOffset; } set { m_StepOffset = value; } }
        public float skinWidth { get { return m_SkinWidth; } set { m_SkinWidth = value; } }

        public CollisionFlags collisionFlags { get { return m_Flags; } }
        public bool isGrounded { get { return (m_Flags & CollisionFlags.Below) != 0; } }
        public Vector3 velocity { get { return m_Velocity; } }

        internal override Shape shape
        {
            get
            {
                GetSegment(transform.position, out Vector3 a, out Vector3 b, out float r);
                return Shape.Capsule(a, b, r);
            }
        }

        private void GetSegment(Vector3 position, out Vector3 a, out Vector3 b, out float r)
        {
            Vector3 s = transform.lossyScale;
            r = m_Radius * MaxAbs(s.x, s.z);
            float half = Mathf.Max(0f, m_Height * Mathf.Abs(s.y) * 0.5f - r);
            Vector3 c = position + Vector3.Scale(m_Center, s);
            a = c - Vector3.up * half;
            b = c + Vector3.up * half;
        }

        /// <summary>
        /// Move is the only way to drive this stub; Unity's CharacterController also has
        /// SimpleMove, which applies gravity itself and ignores the vertical part of the given
        /// speed.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            if (!enabled || !gameObject.activeInHierarchy)
            {
                Debug.LogWarning("CharacterController.Move called on inactive controller");
                return CollisionFlags.None;
            }
            Transform t = transform;
            Vector3 start = t.position;
            if (motion.magnitude < m_MinMoveDistance)
            {
                m_Flags = CollisionFlags.None;
                m_Velocity = Vector3.zero;
                return m_Flags;
            }

            List<Collider> solids = new List<Collider>();
            foreach (Collider c in Physics.LiveColliders())
            {
                if (!c.isTrigger && !c.transform.IsChildOf(t))
                {
                    solids.Add(c);
                }
            }
            List<ControllerColliderHit> hits = new List<ControllerColliderHit>();
            CollisionFlags flags = CollisionFlags.None;
            Vector3 pos = Depenetrate(start, solids);

            Vector3 side = new Vector3(motion.x, 0f, motion.z);
            float up = Mathf.Max(0f, motion.y);
            float down = Mathf.Max(0f, -motion.y);
            float step = side.sqrMagnitude > 0f && (m_Flags & CollisionFlags.Below) != 0 ? m_StepOffset : 0f;
            Vector3 dir = motion.normalized;

            float y0 = pos.y;
            GetSegment(pos, out Vector3 foot, out _, out float footRadius);
            m_StepTop = foot.y - footRadius + step;
            if (Pass(ref pos, Vector3.up * (up + step), 0, solids, dir, hits) && up > 0f)
            {
                flags |= CollisionFlags.Above;
            }
            float stepped = Mathf.Max(0f, pos.y - y0 - up);
            if (Pass(ref pos, side, 1, solids, dir, hits))
            {
                flags |= CollisionFlags.Sides;
            }
            if (Pass(ref pos, Vector3.down * (down + stepped), 2, solids, dir, hits))
            {
                flags |= CollisionFlags.Below;
            }

            t.position = pos;
            m_Flags = flags;
            m_Velocity = Time.deltaTime > 0f ? (pos - start) / Time.deltaTime : Vector3.zero;
            foreach (ControllerColliderHit hit in hits)
            {
                gameObject.SendMessage("OnControllerColliderHit", hit, SendMessageOptions.DontRequireReceiver);
            }
            return flags;
        }

        // One sweep-and-slide pass (0 up, 1 sideways, 2 down); true when it touched something.
        private bool Pass(ref Vector3 pos, Vector3 motion, int kind, List<Collider> solids, Vector3 moveDirection, List<ControllerColliderHit> hits)
        {
            bool touched = false;
            float walkable = Mathf.Cos(m_SlopeLimit * Mathf.Deg2Rad);
            Vector3 remaining = motion;
            for (int i = 0; i < 5; i++)
            {
                float length = remaining.magnitude;
                if (length < 1e-6f)
                {
                    break;
                }
                Vector3 dir = remaining / length;
                if (!Sweep(pos, dir, length, solids, out float t, out Vector3 normal, out Vector3 point, out Collider collider))
                {
                    pos += remaining;
                    break;
                }
                pos += dir * t;
                touched = kind != 2 || normal.y > 0f || touched;
                hits.Add(new ControllerColliderHit
                {
                    m_Controller = this,
                    m_Collider = collider,
                    m_Point = point,
                    m_Normal = normal,
                    m_MoveDirection = moveDirection,
                    m_MoveLength = t
                });
                Vector3 left = remaining - dir * t;
                // Landing counts on walkable ground, and on any edge no higher than the step
                // offset above the feet (a stair edge is climbed whatever its contact normal).
                if (kind == 2 && (normal.y >= walkable || (normal.y > 0f && point.y <= m_StepTop)))
                {
                    break;
                }
                Vector3 plane = normal;
                if (kind == 1 && normal.y < walkable)
                {
                    // Steep surfaces are walls when walking: no climbing them.
                    plane.y = 0f;
                    plane = plane.sqrMagnitude > 1e-8f ? plane.normalized : normal;
                }
                remaining = left - plane * Vector3.Dot(left, plane);
                if (kind == 1)
                {
                    remaining.y = Mathf.Max(0f, remaining.y);
                }
            }
            return touched;
        }

        private bool Sweep(Vector3 pos, Vector3 dir, float length, List<Collider> solids, out float best, out Vector3 normal, out Vector3 point, out Collider hit)
        {
            GetSegment(pos, out Vector3 a, out Vector3 b, out float r);
            float inflated = r + m_SkinWidth;
            Bounds swept = new Bounds((a + b) * 0.5f, b - a);
            swept.Encapsulate(new Bounds((a + b) * 0.5f + dir * length, b - a));
            swept.Expand(inflated * 2f + 0.01f);
            best = length;
            normal = Vector3.zero;
            point = Vector3.zero;
            hit = null;
            foreach (Collider c in solids)
            {
                Shape s = c.shape;
                if (!swept.Intersects(s.Bounds()))
                {
                    continue;
                }
                if (s.Sweep(a, b, inflated, dir, best, out float t, out Vector3 n, out Vector3 p) && t <= best)
                {
                    best = t;
                    normal = n;
                    point = p;
                    hit = c;
                }
            }
            return hit != null;
        }

        // Pushes the capsule out of solid colliders it already overlaps (after a teleport or a
        // height change), to skinWidth off them.
        private Vector3 Depenetrate(Vector3 pos, List<Collider> solids)
        {
            for (int pass = 0; pass < 4; pass++)
            {
                bool moved = false;
                foreach (Collider c in solids)
                {
                    GetSegment(pos, out Vector3 a, out Vector3 b, out float r);
                    float d = c.shape.SegmentDistance(a, b, out Vector3 ps, out Vector3 qs);
                    if (d >= r || d < 1e-6f)
                    {
                        continue;
                    }
                    pos += (ps - qs) / d * (r + m_SkinWidth - d);
                    moved = true;
                }
                if (!moved)
                {
                    break;
                }
            }
            return pos;
        }
    }
}
