/*
 * Spawns a muzzle by id at a given position and rotation.
 */
using Unity.Mathematics;
using UnityEngine;

namespace NORDEVEX
{
    public interface IImpactSpawner
    {
        void SpawnMuzzle(MuzzleID muzzleID, Vector3 position, quaternion rotation);
    }
}
