/*
 * Spawns a pooled explosion effect on each proc hit and, after a short delay, fans out secondary
 * projectile entities from the hit point. The count comes from the weapon's SplitShot stat plus
 * any SplitShot power-up. The spread comes from a fixed or count-scaled arc. Each sub-projectile
 * gets attack, projectile, rotation and scale components built from the weapon's stats. Delays are
 * kept in _delayActions and run by Update, and Setup must run first because it converts the
 * projectile prefab and caches the EntityManager.
 */
using System.Collections.Generic;
using Unity.Entities;
using UnityEngine;
using Unity.Mathematics;
using Unity.Transforms;
using VContainer;

namespace NORDEVEX
{
    public class MultipleProjectilesBehavior : RangedWeaponBehavior
    {
        [SerializeField] private bool debug;
        [SerializeField] private ImpactType projectImpactType = ImpactType.ExplosionAttack;
        [SerializeField] private GameObject projectileEntityPrefab;
        [SerializeField] private float pinYPositionEntity = 1.5f;
        [SerializeField] private float protoSpeedModifier = 0.7f;
        [SerializeField] private float speedIncreaseOverTimeModifier = 1f;
        [SerializeField] private GameObject explosionVFX;
        [SerializeField] private AudioBundle projectileSound;
        [SerializeField] private AudioBundle explosionSound;
        /// <summary>
        /// Base passthrough count for each sub-projectile; the character's pierce stat, rounded, is
        /// added on top.
        /// </summary>
        [SerializeField] private int passthroughtCountSubArrow = 1;
        /// <summary>
        /// Distance from the hit point, along each sub-projectile's direction, at which it spawns.
        /// </summary>
        [SerializeField] private float distanceProjectile;
        [SerializeField] private float lifeTimeExplosion = 1;
        /// <summary>
        /// Seconds between the proc hit and the sub-projectiles spawning.
        /// </summary>
        [SerializeField] private float timeStartSpawnSubArrow = 0.1f;
        /// <summary>
        /// Fixed world height given to the explosion effect, replacing the hit's y.
        /// </summary>
        [SerializeField] private float posYExplosion;
        [SerializeField] private float scaleExplosionVFX = 1;

        /// <summary>
        /// Total arc in degrees the spread may cover when maxArcByAmount is off.
        /// </summary>
        [SerializeField] [Range(0,360f)] private float maxArc = 360;
        /// <summary>
        /// Smallest step between neighbouring sub-projectiles, as a fraction of the even step.
        /// </summary>
        [SerializeField] [Range(0,1f)] private float minAngleBw2ArrowsPercent = 0.3f;

        /// <summary>
        /// When set, every sub-projectile takes an independent random direction.
        /// </summary>
        [SerializeField] private bool randomCompletely;
        
        /// <summary>
        /// When set, the arc is amount × scaleMaxArcByAmount instead of maxArc, e.g. 3 × 30 = 90
        /// degrees.
        /// </summary>
        [SerializeField] private bool maxArcByAmount;
        [SerializeField] private float scaleMaxArcByAmount = 30f;
        
        [Inject] private IEntityPropProvider _entityPropProvider;
        [Inject] private IProximityProvider _proximityProvider;
        [Inject] protected ISoundPlayer _soundPlayer;

        private List<DelayAction> _delayActions = new();

        /// <summary>
        /// Entity prefab converted once in Setup and instantiated per sub-projectile.
        /// </summary>
        private Entity attackEntity;
        private EntityManager entityManager;
        public override void Setup(StandardRangedWeapon rangedWeaponBehavior){
            base.Setup(rangedWeaponBehavior);
            attackEntity = _entityPropProvider.ConvertEntity(projectileEntityPrefab);
            entityManager = World.DefaultGameObjectInjectionWorld.EntityManager;
        }

        /// <summary>
        /// The explosion sound only plays when an effect prefab is assigned, and the pooled object
        /// returns to its pool after lifeTimeExplosion seconds.
        /// </summary>
        private void SpawnExplosion(ProcPoint procPoint)
        {
            // spawn Explosion
            if (explosionVFX)
            {
                GameObject boom = PoolManager.GetPool(explosionVFX).RetrieveObject(procPoint.position, Quaternion.identity);
                var pos = boom.transform.position;
                boom.transform.localScale = Vector3.one * scaleExplosionVFX;
                pos.y = posYExplosion;
                boom.transform.position = pos;
                if (explosionSound)
                {
                    _soundPlayer.PlayThrottledSFXSound(explosionSound);
                }

                DelayedPoolManager.Instance.AddToPoolLater(boom, lifeTimeExplosion);
            }
        }

