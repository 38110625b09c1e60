/*
 * Turns a projectile hit, and optionally the projectile's removal at the end of its range, into an
 * area explosion. The explosion is an attack entity with a cylinder collider sized from the
 * weapon's area-of-effect stat, a pooled visual effect scaled to match, and a throttled sound.
 * HandleExplosion drives that sequence and is the hook subclasses override. SpawnExplosionEntity
 * builds the entity through the virtual CreatAttackComponent and returns the radius that
 * SpawnExplosionFX scales by. Setup must run before any hit because it converts the casting
 * prefab, computes the effect scale, caches the EntityManager and subscribes to ProjectileSystem's
 * clean-distance event, which Shutdown unsubscribes.
 */
using UnityEngine;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using VContainer;

namespace NORDEVEX{
    public class OnImpactBehavior : RangedWeaponBehavior{
        [SerializeField] protected bool debug;
        /// <summary>
        /// Multiplier on primary weapon damage for the default explosion, e.g. 1.5 turns 20 into
        /// 30.
        /// </summary>
        [SerializeField] protected float damageExplosionScale = 1.5f;
        [SerializeField] private float lifeTimeExplosion = 0.25f;
        [SerializeField] private bool pinYExplosion = true;
        [SerializeField] private float pinYPositionFX = 1f;
        [SerializeField] private float scaleFxMatchingEntity = 1f;
        [SerializeField] private float scaleEntityExplosion = 1f;
        [SerializeField] private AudioBundle explosionAudioBundle;
        [SerializeField] private GameObject explosionPrefab;
        [SerializeField] private GameObject castingEntityPrefab;
        [SerializeField] private float pinYPositionEntity;
        [SerializeField] private bool offsetYExplosion;
        [SerializeField] private float offsetYPositionEntity;
        [SerializeField] private float offsetYPositionFX;
        [SerializeField] private bool customDurationFX;
        [SerializeField] private float customDurationFXLength = 0.25f;
        /// <summary>
        /// When set, projectiles that reach their clean distance explode where they stop.
        /// </summary>
        [SerializeField] private bool explodeOnCleanDistance = true;
        /// <summary>
        /// When set, the explosion entity faces the projectile direction and is pushed
        /// forwardDistance along it; otherwise up is used.
        /// </summary>
        [SerializeField] protected bool useFxDirection;
        [SerializeField] private float forwardDistance = 0.65f;

        [Header("Attack Config")] [SerializeField]
        private bool handleClearMode;
        [SerializeField] private bool changeImpactOnLastHit;
        [SerializeField] private ImpactType secondImpact;
        
        [Inject] protected IEntityPropProvider _entityPropProvider;
        [Inject] protected ISoundPlayer _soundPlayer;
        /// <summary>
        /// Static, so one cache is shared by every instance of this behavior and its subclasses.
        /// </summary>
        private static ColliderCachetor _colliderCachetor = new();
        
        private Entity attackEntity;

        /// <summary>
        /// Cached particle duration read from the first spawned effect.
        /// </summary>
        private bool _extracted;
        private float _extractedDuration;

        private float scaleFX;

        protected EntityManager entityManager;
        public override void Setup(StandardRangedWeapon rangedWeaponBehavior){
            base.Setup(rangedWeaponBehavior);
            attackEntity = _entityPropProvider.ConvertEntity(castingEntityPrefab);
            // Effect scale per unit of radius, using the casting prefab's x scale so the effect
            // matches the entity's size.
            scaleFX = scaleFxMatchingEntity * castingEntityPrefab.transform.localScale.x;
            
            entityManager = World.DefaultGameObjectInjectionWorld.EntityManager;
            
            // Without explodeOnCleanDistance no subscription is made, and Shutdown skips the
            // unsubscribe to match.
            if (!explodeOnCleanDistance) return;
            ProjectileSystem attackSystem =
                World.DefaultGameObjectInjectionWorld.GetOrCreateSystem<ProjectileSystem>();

            if (attackSystem != null)
                attackSystem.OnCleanDistanceEvent += HandleOutOfRangeExplosion;
        }

