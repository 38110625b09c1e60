// Stand-in for the Unity engine (UnityEngine): only what this project calls.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    // Keeps its parameters; each Set logs "animator <object>: <parameter> = <value>".
    public sealed class Animator : Behaviour
    {
        private static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();
        private readonly Dictionary<int, object> m_Parameters = new Dictionary<int, object>();
        [SerializeField] private float m_speed = 1f;

        public float speed { get => m_speed; set => m_speed = value; }

        // FNV-1a of the name: the same name always gives the same id.
        public static int StringToHash(string name)
        {
            uint h = 2166136261u;
            foreach (char c in name)
            {
                h ^= c;
                h *= 16777619u;
            }
            s_Names[(int)h] = name;
            return (int)h;
        }

        private void Set(int id, object value, string shown)
        {
            m_Parameters[id] = value;
            string param = s_Names.TryGetValue(id, out var n) ? n : id.ToString(CultureInfo.InvariantCulture);
            Debug.Log("animator " + name + ": " + param + " = " + shown);
        }

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) => Set(id, true, "trigger");

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => Set(id, value, value ? "true" : "false");
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => m_Parameters.TryGetValue(id, out var v) && v is bool b && b;

        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) => Set(id, value, value.ToString("0.###", CultureInfo.InvariantCulture));
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => m_Parameters.TryGetValue(id, out var v) && v is float f ? f : 0f;

        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
        public void SetInteger(int id, int value) => Set(id, value, value.ToString(CultureInfo.InvariantCulture));
    }
}
