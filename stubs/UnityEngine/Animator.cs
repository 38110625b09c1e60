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

        public void SetBool(int id, bool value) => Set(id, value, value ? "true" : "false");
        public void SetFloat(int id, float value) => Set(id, value, value.ToString("0.###", CultureInfo.InvariantCulture));
    }
}
