// Stand-in for Unity Entities (Unity.Entities): only what this project calls.
using System;

namespace Unity.Entities
{
    public interface IComponentData { }

    /// <summary>Tag that hides an entity from queries.</summary>
    public struct Disabled : IComponentData { }

    /// <summary>Tag of a prefab entity: hidden from queries, dropped by Instantiate.</summary>
    public struct Prefab : IComponentData { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Assembly)]
    public sealed class DisableAutoCreationAttribute : Attribute { }
}
