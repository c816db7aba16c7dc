// Stand-in for UnityEngine's Renderer, MeshRenderer, MeshFilter and Mesh: plain state, no drawing.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material[] m_Materials = new Material[0];

        // Which slots already hold this renderer's own copy (made by the material(s) getters).
        [System.NonSerialized] private Material[] m_Instances = new Material[0];

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        internal override bool isEnabled
        {
            get { return m_Enabled; }
        }

        // Visible when enabled on an active object (there is no view test).
        public bool isVisible { get { return m_Enabled && gameObject.activeInHierarchy; } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[1];
                }
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; }
        }

        // The first access makes this renderer's own copy of the shared material, as in Unity.
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0)
                {
                    return null;
                }
                return Instance(0);
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                Material[] result = new Material[m_Materials.Length];
                for (int i = 0; i < result.Length; i++)
                {
                    result[i] = Instance(i);
                }
                return result;
            }
            set { sharedMaterials = value; }
        }

        private Material Instance(int index)
        {
            if (m_Instances.Length != m_Materials.Length)
            {
                System.Array.Resize(ref m_Instances, m_Materials.Length);
            }
            Material shared = m_Materials[index];
            if (shared == null || ReferenceEquals(shared, m_Instances[index]))
            {
                return shared;
            }
            Material copy = new Material(shared);
            copy.name = shared.name + " (Instance)";
            m_Materials[index] = copy;
            m_Instances[index] = copy;
            return copy;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    /// <summary>
    /// Holds no geometry, unlike Unity's Mesh, which carries vertices, triangles, normals and more.
    /// </summary>
    public class Mesh : Object
    {
    }

    /// <summary>
    /// Offers only sharedMesh, without the mesh property that Unity's MeshFilter uses to make a
    /// per-filter copy.
    /// </summary>
    public class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
    }
}
