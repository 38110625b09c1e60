/*
 * Serializable burst settings: seconds between shots, and jitter for aim, angle and spawn
 * position.
 */
using System;
using UnityEngine;

namespace NORDEVEX.WeaponSystem
{
    [Serializable]
    public class BurstShotConfiguration
    {
        public float intervalPerShot = 0.1f;
        public Vector3 aimJitter;
        public Vector3 angleJitter;
        public Vector3 spawnPositionJitter;
    }
}
