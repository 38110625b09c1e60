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

        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => m_Colors[nameID] = value;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => m_Colors.TryGetValue(nameID, out var v) ? v : new Color(0f, 0f, 0f, 0f);

        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);
        public void SetVector(int nameID, Vector4 value) => m_Vectors[nameID] = value;
        public Vector4 GetVector(string name) => GetVector(Shader.PropertyToID(name));
        public Vector4 GetVector(int nameID) => m_Vectors.TryGetValue(nameID, out var v) ? v : Vector4.zero;

        // The stand-in shader has the properties listed in the setup ("shaderProperties") and any set so far.
        public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));
        public bool HasProperty(int nameID) =>
            m_Floats.ContainsKey(nameID) || m_Colors.ContainsKey(nameID) || m_Vectors.ContainsKey(nameID) ||
            m_shaderProperties.Contains(Shader.NameOf(nameID));
    }
}
