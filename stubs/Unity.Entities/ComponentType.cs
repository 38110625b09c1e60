// Stand-in for Unity Entities (Unity.Entities): only what this project calls.
using System;

namespace Unity.Entities
{
    public struct ComponentType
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

        public override string ToString() => AccessModeType == AccessMode.ReadWrite ? m_Type?.Name : $"{m_Type?.Name} [{AccessModeType}]";
    }
}
