/*
 * On each proc hit, this code strikes one random target within attackRadius of the hit point, or a
 * random nearby spot when no target is found. It shows a pooled explosion there at a fixed height
 * and spawns a short-lived ECS casting entity that deals half the weapon's damage and always
 * stuns. Setup must run before any proc, because it converts castingEntityPrefab into the entity
 * template that SpawnCastingEntity instantiates. The explosion's particle duration is measured
 * once, cached, and reused to return every later explosion to its pool.
 */
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using UnityEngine;
using VContainer;
using Vector3 = UnityEngine.Vector3;

namespace NORDEVEX
{
    public sealed class ThunderProcWeaponBehavior : MeleeWeaponBehavior
    {
        [SerializeField] AudioBundle audioBundle;
        [SerializeField] float attackRadius = 4f;
        /// <summary>
        /// World height given to both the explosion and the casting entity, whatever height the
        /// chosen target or point had.
        /// </summary>
        [SerializeField] float pinYPosition;
        [SerializeField] GameObject explosionPrefab;
        [SerializeField] GameObject castingEntityPrefab;

        [Inject] IEntityPropProvider _entityPropProvider;
        [Inject] IProximityProvider _proximityProvider;
        [Inject] protected ISoundPlayer _soundPlayer;

        /// <summary>
        /// Cache flag and value for ExtractDuration, filled by the first explosion and kept for the
        /// life of this behavior.
        /// </summary>
        bool _extracted;
        Entity attackEntity;
        float _extractedDuration;

        public override void Setup(ItemPlayerBase weaponPlayer)
        {
            base.Setup(weaponPlayer);
            attackEntity = _entityPropProvider.ConvertEntity(castingEntityPrefab);
        }

        public override void ProcOnHit(ProcPoint procPoint)
        {
            // Searches from 0 up to attackRadius around the hit point; one result is then picked
            // at random.
            var targets      = _proximityProvider.NearestTargetsAroundLocation(procPoint.position, 0f, attackRadius);
            Vector3 position = default;
            if (targets.Length > 0)
            {
                position = RGUtility.Pick(targets).position;
            }
            else
            {
                Debug.Log("Cache empty, hit random position around " + procPoint.position);
                position = RGUtility.RandomPositionNearby(procPoint.position, attackRadius, 0);
            }

            var expObj = PoolManager.GetPool(explosionPrefab).RetrieveObject(position, Quaternion.identity);
            // The height is pinned after the pooled object is retrieved, so the explosion moves to
            // pinYPosition and the casting entity below is spawned at that same pinned position.
            position.y            = pinYPosition;
            expObj.transform.position = position;
            // The explosion goes back to its pool once its main particle duration has elapsed.
            DelayedPoolManager.Instance.AddToPoolLater(expObj, ExtractDuration(expObj));
            SpawnCastingEntity(position);
            if (audioBundle != null)
            {
                _soundPlayer.PlayThrottledSFXSound(audioBundle);
            }
        }

        /// <summary>
        /// Only the first call reads the particle duration; later calls return the cached value,
        /// which relies on every explosion coming from the same explosionPrefab.
        /// </summary>
        float ExtractDuration(GameObject expObj)
        {
            if (_extracted)
            {
                return _extractedDuration;
            }
            _extractedDuration = RGUtility.GetMainParticleDuration(expObj);
            _extracted         = true;
            return _extractedDuration;
        }

        /// <summary>
        /// Used for spawn a Casting entity, to activate Attack entity
        /// </summary>
        void SpawnCastingEntity(Vector3 position)
        {
            var em     = World.DefaultGameObjectInjectionWorld.EntityManager;
            var entity = em.Instantiate(attackEntity);
            em.SetComponentData(entity, new Translation{Value = position});
            var weaponStatProvider = weapon.WeaponStatProvider;
            var weaponData = weapon.WeaponData;
            var instanceWeapon = weapon.InstancedItem;
            var attackComp = new AttackComponent
            {
                weapon = weaponData.ItemID,
                itemInstanceID = instanceWeapon.InstanceID,
                impactType = ImpactType.Trigger,
                alwayPassthrough = true,
                passthroughCount = 0,
                manually = true,
            };
            
            // The proc hits for half the weapon damage, so a weapon that deals 40 gives a
            // 20-damage strike.
            attackComp.damage = weaponStatProvider.GetWeaponDamage(weaponData, instanceWeapon.Rarity, instanceWeapon) * 0.5f;
            attackComp.force = weaponStatProvider.GetWeaponKnockback(weaponData, instanceWeapon.Rarity);
            attackComp.forceOrigin = weapon.Origin;
            attackComp.critChance = weaponStatProvider.GetWeaponCritChance(weaponData, instanceWeapon.Rarity, instanceWeapon);
            attackComp.critModifier = weaponStatProvider.GetWeaponCritModifier(weaponData, instanceWeapon.Rarity, instanceWeapon);
            attackComp.multihit = false;
            PostprocessBehaviorAttackComponent(ref attackComp);
            // The stun proc data is written after the shared postprocess step, so these values are
            // the ones that end up stored on the entity.
            PostProcessStatusProcData(ref attackComp);
            em.SetComponentData(entity, attackComp);
            // The casting entity lives 0.25 s, which gives it a brief window to register hits
            // before it expires.
            em.SetComponentData(entity, new LifeTimeComponent {lifetime = 0.25f, totalLifetime = 0.25f, keepAlive = false});
        }

        void PostProcessStatusProcData(ref AttackComponent atk)
        {
            atk.hasProc                   = true;
            atk.procData.statusEffectID   = StatusEffectID.Stun;
            atk.procData.chance           = 1f;
            atk.procData.indicatorParameter = (int)StatusParameterType.Stunned;
            // The stun duration comes from the Especial stat for the item's rarity, with 0.3 s
            // used when that stat is absent.
            atk.procData.duration         = weapon.WeaponData.secondaryStats.GetKeyedTieredValue(weapon.InstancedItem.Rarity, ItemStatID.Especial, out float stunDuration) ? stunDuration : 0.3f;
        }
    }
}
