using System.Collections;
using Unity.Entities;
using UnityEngine;
using VContainer;

namespace NORDEVEX
{
    /// <summary>
    /// Crossvolver Reload Behavior
    /// </summary>
    public class ReloadBehavior : RangedWeaponBehavior
    {
        #region Variables and properties

        /// <summary>
        /// Bundle for Reload SFX
        /// </summary>
        [SerializeField]
        private AudioBundle reloadSFXBundle = null;

        /// <summary>
        /// Bundle for last attack SFX
        /// </summary>
        [SerializeField]
        private AudioBundle lasAtkSFXBundle = null;

        /// <summary>
        /// Bullet fired by normal attacks
        /// </summary>
        [SerializeField]
        private GameObject nornalAtkEntityPrefab = null;

        /// <summary>
        /// Bullet that fires before the reload
        /// </summary>
        [SerializeField]
        private GameObject lastAtkEntityPrefab = null;

        /// <summary>
        /// Number of shots between reloads
        /// </summary>
        [SerializeField]
        private int reloadPerShots = 6;

        /// <summary>
        /// Reload Animation Trigger name
        /// </summary>
        [SerializeField]
        private string reloadTriggerName = "Reload";

        /// <summary>
        /// Interval for SFX playback throttling
        /// </summary>
        [SerializeField]
        private float sfxThrottleInterval = 0.5f;

        /// <summary>
        /// Impact type of the bullet fired before the reload
        /// </summary>
        public ImpactType lastProjectileImpactType = ImpactType.Pierce;
        /// <summary>
        /// Extra pierce count of the bullet fired before the reload
        /// </summary>
        [SerializeField]
        private int lastShotPierceBonus = 2;

        /// <summary>
        /// Extra range of the bullet fired before the reload
        /// </summary>
        [SerializeField]
        private float lastShotRangeBonus = 2f;

        /// <summary>
        /// Extra damage ratio of the bullet fired before the reload
        /// </summary>
        [SerializeField, Range(0f, 1f)]
        float percentCritDamage = 1f;

        /// <summary>
        /// Reload time comes from the weapon's secondary attack speed stat for this weapon data,
        /// rarity and item instance.
        /// </summary>
        [Inject] private IWeaponStatProvider _statProvider = null;
        [Inject] private ISoundPlayer _soundPlayer = null;
        [Inject] protected IEntityPropProvider _entityPropProvider = null;

        /// <summary>
        /// While true, CanActivate blocks firing for the whole reload delay.
        /// </summary>
        private bool _isReload = false;

        private Entity normalAtkEntity;

        private Entity lastAtkEntity;

        private EntityManager entityManager;

        private CrossvolverController _rangedWeaponController = null;
        #endregion

        public override void Setup(StandardRangedWeapon aRangedWeapon)
        {
            base.Setup(aRangedWeapon);


            // Both prefabs are converted once here and then instanced on each shot in
            // CustomProjectileEntity.
            normalAtkEntity = _entityPropProvider.ConvertEntity(nornalAtkEntityPrefab);
            lastAtkEntity = _entityPropProvider.ConvertEntity(lastAtkEntityPrefab);

            _rangedWeaponController = aRangedWeapon.RangedWeaponController as CrossvolverController;
            entityManager = World.DefaultGameObjectInjectionWorld.EntityManager;

            /// Attack end -> Two types of attacks, reload attacks and normal attacks
            aRangedWeapon.OnEndAction += HandleOnEndAction;
        }

        private void HandleOnEndAction()
        {
            // Determine the firing status of the last bullet
            if (!rangedWeapon.IsShutdown && rangedWeapon.AttackCount > 0 && (rangedWeapon.AttackCount + 1) % reloadPerShots == 0)
            {
                // With reloadPerShots = 6 this fires after the end action that leaves AttackCount
                // at 5, so the sixth shot is the buffed one. The flag stays set until the reload
                // finishes.
                _rangedWeaponController.LastAttack = true;
            }

            // Conditions for starting reload
            if (!rangedWeapon.IsShutdown && rangedWeapon.AttackCount > 0 && rangedWeapon.AttackCount % reloadPerShots == 0)
            {
                // Get reload time
                var reloadDelay = _statProvider.GetWeaponAttackSecondarySpeed(rangedWeapon.WeaponData, rangedWeapon.InstancedItem.Rarity,
                    rangedWeapon.InstancedItem);
                // Start reload
                StartCoroutine(ReloadRoutine(reloadDelay));
            }

        }
        /// <summary>
        /// Reload coroutine
        /// </summary>
        /// <param name="delay">Reload time</param>
        IEnumerator ReloadRoutine(float delay)
        {
            // This must be set before the yield, or a shot could be let through during the reload.
            _isReload = true;
            _rangedWeaponController.Animator.SetTrigger(reloadTriggerName);

            if (reloadSFXBundle != null)
            {
                _soundPlayer.PlayThrottledSFXSound(reloadSFXBundle, sfxThrottleInterval);
            }

            yield return new WaitForSeconds(delay);

            _isReload = false;
            // The last-shot flag is cleared only after the delay, so every shot allowed before
            // then would still get the bonus.
            _rangedWeaponController.LastAttack = false;

        }

        /// <summary>
        /// Whether firing is currently possible
        /// </summary>
        /// <returns>true if current firing allowed</returns>
        public override bool CanActivate()
        {
            if (_isReload)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Buff deadliness if it is the last fired bullet
        /// </summary>
        public override void PostProcessAttackComponent(ref AttackComponent attackComponent)
        {
            if (_rangedWeaponController.LastAttack)
            {
                // A crit chance of 1 makes the last shot always crit.
                attackComponent.critChance = 1f;
                // percentCritDamage adds to the existing damage. For example, 1 doubles it, so 40
                // becomes 80, and 0.5 makes it 60.
                attackComponent.damage += percentCritDamage * attackComponent.damage;
                attackComponent.alwayPassthrough = true;
                attackComponent.passthroughCount += lastShotPierceBonus;
                attackComponent.impactType = lastProjectileImpactType;
            }
        }

        public override void PostProcessProjectileComponent(ref ProjectileComponent projectileComponent)
        {
            if (_rangedWeaponController.LastAttack)
            {
                // The extra range is added to the projectile's cleanDistance.
                projectileComponent.cleanDistance += lastShotRangeBonus;
            }
        }

        public override Entity CustomProjectileEntity()
        {
            Entity result;
            if (_rangedWeaponController.LastAttack)
            {
                // The last-shot bullet and its sound come from the same flag that the post-process
                // buffs read, so they stay in sync.
                result = entityManager.Instantiate(lastAtkEntity);
                if (lasAtkSFXBundle != null)
                {
                    _soundPlayer.PlayThrottledSFXSound(lasAtkSFXBundle);
                }
            }
            else
            {
                result = entityManager.Instantiate(normalAtkEntity);
            }

            return result;
        }
    }
}
