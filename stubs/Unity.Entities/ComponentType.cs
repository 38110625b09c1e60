// Stand-in for Unity Entities (Unity.Entities): only what this project calls.
using System;

namespace Unity.Entities
{
    public struct ComponentType : IEquatable<ComponentType>
    {
        public enum AccessMode { ReadWrite, ReadOnly, Exclude }

        internal Type m_Type;
        public AccessMode AccessModeType;

        public ComponentType(Type type, AccessMode accessModeType = AccessMode.ReadWrite)
        {
            m_Type = type;
            AccessModeType = accessModeType;
        }

        public static ComponentType ReadOnly<T>() => new ComponentType(typeof(T), AccessMode.ReadOnly);
        public static implicit operator ComponentType(Type type) => new ComponentType(type);

        public Type GetManagedType() => m_Type;

        public static bool operator ==(ComponentType a, ComponentType b) => a.m_Type == b.m_Type && a.AccessModeType == b.AccessModeType;
        public static bool operator !=(ComponentType a, ComponentType b) => !(a == b);
        public bool Equals(ComponentType other) => this == other;
        public override bool Equals(object obj) => obj is ComponentType c && this == c;
        public override int GetHashCode() => (m_Type?.GetHashCode() ?? 0) * 3 + (int)AccessModeType;
        public override string ToString() => AccessModeType == AccessMode.ReadWrite ? m_Type?.Name : $"{m_Type?.Name} [{AccessModeType}]";
    }
}
