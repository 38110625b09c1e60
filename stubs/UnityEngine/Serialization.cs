// Stand-in for the Unity engine (UnityEngine): which fields Unity's serializer stores, shared by Instantiate and the Host loader.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Serialization
    {
        private static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();

        // Public fields and [SerializeField] fields of the type and its base classes, when their type is serializable.
        internal static List<FieldInfo> Fields(Type type)
        {
            if (s_Fields.TryGetValue(type, out var list)) return list;
            list = new List<FieldInfo>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (var f in t.GetFields(flags))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (IsSerializableType(f.FieldType)) list.Add(f);
                }
            s_Fields[type] = list;
            return list;
        }

        internal static FieldInfo Field(Type type, string name) =>
            Fields(type).Find(f => f.Name == name) ?? Fields(type).Find(f => f.Name == "m_" + name);

        internal static bool IsSerializableType(Type t)
        {
            // A field typed object counts as serializable here, whereas Unity's serializer skips
            // plain object fields unless they carry [SerializeReference].
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(object)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializableType(t.GetElementType());
            // A List of Lists or of arrays passes this check, and so does an array of Lists, while
            // Unity skips such nested containers.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsPointer || t.IsByRef || typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal)) return false;
            if (t.IsDefined(typeof(SerializableAttribute), false)) return true;
            return t.IsValueType && t.Namespace != null && t.Namespace.StartsWith("Unity", StringComparison.Ordinal);
        }
    }
}
