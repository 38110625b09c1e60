/*
 * Fires a raycast beam. SpawnProjectile only stores the endpoints and queues RaycastLater on the
 * TaskMasterSystem, so the ray is cast later against the collision world of BuildPhysicsWorld. On
 * a hit, the beam ends at the hit point snapped in x and z to the hit entity's Translation;
 * otherwise it ends at the requested target. SpawnBeam then plays a pooled BeamController through
 * a tween, spawns pooled muzzle and impact effects, and creates an ECS entity whose collider is
 * stretched to the beam length. The stored endpoints are single fields, so a queued callback reads
 * whichever endpoints were stored last.
 */
using DG.Tweening;
using MoreMountains.Feedbacks;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Physics;
using Unity.Physics.Systems;
using Unity.Transforms;
using UnityEngine;
using VContainer;

namespace NORDEVEX
{
    public class BeamCastingWeaponBehavior : RangedWeaponBehavior
    {
        [SerializeField] private BeamController beamPrefab;
        [SerializeField] private GameObject muzzlePrefab;
        [SerializeField] private GameObject impactPrefab;
        [SerializeField] private GameObject castingEntityPrefab;

        /// <summary>
        /// Seconds before the pooled muzzle and impact objects are returned; beamDuration sets the
        /// hit entity's lifetime, while the visual beam runs for BeamController.BeamDuration.
        /// </summary>
        [SerializeField] private float muzzleDuration = 0.5f;
        [SerializeField] private float impactDuration = 0.5f;
        [SerializeField] private float beamDuration = 0.2f;

        [SerializeField]
        private float castingEntityDefaultLength = 10.0f;
        
        [Inject] private IImpactSpawner _impactSpawner;
        [Inject] private IEntityPropProvider _entityPropProvider;

        /// <summary>
        /// Resolved in Setup; SpawnProjectile depends on it, so Setup must run first.
        /// </summary>
        private TaskMasterSystem _taskMasterSystem;
        private EntityManager _entityManager;
        private Vector3 _sourcePos, _targetPos;
        

        

        private BoxColliderDynamic _boxColliderDynamic;
        private Entity attackEntity;
        public override void Setup(StandardRangedWeapon rangedWeapon)
        {
            base.Setup(rangedWeapon);
            _taskMasterSystem = World.DefaultGameObjectInjectionWorld.GetExistingSystem<TaskMasterSystem>();
            _entityManager = World.DefaultGameObjectInjectionWorld.EntityManager;
            attackEntity = _entityPropProvider.ConvertEntity(castingEntityPrefab);
            _boxColliderDynamic = new BoxColliderDynamic();
            _boxColliderDynamic.GetDefaultBoxGeometry(_entityManager,attackEntity,1.0f);
        }
        private void OnDestroy()
        {
            
        }
        
        public override void SpawnProjectile(Vector3 sourcePosition, Vector3 targetPosition)
        {
            _sourcePos = sourcePosition;
            _targetPos = targetPosition;
            // The raycast does not run now; RaycastLater is queued with the endpoints stored
            // above.
            _taskMasterSystem.AddUpdateCallback(RaycastLater);
        }
        public Entity Raycast(float3 RayFrom, float3 RayTo, out float3 hitPos)
        {
            hitPos = float3.zero;
            var physicsWorldSystem = World.DefaultGameObjectInjectionWorld.GetExistingSystem<BuildPhysicsWorld>();
            CollisionWorld collisionWorld = physicsWorldSystem.PhysicsWorld.CollisionWorld;
            // CollidesWith has every bit set, so the ray's own filter accepts any layer; whether a
            // body is hit still depends on that body's filter.
            var raycastInput = new RaycastInput
            {
                Start = RayFrom,
                End = RayTo,
                
                Filter = new CollisionFilter()
                {
                    BelongsTo = 130u,
                    CollidesWith = ~0u,
                    GroupIndex = 0
                }
            };

            Unity.Physics.RaycastHit hit = new Unity.Physics.RaycastHit();
            if (collisionWorld.CastRay(raycastInput, out hit))
            {
                // Maps the hit's rigid body index back to the entity it belongs to.
                Entity hitEntity = physicsWorldSystem.PhysicsWorld.Bodies[hit.RigidBodyIndex].Entity;
                hitPos = hit.Position;
                return hitEntity;
            }

            // Entity.Null signals no hit, and hitPos is left at zero.
            return Entity.Null;
        }