        public override void PostProcessAttackComponent(ref AttackComponent attackComponent){
            attackComponent.changeLogicPassthrough = true;
            if (!changeImpactOnLastHit) return;
            attackComponent.changeImpactOnLastHit = true;
            attackComponent.secondImpact = secondImpact;
        }

        /// <summary>
        /// handleClearMode is checked second, so its clean mode wins when both flags are set.
        /// </summary>
        public override void PostProcessProjectileComponent(ref ProjectileComponent projectileCom){
            if (explodeOnCleanDistance){
                projectileCom.cleanMode = ProjectileCleanMode.DisableCaculateBaseOnTeleport;
            }
            
            if (handleClearMode){
                projectileCom.cleanMode = ProjectileCleanMode.OnlyDiscardAttackEntity;
                projectileCom.particleKeepTrail = ProjectileParticleKeepTrail.DontKeepTrail;
            }
        }

        /// <summary>
        /// The system's event is shared by every weapon, so only events carrying this weapon's
        /// instance ID explode here.
        /// </summary>
        private void HandleOutOfRangeExplosion(ProjectileSystem.CleanDistanceEventData cleanDistanceEventData){
            if (cleanDistanceEventData.itemInstanceID != rangedWeapon.InstancedItem.InstanceID) return;
            HandleExplosion(cleanDistanceEventData.entityPosition, cleanDistanceEventData.projectileDirection);
        }

        /// <summary>
        /// The effect receives the raw direction, while the entity receives up unless
        /// useFxDirection is set.
        /// </summary>
        protected virtual void HandleExplosion(Vector3 position, Vector3 direction){
            if (debug) Debug.Log("Cannon is exploded", gameObject);
            SpawnExplosionEntity(position, useFxDirection ? direction : Vector3.up, out var aoeRadius);
            SpawnExplosionFX(explosionPrefab, position, direction, aoeRadius);
            PlayExplosionSFX();
        }

        public override void ProcOnHit(ProcPoint procPoint){
            base.ProcOnHit(procPoint);
            HandleExplosion(procPoint.position, procPoint.direction);
        }

        protected virtual void SpawnExplosionEntity(Vector3 hitPos, Vector3 direction, out float aoeRadius){
            if (debug){
                Debug.Log("Enemy's hit position: " + hitPos);
            }
            Entity entity = entityManager.Instantiate(attackEntity);
            IWeaponStatProvider weaponStatProvider = rangedWeapon.WeaponStatProvider;
            InventoryWeaponData weaponData = rangedWeapon.WeaponData;
            InstancedItem instancedItem = rangedWeapon.InstancedItem;
            // The pin replaces y and the offset is added afterwards, e.g. pin 0 and offset 0.5
            // give 0.5.
            if (pinYExplosion){
                hitPos.y = pinYPositionEntity;
            }

            if (offsetYExplosion){
                hitPos.y += offsetYPositionEntity;
            }

            // The forward shift only moves the translation; forceOrigin below uses the unshifted
            // position.
            entityManager.SetComponentData(entity, new Translation{
                Value = hitPos + (useFxDirection ? forwardDistance * direction : Vector3.zero)
            });
            // Rotation is skipped when any direction component is NaN.
            if (!math.any(math.isnan(direction))){
                entityManager.SetComponentData(entity, new Rotation{Value = Quaternion.LookRotation(direction, Vector3.up)});
            }
            // Subclasses change the attack through this virtual call.
            CreatAttackComponent(weaponData, weaponStatProvider, instancedItem, hitPos, out AttackComponent attackComponent);
            entityManager.SetComponentData(entity, attackComponent);
            entityManager.SetComponentData(entity, new LifeTimeComponent{
                lifetime = lifeTimeExplosion, totalLifetime = lifeTimeExplosion, keepAlive = false
            });

            // Radius = area-of-effect stat × scaleEntityExplosion, e.g. 2 × 1.5 = 3; it sizes the
            // collider and is returned for scaling the effect.
            aoeRadius = weaponStatProvider.GetWeaponAreaOfEffect(weaponData, instancedItem.Rarity, instancedItem) *
                        scaleEntityExplosion;
            if(debug) Debug.Log("Aoe radius: " + aoeRadius);
            _colliderCachetor.UpdateCylinderCollider(entityManager, entity, aoeRadius);
        }

