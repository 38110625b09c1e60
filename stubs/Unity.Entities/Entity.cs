// Stand-in for Unity Entities (Unity.Entities): only what this project calls.
using System;

namespace Unity.Entities
{
    public struct Entity : IEquatable<Entity>, IComparable<Entity>
    {
        public int Index;
        public int Version;

        public static Entity Null => new Entity();

        public static bool operator ==(Entity a, Entity b) => a.Index == b.Index && a.Version == b.Version;
        public static bool operator !=(Entity a, Entity b) => !(a == b);
        public bool Equals(Entity other) => this == other;
        public override bool Equals(object obj) => obj is Entity e && this == e;
        public override int GetHashCode() => Index;
        public int CompareTo(Entity other) => Index != other.Index ? Index.CompareTo(other.Index) : Version.CompareTo(other.Version);
        public override string ToString() => this == Null ? "Entity.Null" : $"Entity({Index}:{Version})";
    }
}
