// Stand-in for UnityEngine's Light: plain state, no lighting.
namespace UnityEngine
{
    public class Light : Behaviour
    {
        [SerializeField] private float m_Intensity = 1f;

        public float intensity { get { return m_Intensity; } set { m_Intensity = value; } }
    }
}