        /// <summary>
        /// Uses its own pin and offset heights, so the effect and the entity can sit at different
        /// y. Scale is scaleFX × aoeRadius, e.g. factor 1 × prefab x scale 2 × radius 3 = 6.
        /// </summary>
        protected virtual void SpawnExplosionFX(GameObject explosionPrefab, Vector3 hitPos, Vector3 direction, float aoeRadius){
            GameObject boom = PoolManager.GetPool(explosionPrefab).RetrieveObject(hitPos, Quaternion.identity); 
            if (pinYExplosion){
                hitPos.y = pinYPositionFX;
            }

            if (offsetYExplosion){
                hitPos.y += offsetYPositionFX;
            }

            boom.transform.position = hitPos;
            boom.transform.localScale = Vector3.one * scaleFX * aoeRadius;

            if (!math.any(math.isnan(direction))){
                boom.transform.rotation = Quaternion.LookRotation(direction, Vector3.up);
            }
                        
            DelayedPoolManager.Instance.AddToPoolLater(boom, ExtractDuration(boom));
        }
        
        /// <summary>
        /// Without customDurationFX, the first effect passed in sets the duration and later calls
        /// reuse it, whatever prefab they spawn.
        /// </summary>
        private float ExtractDuration(GameObject expObj){
            if (!customDurationFX){
                if (_extracted) return _extractedDuration;
                _extractedDuration = expObj.GetMainParticleDuration();
                _extracted = true;
                return _extractedDuration;
            }

            return customDurationFXLength;
        }

        protected void PlayExplosionSFX(){
            if (!explosionAudioBundle) return;
            // Skips silently when no bundle is assigned or no sound player was injected.
            _soundPlayer?.PlayThrottledSFXSound(explosionAudioBundle);
        }

        public override void Shutdown(){
            base.Shutdown();
            if (!explodeOnCleanDistance) return;
            ProjectileSystem attackSystem =
                World.DefaultGameObjectInjectionWorld.GetExistingSystem<ProjectileSystem>();

            if (attackSystem != null) attackSystem.OnCleanDistanceEvent -= HandleOutOfRangeExplosion;
        }

        /// <summary>
        /// Default explosion attack: always passes through, hits multiple targets, uses scaled
        /// primary damage and takes its force origin from spawnPos via ToPinnedY.
        /// </summary>
        protected virtual void CreatAttackComponent(InventoryWeaponData weaponData, IWeaponStatProvider statProvider, InstancedItem instancedItem, Vector3 spawnPos,
            out AttackComponent attackComponent){
            attackComponent = new AttackComponent{
                    weapon = weaponData.ItemID,
                    itemInstanceID = instancedItem.InstanceID,
                    impactType = ImpactType.ExplosionAttack,
                    alwayPassthrough = true,
                    passthroughCount = 0,
                    manually = true,
                    damage =
                    statProvider.GetWeaponDamage(weaponData, instancedItem.Rarity, instancedItem) * damageExplosionScale,
                    force = statProvider.GetWeaponKnockback(weaponData, instancedItem.Rarity),
                    forceOrigin = spawnPos.ToPinnedY(),
                    critChance = statProvider.GetWeaponCritChance(weaponData, instancedItem.Rarity, instancedItem),
                    critModifier = statProvider.GetWeaponCritModifier(weaponData, instancedItem.Rarity, instancedItem),
                    multihit = true,
                    hasProc = false
            };
            // Adds weapon-wide extras such as life steal and kill tracking.
            PostprocessBehaviorAttackComponent(ref attackComponent);
        }
    }
}
