/*
 * Fires an instant beam that pairs a visual emitter with an ECS entity carrying the hit.
 * SpawnProjectile extends the beam along the aim direction to the weapon's full range, records it
 * in _beams and spawns a collider entity stretched to that length. Update counts down each beam,
 * turning off particles after fadeDuration and destroying the emitter after beamDuration. Setup
 * must run first because it converts the casting prefab and captures the box geometry that the
 * stretch relies on. OnDestroy destroys any emitters still alive.
 */
using System;
using System.Collections.Generic;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using UnityEngine;
using DG.Tweening;
using VContainer;

namespace NORDEVEX
{
    public class BeamBehavior : RangedWeaponBehavior
    {
        [SerializeField] private float beamDuration = 0.5f;
        [SerializeField] private float fadeDuration = 0.4f;
        /// <summary>
        /// Length in world units that the casting prefab's collider covers at scale 1; each shot's
        /// collider is scaled relative to it.
        /// </summary>
        [SerializeField] private float castingEntityDefaultLength = 10.0f;
        /// <summary>
        /// When true, live beams follow the weapon's mounting transform each frame while keeping
        /// their stored target point.
        /// </summary>
        [SerializeField] private bool updateSourcePosition = false;
        [SerializeField] private BeamEmitterV2 beamPrefab;
        [SerializeField] private GameObject castingEntityPrefab;
        
        [Inject] private IEntityPropProvider _entityPropProvider;

        /// <summary>
        /// Per-beam countdown record; lifetime and fadeDuration are decremented every frame in
        /// Update.
        /// </summary>
        public class BeamInfo
        {
            public BeamEmitterV2 emitter;
            public float lifetime;
            public float fadeDuration;
            public Vector3 targetposition;
        }

        private List<BeamInfo> _beams = new List<BeamInfo>();
        private Vector3 _sourcePosition, _targetPosition;
        
        private BoxColliderDynamic _boxColliderDynamic;
        private Entity attackEntity;
        public override void Setup(StandardRangedWeapon rangedWeapon)
        {
            base.Setup(rangedWeapon);
            attackEntity = _entityPropProvider.ConvertEntity(castingEntityPrefab);
            _boxColliderDynamic = new BoxColliderDynamic();
            // Captures the prefab's box geometry at scale 1 so later shots can resize the collider
            // along a single axis.
            _boxColliderDynamic.GetDefaultBoxGeometry(World.DefaultGameObjectInjectionWorld.EntityManager,attackEntity,1.0f);
        }
        private void OnDestroy()
        {
            foreach (var beam in _beams)
            {
                if (beam.emitter)
                {
                    Destroy(beam.emitter.gameObject);
                }
            }
            _beams.Clear();
        }
        
        public override void SpawnProjectile(Vector3 sourcePosition, Vector3 targetPosition)
        {
            var emitter = Instantiate(beamPrefab);
            var emitterObj = emitter.gameObject;
            emitter.BeamDuration = beamDuration;

            // One direction is used for both the emitter rotation and the collider entity's
            // rotation.
            var dir = (targetPosition - sourcePosition).ToPinnedY().normalized;

            var range = rangedWeapon.WeaponStatProvider.GetWeaponRange(rangedWeapon.WeaponData, rangedWeapon.InstancedItem.Rarity, rangedWeapon.InstancedItem);
            // The beam always reaches full range however close the target is: with dir (1,0,0) and
            // range 10, the endpoint is (10, target.y, 0) measured from the source, keeping the
            // original target's height.
            var newTargetPosition = sourcePosition + dir * range;
            newTargetPosition.y = targetPosition.y;
            
            emitterObj.transform.rotation = Quaternion.LookRotation(dir, Vector3.up);
            emitterObj.transform.position = sourcePosition;

            emitter.BeamTarget.position = newTargetPosition;
            
            _sourcePosition = sourcePosition;
            _targetPosition = newTargetPosition;
            
            _beams.Add(new BeamInfo()
            {
                emitter = emitter,
                fadeDuration = fadeDuration,
                lifetime = beamDuration,
                targetposition = newTargetPosition
            });
            
            // Refreshes the emitter right after its transform and target are set.
            emitter.UpdateBeam();
            
            
            SpawnCastingEntity(sourcePosition,newTargetPosition,dir);
        }

