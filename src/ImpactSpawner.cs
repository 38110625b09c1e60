/*
 * Looks up a configured muzzle entry by id, takes an instance from that prefab's shared pool at
 * the given pose, and hands it to DelayedPoolManager with the entry's duration. An id with no
 * usable entry spawns nothing.
 */
using System;
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

namespace NORDEVEX
{
    /// <summary>Spawns pooled muzzle effects by id and returns them to their pool after their duration.</summary>
    public class ImpactSpawner : MonoBehaviour, IImpactSpawner
    {
        [Serializable]
        public class MuzzleEffect
        {
            public MuzzleID muzzleID;
            public GameObject prefab;
            public float duration = 1f;
        }

        [SerializeField] private List<MuzzleEffect> muzzles = new List<MuzzleEffect>();

        public void SpawnMuzzle(MuzzleID muzzleID, Vector3 position, quaternion rotation)
        {
            // The first entry with that id and a non-null prefab wins, so an entry whose prefab is
            // missing is skipped rather than causing a failure.
            var muzzle = muzzles.Find(m => m.muzzleID == muzzleID && m.prefab != null);
            if (muzzle == null)
            {
                return;
            }

            var effect = PoolManager.GetPool(muzzle.prefab).RetrieveObject(position, rotation);
            DelayedPoolManager.Instance.AddToPoolLater(effect, muzzle.duration);
        }
    }
}
