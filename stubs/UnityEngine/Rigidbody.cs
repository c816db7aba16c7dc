// Stand-in for UnityEngine's Rigidbody and ForceMode: velocity and forces integrated once a frame, no gravity, no collision response.
namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    public class Rigidbody : Component
    {
        [SerializeField] private float m_Mass = 1f;
        [SerializeField] private bool m_IsKinematic;
        [SerializeField] private bool m_UseGravity = true;

        [System.NonSerialized] private Vector3 m_Velocity;
        [System.NonSerialized] private Vector3 m_Force;

        public float mass { get { return m_Mass; } set { m_Mass = value; } }
        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }

        // Kept as state only: the stand-in never applies gravity, since it has no collision response.
        public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }

        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Impulse:
                    m_Velocity += force / Mathf.Max(m_Mass, 1e-6f);
                    break;
                case ForceMode.VelocityChange:
                    m_Velocity += force;
                    break;
                case ForceMode.Acceleration:
                    m_Force += force * Mathf.Max(m_Mass, 1e-6f);
                    break;
                default:
                    m_Force += force;
                    break;
            }
        }

        public void MovePosition(Vector3 position)
        {
            transform.position = position;
        }

        // Called by Physics.Simulate: applies the forces added this frame and moves a
        // non-kinematic body by its velocity.
        internal void Step(float dt)
        {
            if (m_IsKinematic)
            {
                m_Force = Vector3.zero;
                return;
            }
            m_Velocity += m_Force / Mathf.Max(m_Mass, 1e-6f) * dt;
            m_Force = Vector3.zero;
            transform.position += m_Velocity * dt;
        }
    }
}