        private void RaycastLater()
        {
            var hitEntity = Raycast(_sourcePos, _targetPos, out var hitPos);

            if (hitEntity != Entity.Null)
            {
                // Snaps the end to the hit entity's center in x and z, keeping the ray's height.
                if (_entityManager.Exists(hitEntity) && _entityManager.HasComponent<Translation>(hitEntity))
                {
                    var hitEntityPos = _entityManager.GetComponentData<Translation>(hitEntity).Value;
                    hitPos.x = hitEntityPos.x;
                    hitPos.z = hitEntityPos.z;
                }
                SpawnBeam(_sourcePos,hitPos);
            }
            else
            {
                SpawnBeam(_sourcePos,_targetPos);    
            }
        }
        
        private void SpawnBeam(Vector3 sourcePosition, Vector3 targetPosition)
        {
            // Takes a beam from the pool and moves it to the source, so its lines run from source
            // to BeamTarget.
            var beamObj = PoolManager.GetPool(beamPrefab.gameObject).RetrieveObject(targetPosition);
            var beam = beamObj.GetComponent<BeamController>();
            beam.BeamTarget = targetPosition;
            beamObj.transform.position = sourcePosition;
            
            beam.StartBeam();
            // Tweens from 0 to BeamDuration over BeamDuration seconds, so x equals elapsed
            // seconds: a 0.25 s beam sees ElapsedTime go from 0 to 0.25, then returns to the pool.
            DOTween.To(() => 0, x =>
            {
                beam.ElapsedTime = x;
                beam.UpdateBeam();
            }, beam.BeamDuration, beam.BeamDuration).OnComplete(() =>
            {
                PoolManager.GetPool(beamPrefab.gameObject).ReleaseObject(beamObj);
            });
            
            SpawnMuzzle(sourcePosition, targetPosition);
            SpawnBeamImpact(sourcePosition, targetPosition);
            var dir = (targetPosition - sourcePosition).ToPinnedY().normalized;

            SpawnCastingEntity(sourcePosition, targetPosition,dir);
        }

        private void SpawnCastingEntity(Vector3 sourcePosition, Vector3 beamTargetPos, Vector3 direction)
        {
            var entityManager = World.DefaultGameObjectInjectionWorld.EntityManager;
            var entity = entityManager.Instantiate(attackEntity);
            
            sourcePosition.y = 0;
            beamTargetPos.y = 0;
            var length = Vector3.Distance(sourcePosition, beamTargetPos) / castingEntityDefaultLength;

            entityManager.SetComponentData(entity, new Translation() { Value = sourcePosition });
            entityManager.SetComponentData(entity, new Rotation() {Value = quaternion.LookRotation(direction, math.up())});

            // Same 1% tolerance as elsewhere: near-default lengths keep the prefab collider
            // unchanged.
            if (Mathf.Abs(length - 1) > 0.01f)
            {
                _boxColliderDynamic.ChangeOneDimensionEntityCollider(
                    entityManager,
                    entity,
                    BoxColliderDynamic.Dimension.Z,
                    length);
            }
            

            // Starts from the weapon's own attack component, then overrides the pierce settings so
            // the attack stops after passing through one target.
            var attackComponent = rangedWeapon.CreateAttackComponent();
            attackComponent.impactType = ImpactType.Pierce;
            attackComponent.alwayPassthrough = false;
            attackComponent.passthroughCount = 1;
            attackComponent.manually = true;
            attackComponent.multihit = false;
            attackComponent.forceOrigin = sourcePosition;
            PostprocessBehaviorAttackComponent(ref attackComponent);
            
            entityManager.SetComponentData(entity, attackComponent);
            
            entityManager.SetComponentData(entity, new LifeTimeComponent()
            {
                lifetime = beamDuration,
                totalLifetime = beamDuration,
                keepAlive = false
            });
        }
        
        
        private void SpawnMuzzle(Vector3 sourcePosition, Vector3 targetPosition)
        {
            var rot = Quaternion.LookRotation((targetPosition - sourcePosition).ToPinnedY().normalized);

            var extraMuzzleObject =
                PoolManager.GetPool(muzzlePrefab).RetrieveObject(sourcePosition, rot);
            // Returned to the pool after muzzleDuration; the impact below uses impactDuration the
            // same way.
            DelayedPoolManager.Instance.AddToPoolLater(extraMuzzleObject, muzzleDuration);
        }
        
        private void SpawnBeamImpact(Vector3 sourcePosition, Vector3 targetPosition)
        {
            Quaternion rot = Quaternion.LookRotation((targetPosition - sourcePosition).ToPinnedY().normalized);
            var impactObject=PoolManager.GetPool(impactPrefab).RetrieveObject(targetPosition, rot);
            DelayedPoolManager.Instance.AddToPoolLater(impactObject, impactDuration);
        }
    }
}