        private float CalculateArcByAmount(int amount){
            return amount * scaleMaxArcByAmount;
        }

        /// <summary>
        /// A random forward angle is drawn on every call. Unless randomCompletely is set, only the
        /// first arrow (count 0) uses it. Later arrows step from the running totalAngle by a random
        /// amount between minAngleBw2Arrow and anglePerArrow plus the previous step's leftover, so
        /// after k steps the total turn stays at or under k × anglePerArrow. Example: with 120 per
        /// arrow and a 36 minimum, a step of 90 leaves 30, so the next step may be 36 to 150.
        /// </summary>
        private float3 CalculateSubArrowsDirection(float minAngleBw2Arrow, float anglePerArrow, ref int count, ref float totalAngle, ref float angleOffset){
            float forwardAngle = UnityEngine.Random.Range(0f, 360f);
            float3 arrowDirection = math.mul(quaternion.Euler(0f, math.radians(forwardAngle), 0f), math.forward());
            if (!randomCompletely){
                if (count != 0){
                    float currentAngle = UnityEngine.Random.Range(minAngleBw2Arrow, anglePerArrow + angleOffset);
                    // After an oversized step the offset goes negative and shrinks the next range,
                    // yet its upper end never drops below minAngleBw2Arrow while the percent is at
                    // most 1.
                    angleOffset = anglePerArrow - currentAngle;
                    totalAngle += currentAngle;

                    arrowDirection = math.mul(quaternion.Euler(0f, math.radians(totalAngle), 0f), math.forward());
                }
                else{
                    totalAngle = forwardAngle;
                }
            }
            //Increase the arrow count
            count++;
            return arrowDirection;
        }
        
