// Stand-in for the Unity engine (UnityEngine): only what this project calls.
using System.Collections.Generic;

namespace UnityEngine
{
    // Keeps shader property values (a float that changes logs one line, as it changes what is drawn).
    public class Material : Object
    {
        [SerializeField] private List<string> m_shaderProperties = new List<string>();
        private readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        private readonly Dictionary<int, Vector4> m_Vectors = new Dictionary<int, Vector4>();
        private readonly Dictionary<int, Color> m_Colors = new Dictionary<int, Color>();

        private Material() { }

        public Material(Material source)
        {
            name = source.name;
            m_shaderProperties = new List<string>(source.m_shaderProperties);
            m_Floats = new Dictionary<int, float>(source.m_Floats);
            m_Vectors = new Dictionary<int, Vector4>(source.m_Vectors);
            m_Colors = new Dictionary<int, Color>(source.m_Colors);
        }

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value)
        {
            if (m_Floats.TryGetValue(nameID, out var old) && old == value) return;
            m_Floats[nameID] = value;
            Debug.Log("material " + name + ": " + Shader.NameOf(nameID) + " = " + value.ToString("0.###"));
        }
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => m_Floats.TryGetValue(nameID, out var v) ? v : 0f;

        public void SetColor(int nameID, Color value) => m_Colors[nameID] = value;
        public void SetVector(int nameID, Vector4 value) => m_Vectors[nameID] = value;
    }
}
