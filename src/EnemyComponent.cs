using Unity.Entities;

namespace NORDEVEX
{
    /// <summary>Tag of enemy entities, found by the proximity provider.</summary>
    public struct EnemyComponent : IComponentData
    {
    }
}