        private void SpawnSubArrows(ProcPoint procPoint){
            // The cast truncates the stat, and a missing SplitShot stat counts as zero. Only the
            // first SplitShot power-up found is added, rounded to the nearest integer.
            var amount = (int)(InventoryItemData.GetKeyedTieredValue(rangedWeapon.WeaponData.secondaryStats, rangedWeapon.InstancedItem.Rarity, ItemStatID.SplitShot, out float value) ? value : 0);
            if (rangedWeapon.InstancedItem.PowerUps != null){
                var powerUpIndex =
                    rangedWeapon.InstancedItem.PowerUps.FindIndex(itemPowerUp =>
                        itemPowerUp.itemStatID == ItemStatID.SplitShot);
                if (powerUpIndex != -1){
                    amount += Mathf.RoundToInt(rangedWeapon.InstancedItem.PowerUps[powerUpIndex].value);
                }
            }
            // Zero or negative totals spawn nothing, not even the sound.
            if (amount <= 0) return;
            if (debug) Debug.Log("Crossbow5 proc amount: " + amount);
            float totalArcOperated = maxArc;
            if (maxArcByAmount){
                totalArcOperated = CalculateArcByAmount(amount);
            }
            // The arc is split into amount - 1 gaps because the first and last arrows sit at its
            // ends; a single arrow avoids dividing by zero. Example: 4 arrows over 360 gives 120
            // per gap and, at 0.3, a 36 degree minimum.
            float anglePerArrow = totalArcOperated / (amount > 1 ? amount - 1 : 1);
            float minAngleBw2Arrow = anglePerArrow * minAngleBw2ArrowsPercent;
            int count = 0;
            
            float angleOffset = 0;
            float totalAngle = 0;
            for (int i = 0; i < amount; i++){
                //calculate arrow direction          
                var arrowDirection = CalculateSubArrowsDirection(minAngleBw2Arrow, anglePerArrow, ref count, ref totalAngle, ref angleOffset);
                
                Entity atkEntity = entityManager.Instantiate(attackEntity);
                IWeaponStatProvider weaponStatProvider = rangedWeapon.WeaponStatProvider;
                InventoryWeaponData weaponData = rangedWeapon.WeaponData;
                InstancedItem instancedItem = rangedWeapon.InstancedItem;
                
                // The spawn point sits distanceProjectile out along the direction, at the fixed
                // entity height.
                var pos = procPoint.position + arrowDirection * distanceProjectile;
                pos.y = pinYPositionEntity;
                entityManager.SetComponentData(atkEntity, new Translation { Value = pos });

                // Sub-projectiles use the secondary damage, carry the original proc entity in
                // enProc, and set forceCleanDislocating directly, since PostProcessAttackComponent
                // below is not called on this path.
                AttackComponent attackComponent = new AttackComponent{
                    weapon = weaponData.ItemID,
                    itemInstanceID = instancedItem.InstanceID,
                    impactType = projectImpactType,
                    alwayPassthrough = false,
                    passthroughCount = passthroughtCountSubArrow + Mathf.RoundToInt(weaponStatProvider.CharacterStat.pierce),
                    damage =  weaponStatProvider.GetWeaponSecondDamage(weaponData, instancedItem.Rarity, instancedItem),
                    force = weaponStatProvider.GetWeaponKnockback(weaponData, instancedItem.Rarity),
                    forceOrigin = pos.toPinnedY(),
                    critChance = weaponStatProvider.GetWeaponCritChance(weaponData, instancedItem.Rarity,  instancedItem),
                    critModifier = weaponStatProvider.GetWeaponCritModifier(weaponData, instancedItem.Rarity, instancedItem),
                    multihit = false,
                    hasProc = false,
                    enProc = procPoint.enProc,
                    useDiscardAtk = true,
                    forceCleanDislocating = true,
                    cleanByDislocating = true,
                    manually = false,
                };
                // Adds weapon-wide extras such as life steal on kill and kill tracking.
                PostprocessBehaviorAttackComponent(ref attackComponent);
                entityManager.SetComponentData(atkEntity, attackComponent);
               
                // Aim point five units along the direction at the entity height, passed to
                // CreateProjectileComponent as the orientation target.
                var orientationTargetForProjectileTest = procPoint.position  + arrowDirection * 5f;
                orientationTargetForProjectileTest.y = pinYPositionEntity;
                
                // Applies the shot type's rotation offset after facing the direction.
                var lookDir = Quaternion.LookRotation(arrowDirection) * rangedWeapon.WeaponShotType.projectileOffsetRotate;
                entityManager.SetComponentData(atkEntity, new Rotation { Value = lookDir });
                
                // The boomerang flag follows the shot type's orbit type.
                ProjectileComponent projectileComponent = rangedWeapon.CreateProjectileComponent(arrowDirection, pos, default, 
                    orientationTargetForProjectileTest, rangedWeapon.WeaponShotType.projectileOffsetRotate, rangedWeapon.WeaponShotType.projectileOrbitType, projectImpactType,
                    rangedWeapon.WeaponShotType.projectileOrbitType == ProjectileOrbitType.Boomerang);
                // Speed is scaled, so 0.7 gives 70% of the normal projectile speed; the speed-up
                // over time has its own modifier.
                projectileComponent.speed *= protoSpeedModifier;
                    
                projectileComponent.speedIncreaseOverTime *= speedIncreaseOverTimeModifier;
                projectileComponent.particleKeepTrail = ProjectileParticleKeepTrail.KeepTrail;
                entityManager.SetComponentData(atkEntity, projectileComponent);
                // SetComponentData needs the component to exist already, so it is added when the
                // prefab lacks it.
                if (entityManager.HasComponent<CompositeScale>(atkEntity))
                {
                    entityManager.SetComponentData(atkEntity, new CompositeScale { Value = float4x4.Scale(rangedWeapon.WeaponShotType.projectileScale) });
                }
                else
                {
                    entityManager.AddComponentData(atkEntity, new CompositeScale { Value = float4x4.Scale(rangedWeapon.WeaponShotType.projectileScale) });
                }
            }
            // One throttled sound per batch, not per sub-projectile.
            _soundPlayer.PlayThrottledSFXSound(projectileSound);

        }

        /// <summary>
        /// The explosion shows at once, and the sub-projectiles follow after timeStartSpawnSubArrow
        /// using the captured procPoint.
        /// </summary>
        public override void ProcOnHit(ProcPoint procPoint){
            base.ProcOnHit(procPoint);
            SpawnExplosion(procPoint);
            _delayActions.Add(new DelayAction(timeStartSpawnSubArrow, () =>{
                SpawnSubArrows(procPoint);
            }));
        }

        /// <summary>
        /// Sets only forceCleanDislocating and leaves the other attack settings as built.
        /// </summary>
        public override void PostProcessAttackComponent(ref AttackComponent atkCom){
            atkCom.forceCleanDislocating = true;
        }

        public override void PostProcessProjectileComponent(ref ProjectileComponent projectileComponent)
        {
            projectileComponent.particleKeepTrail = ProjectileParticleKeepTrail.KeepTrail;
        }

        /// <summary>
        /// Decrementing i after RemoveAt keeps the next entry from being skipped.
        /// </summary>
        private void Update(){
            for (int i = 0; i < _delayActions.Count; i++){
                var action = _delayActions[i];
                action.remainingTime -= Time.deltaTime;
                if (action.remainingTime <= 0){
                    action.action?.Invoke();
                    _delayActions.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Clearing drops any sub-projectile bursts still waiting.
        /// </summary>
        public override void Shutdown(){
            base.Shutdown();
            _delayActions.Clear();
        }
    }
}
