// Stand-in for the Unity engine (UnityEngine): only what this project calls.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool m_enabled = true;
        [SerializeField] private Material m_sharedMaterial;
        private bool m_Instanced;

        public bool enabled { get => m_enabled; set => m_enabled = value; }

        // The first read makes a copy for this renderer only, named "<name> (Instance)".
        public Material material
        {
            get
            {
                if (!m_Instanced && m_sharedMaterial != null)
                {
                    m_sharedMaterial = new Material(m_sharedMaterial) { name = m_sharedMaterial.name + " (Instance)" };
                    m_Instanced = true;
                }
                return m_sharedMaterial;
            }
            set
            {
                m_sharedMaterial = value;
                m_Instanced = true;
            }
        }
    }

    public class MeshRenderer : Renderer { }
}
