// Stand-in for UnityEngine's ShaderVariantCollection, OcclusionPortal and Gizmos: plain state, nothing drawn.
namespace UnityEngine
{
    public class ShaderVariantCollection : Object
    {
        public bool isWarmedUp { get; private set; }

        /// <summary>
        /// Only sets isWarmedUp; unlike Unity, no shader variant is compiled.
        /// </summary>
        public void WarmUp()
        {
            isWarmedUp = true;
        }
    }

    public class OcclusionPortal : Component
    {
        [SerializeField] private bool m_Open = true;

        public bool open { get { return m_Open; } set { m_Open = value; } }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }
}
