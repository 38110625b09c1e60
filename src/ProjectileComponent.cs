/*
 * Per-projectile ECS state. ProjectileSystem reads direction, speed, speedIncreaseOverTime,
 * changeCleanDistance and cleanDistance, and accumulates speed and travelledDistance. The system
 * does not read the other fields.
 */
using Unity.Entities;
using Unity.Mathematics;

namespace NORDEVEX
{
    public struct ProjectileComponent : IComponentData
    {
        public ProjectileOrbitType projectileOrbitType;
        public ImpactType impactType;
        /// <summary>
        /// The direction need not be unit length, because the system normalizes it; a zero vector
        /// leaves the projectile in place.
        /// </summary>
        public float3 direction;
        public float speed;
        public float speedIncreaseOverTime;
        public bool destroyManual;
        public bool lockAtGroundLevel;
        public bool lockAtGroundLevelHandle;
        public bool changeCleanDistance;
        public float cleanDistance;
        /// <summary>
        /// Grows by speed × deltaTime each frame and is compared with cleanDistance.
        /// </summary>
        public float travelledDistance;
        public ProjectileCleanMode cleanMode;
        public ProjectileParticleKeepTrail particleKeepTrail;
        public float t;
        public float3 startPosition;
        public float3 p2;
        public float3 p3;
        public float3 targetPosition;
        public quaternion offsetRotate;
        public bool orientAlongCurve;
        public int bounces;
        public float bounceDamageReduction;
        public bool homing;
        public Entity targetEntity;
        public float speedHomingRotate;
        public float delayHoming;
        public float3 previousHomingDirection;
        public float tweenTime;
        public InterporlationEases appearEase;
        public bool vibrate;
    }
}
