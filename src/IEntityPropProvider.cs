/*
 * Turns prefabs into entities; EntityPropProvider implements both calls.
 */
using Unity.Entities;
using UnityEngine;

namespace NORDEVEX
{
    public interface IEntityPropProvider
    {
        Entity ConvertEntity(GameObject prefab);
        Entity ConvertManagedEntity(GameObject prefab);
    }
}