        private void SpawnCastingEntity(Vector3 sourcePosition, Vector3 beamTargetPos, Vector3 direction)
        {
            var entityManager = World.DefaultGameObjectInjectionWorld.EntityManager;
            var entity = entityManager.Instantiate(attackEntity);
            
            // Heights are zeroed, so length is horizontal distance only and the entity is placed
            // at y = 0.
            sourcePosition.y = 0;
            beamTargetPos.y = 0;
            // A 25-unit beam with the default length of 10 gives 2.5, stretching the collider 2.5
            // times along Z.
            var length = Vector3.Distance(sourcePosition, beamTargetPos) / castingEntityDefaultLength;

            entityManager.SetComponentData(entity, new Translation() { Value = sourcePosition });
            entityManager.SetComponentData(entity, new Rotation() {Value = quaternion.LookRotation(direction, math.up())});

            // Resizing is skipped when the length is within 1% of the prefab's default.
            if (Math.Abs(length - 1) > 0.01f)
            {
                _boxColliderDynamic.ChangeOneDimensionEntityCollider(
                    entityManager,
                    entity,
                BoxColliderDynamic.Dimension.Z,
                length);
            }
            
            var statProvider = rangedWeapon.WeaponStatProvider;
            var weaponData = rangedWeapon.WeaponData;
            var item = rangedWeapon.InstancedItem;
           

            // Pierce with alwayPassthrough set, so the beam's entity is not stopped by the first
            // target.
            var attackComponent = new AttackComponent()
            {
                weapon = weaponData.ItemID,
                itemInstanceID = item.InstanceID,
                impactType = ImpactType.Pierce,
                alwayPassthrough = true,
                passthroughCount = 0,
                manually = true
            };
            attackComponent.damage = statProvider.GetWeaponDamage(weaponData,item.Rarity,item);
            attackComponent.force = statProvider.GetWeaponKnockback(weaponData,item.Rarity);
            attackComponent.forceOrigin = sourcePosition;
            
            attackComponent.critChance = statProvider.GetWeaponCritChance(weaponData,item.Rarity,item); 
            attackComponent.critModifier = statProvider.GetWeaponCritModifier(weaponData,item.Rarity,item) ;
            attackComponent.multihit = false;
            
            // Lets the base behavior adjust the component before it is written to the entity.
            PostprocessBehaviorAttackComponent(ref attackComponent);
            
            entityManager.SetComponentData(entity, attackComponent);
            
            // The entity lives for beamDuration, the same span as the visual beam.
            entityManager.SetComponentData(entity, new LifeTimeComponent()
            {
                lifetime = beamDuration,
                totalLifetime = beamDuration,
                keepAlive = false
            });
        }

        private void Update()
        {
            // Iterating backward keeps RemoveAt from skipping the element that shifts into the
            // removed slot.
            for (int i = _beams.Count - 1; i >= 0; i--)
            {
                var beam = _beams[i];
                beam.lifetime -= Time.deltaTime;
                beam.fadeDuration -= Time.deltaTime;
                // With the defaults of 0.4 and 0.5, particles stop after 0.4 s and the emitter is
                // destroyed after 0.5 s.
                if (beam.fadeDuration < 0.0f && beam.emitter.EnableParticleEmission)
                {
                    beam.emitter.EnableParticleEmission = false;
                }
                if (beam.lifetime < 0.0f)
                {
                    _beams.RemoveAt(i);
                    Destroy(beam.emitter.gameObject);
                }else if (updateSourcePosition) //update if it's required
                {
                    var mountingTransform = rangedWeapon.GetMountingTransform();
                    if (mountingTransform)
                    {
                        beam.emitter.transform.position = mountingTransform.transform.position;
                        beam.emitter.BeamTarget.transform.position = beam.targetposition;
                    }
                }
            }
        }
    }
}
