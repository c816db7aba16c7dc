// Stand-in for UnityEngine's colliders (Collider, Box, Sphere, Capsule, Mesh as a box): world-space shapes, no engine.
namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private bool m_IsTrigger;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        internal override bool isEnabled
        {
            get { return m_Enabled; }
        }

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set { m_IsTrigger = value; }
        }

        // The Rigidbody on this object or the nearest parent that has one.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.GetComponent<Rigidbody>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        public Bounds bounds
        {
            // Gives the box around the world-space shape even when the collider is disabled or its
            // object is inactive; Unity instead gives an empty bounding box in those cases.
            get { return shape.Bounds(); }
        }

        // The point on (or inside) the collider nearest to position; position itself when inside.
        public Vector3 ClosestPoint(Vector3 position)
        {
            // Answers for every collider here, with a mesh collider treated as its local box.
            // Unity computes this only for box, sphere and capsule colliders and for convex mesh
            // colliders.
            return shape.Closest(position);
        }

        // The world-space shape, computed from the transform each time it is asked for.
        internal virtual Shape shape
        {
            get { return Shape.Sphere(transform.position, 0f); }
        }

        internal static float MaxAbs(float a, float b)
        {
            return Mathf.Max(Mathf.Abs(a), Mathf.Abs(b));
        }

        internal Shape BoxShape(Vector3 center, Vector3 size)
        {
            Transform t = transform;
            Vector3 scale = t.lossyScale;
            Vector3 extents = new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), Mathf.Abs(size.z * scale.z)) * 0.5f;
            return Shape.Box(t.TransformPoint(center), t.rotation, extents);
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private Vector3 m_Size = Vector3.one;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public Vector3 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        internal override Shape shape
        {
            get { return BoxShape(m_Center, m_Size); }
        }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private float m_Radius = 0.5f;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        internal override Shape shape
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float scale = MaxAbs(MaxAbs(s.x, s.y), s.z);
                return Shape.Sphere(transform.TransformPoint(m_Center), m_Radius * scale);
            }
        }
    }

    public class CapsuleCollider : Collider
    {
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private float m_Radius = 0.5f;
        [SerializeField] private float m_Height = 2f;
        [SerializeField] private int m_Direction = 1;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        public float height
        {
            get { return m_Height; }
            set { m_Height = value; }
        }

        // The local axis of the capsule: 0 = X, 1 = Y, 2 = Z.
        public int direction
        {
            get { return m_Direction; }
            set { m_Direction = value; }
        }

        internal override Shape shape
        {
            get
            {
                Transform t = transform;
                Vector3 s = t.lossyScale;
                Vector3 axis = m_Direction == 0 ? Vector3.right : m_Direction == 2 ? Vector3.forward : Vector3.up;
                float along = m_Direction == 0 ? Mathf.Abs(s.x) : m_Direction == 2 ? Mathf.Abs(s.z) : Mathf.Abs(s.y);
                float across = m_Direction == 0 ? MaxAbs(s.y, s.z) : m_Direction == 2 ? MaxAbs(s.x, s.y) : MaxAbs(s.x, s.z);
                float radius = m_Radius * across;
                float half = Mathf.Max(0f, m_Height * along * 0.5f - radius);
                Vector3 c = t.TransformPoint(m_Center);
                Vector3 w = t.rotation * axis * half;
                return Shape.Capsule(c - w, c + w, radius);
            }
        }
    }

    // A mesh collider stands in as the box of its bounds: `center` and `size` (stand-in only) are
    // local, like a BoxCollider's.
    public class MeshCollider : Collider
    {
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private Vector3 m_Size = Vector3.one;

        // Stand-in only: the local centre of the mesh's bounds.
        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        // Stand-in only: the local size of the mesh's bounds.
        public Vector3 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        internal override Shape shape
        {
            get { return BoxShape(m_Center, m_Size); }
        }
    }

    // A convex world-space shape: an oriented box, or a capsule (a sphere when a == b).
    internal struct Shape
    {
        public bool isBox;
        public Vector3 center;
        public Quaternion rotation;
        public Vector3 extents;
        public Vector3 a;
        public Vector3 b;
        public float radius;

        public static Shape Box(Vector3 center, Quaternion rotation, Vector3 extents)
        {
            return new Shape { isBox = true, center = center, rotation = rotation, extents = extents };
        }

        public static Shape Capsule(Vector3 a, Vector3 b, float radius)
        {
            return new Shape { a = a, b = b, radius = radius, center = (a + b) * 0.5f, rotation = Quaternion.identity };
        }

        public static Shape Sphere(Vector3 center, float radius)
        {
            return Capsule(center, center, radius);
        }

        public Vector3 Closest(Vector3 p)
        {
            if (isBox)
            {
                Vector3 l = Quaternion.Inverse(rotation) * (p - center);
                l.x = Mathf.Clamp(l.x, -extents.x, extents.x);
                l.y = Mathf.Clamp(l.y, -extents.y, extents.y);
                l.z = Mathf.Clamp(l.z, -extents.z, extents.z);
                Vector3 q = center + rotation * l;
                return (q - p).sqrMagnitude < 1e-12f ? p : q;
            }
            Vector3 s = SegmentClosest(a, b, p);
            Vector3 d = p - s;
            float m = d.magnitude;
            return m <= radius ? p : s + d * (radius / m);
        }

        public Bounds Bounds()
        {
            if (isBox)
            {
                Vector3 x = rotation * new Vector3(extents.x, 0f, 0f);
                Vector3 y = rotation * new Vector3(0f, extents.y, 0f);
                Vector3 z = rotation * new Vector3(0f, 0f, extents.z);
                Vector3 e = new Vector3(
                    Mathf.Abs(x.x) + Mathf.Abs(y.x) + Mathf.Abs(z.x),
                    Mathf.Abs(x.y) + Mathf.Abs(y.y) + Mathf.Abs(z.y),
                    Mathf.Abs(x.z) + Mathf.Abs(y.z) + Mathf.Abs(z.z));
                return new Bounds(center, e * 2f);
            }
            Vector3 min = Vector3.Min(a, b) - Vector3.one * radius;
            Vector3 max = Vector3.Max(a, b) + Vector3.one * radius;
            return new Bounds((min + max) * 0.5f, max - min);
        }

        // Distance from p to the shape (0 inside).
        public float Distance(Vector3 p)
        {
            return (p - Closest(p)).magnitude;
        }

        // The ray (dir normalized) entering the shape at 0 <= t <= maxDistance; a ray starting
        // inside does not hit, as in Unity.
        public bool Raycast(Vector3 origin, Vector3 dir, float maxDistance, out float t, out Vector3 normal)
        {
            t = 0f;
            normal = Vector3.zero;
            if (isBox)
            {
                Quaternion inv = Quaternion.Inverse(rotation);
                Vector3 o = inv * (origin - center);
                Vector3 d = inv * dir;
                float tmin = float.NegativeInfinity;
                float tmax = float.PositiveInfinity;
                int axis = -1;
                float sign = 0f;
                for (int i = 0; i < 3; i++)
                {
                    float oi = o[i], di = d[i], ei = extents[i];
                    if (Mathf.Abs(di) < 1e-9f)
                    {
                        if (oi < -ei || oi > ei)
                        {
                            return false;
                        }
                        continue;
                    }
                    float t1 = (-ei - oi) / di;
                    float t2 = (ei - oi) / di;
                    if (t1 > t2)
                    {
                        float tmp = t1;
                        t1 = t2;
                        t2 = tmp;
                    }
                    if (t1 > tmin)
                    {
                        tmin = t1;
                        axis = i;
                        sign = di > 0f ? -1f : 1f;
                    }
                    tmax = Mathf.Min(tmax, t2);
                }
                if (axis < 0 || tmax < tmin || tmin < 0f || tmin > maxDistance)
                {
                    return false;
                }
                Vector3 n = Vector3.zero;
                n[axis] = sign;
                t = tmin;
                normal = rotation * n;
                return true;
            }
            if (Distance(origin) <= 0f)
            {
                return false;
            }
            float best = float.PositiveInfinity;
            SphereHit(origin, dir, a, ref best);
            SphereHit(origin, dir, b, ref best);
            Vector3 ba = b - a;
            float baba = Vector3.Dot(ba, ba);
            if (baba > 1e-12f)
            {
                Vector3 oa = origin - a;
                float bard = Vector3.Dot(ba, dir);
                float baoa = Vector3.Dot(ba, oa);
                float rdoa = Vector3.Dot(dir, oa);
                float oaoa = Vector3.Dot(oa, oa);
                float qa = baba - bard * bard;
                float qb = baba * rdoa - baoa * bard;
                float qc = baba * oaoa - baoa * baoa - radius * radius * baba;
                float h = qb * qb - qa * qc;
                if (qa > 1e-12f && h >= 0f)
                {
                    float tc = (-qb - Mathf.Sqrt(h)) / qa;
                    float y = baoa + tc * bard;
                    if (tc >= 0f && y > 0f && y < baba && tc < best)
                    {
                        best = tc;
                    }
                }
            }
            if (best > maxDistance)
            {
                return false;
            }
            t = best;
            Vector3 point = origin + dir * t;
            normal = (point - SegmentClosest(a, b, point)).normalized;
            return true;
        }

        private void SphereHit(Vector3 origin, Vector3 dir, Vector3 c, ref float best)
        {
            Vector3 oc = origin - c;
            float qb = Vector3.Dot(oc, dir);
            float qc = Vector3.Dot(oc, oc) - radius * radius;
            float h = qb * qb - qc;
            if (h < 0f)
            {
                return;
            }
            float t = -qb - Mathf.Sqrt(h);
            if (t >= 0f && t < best)
            {
                best = t;
            }
        }

        // Closest points between the segment p0-p1 and the shape; returns their distance
        // (0 when the segment touches or enters the shape).
        public float SegmentDistance(Vector3 p0, Vector3 p1, out Vector3 onSegment, out Vector3 onShape)
        {
            if (!isBox)
            {
                SegmentSegment(p0, p1, a, b, out onSegment, out Vector3 core);
                Vector3 d = onSegment - core;
                float m = d.magnitude;
                if (m <= radius)
                {
                    onShape = onSegment;
                    return 0f;
                }
                onShape = core + d * (radius / m);
                return m - radius;
            }
            Vector3 p = SegmentClosest(p0, p1, center);
            Vector3 q = Closest(p);
            for (int i = 0; i < 24; i++)
            {
                Vector3 next = SegmentClosest(p0, p1, q);
                if ((next - p).sqrMagnitude < 1e-14f)
                {
                    break;
                }
                p = next;
                q = Closest(p);
            }
            onSegment = p;
            onShape = q;
            return (p - q).magnitude;
        }

        // Whether two shapes overlap (touching counts).
        public static bool Overlap(Shape x, Shape y)
        {
            if (!x.isBox)
            {
                return y.SegmentDistance(x.a, x.b, out _, out _) <= x.radius + 1e-5f;
            }
            if (!y.isBox)
            {
                return x.SegmentDistance(y.a, y.b, out _, out _) <= y.radius + 1e-5f;
            }
            Vector3 p = x.center;
            for (int i = 0; i < 32; i++)
            {
                Vector3 q = y.Closest(p);
                if ((q - p).sqrMagnitude < 1e-10f)
                {
                    return true;
                }
                Vector3 next = x.Closest(q);
                if ((next - q).sqrMagnitude < 1e-10f)
                {
                    return true;
                }
                if ((next - p).sqrMagnitude < 1e-14f)
                {
                    break;
                }
                p = next;
            }
            return false;
        }

        // Sweeps the segment p0-p1 inflated by r along dir (normalized) up to maxDistance.
        // A shape already within r is hit at 0 only when the motion heads into it.
        public bool Sweep(Vector3 p0, Vector3 p1, float r, Vector3 dir, float maxDistance, out float t, out Vector3 normal, out Vector3 point)
        {
            t = 0f;
            for (int i = 0; i < 48; i++)
            {
                Vector3 offset = dir * t;
                float d = SegmentDistance(p0 + offset, p1 + offset, out Vector3 ps, out Vector3 qs);
                float gap = d - r;
                if (gap <= 1e-4f)
                {
                    point = qs;
                    normal = d > 1e-6f ? (ps - qs) / d : -dir;
                    if (i == 0 && Vector3.Dot(dir, normal) >= -1e-5f)
                    {
                        return false;
                    }
                    return true;
                }
                t += gap;
                if (t > maxDistance)
                {
                    break;
                }
            }
            normal = Vector3.zero;
            point = Vector3.zero;
            return false;
        }

        public static Vector3 SegmentClosest(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float len = Vector3.Dot(ab, ab);
            if (len < 1e-12f)
            {
                return a;
            }
            return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len);
        }

        // Closest points between segments p1-q1 and p2-q2 (Ericson, Real-Time Collision Detection 5.1.9).
        public static void SegmentSegment(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2)
        {
            Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
            float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r);
            float s, t;
            if (a < 1e-12f && e < 1e-12f)
            {
                c1 = p1;
                c2 = p2;
                return;
            }
            if (a < 1e-12f)
            {
                s = 0f;
                t = Mathf.Clamp01(f / e);
            }
            else
            {
                float c = Vector3.Dot(d1, r);
                if (e < 1e-12f)
                {
                    t = 0f;
                    s = Mathf.Clamp01(-c / a);
                }
                else
                {
                    float b = Vector3.Dot(d1, d2);
                    float denom = a * e - b * b;
                    s = denom > 1e-12f ? Mathf.Clamp01((b * f - c * e) / denom) : 0f;
                    t = (b * s + f) / e;
                    if (t < 0f)
                    {
                        t = 0f;
                        s = Mathf.Clamp01(-c / a);
                    }
                    else if (t > 1f)
                    {
                        t = 1f;
                        s = Mathf.Clamp01((b - c) / a);
                    }
                }
            }
            c1 = p1 + d1 * s;
            c2 = p2 + d2 * t;
        }
    }
}
