/*
 * Drives a ranged weapon item: it finds a target, shows a separate weapon object built from
 * protoPrefab, and spawns ECS projectile entities whose AttackComponent and ProjectileComponent
 * are filled from weapon stats, item power-ups and serialized configuration. Activate picks a
 * target, or first unholsters and shoots when the unholster tween ends, and ActivateInner routes
 * to a normal shot, a burst or a throw by attackPattern. Shots run as DOTween sequences whose
 * callbacks call SpawnProjectile. An optional RangedWeaponBehavior overrides a step whenever it
 * reports that behavior ID as defined, and a RangedWeaponControllerBase on the weapon object
 * supplies barrel transforms, state changes and appear/disappear tweens. Start must run before any
 * attack, since it sets up the entity manager, the converted prototype entity and the weapon
 * transform; Shutdown kills running sequences, releases the anchor and destroys the weapon object.
 */
using System;
using System.Collections.Generic;
using NORDEVEX;
using NORDEVEX.WeaponSystem;
using DG.Tweening;
using JetBrains.Annotations;
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using UnityEngine;
using VContainer;
using Object = UnityEngine.Object;

namespace NORDEVEX
{
    /// <summary>
    /// Extends ItemPlayerBase with ranged firing; the inherited members it reads (_statProvider,
    /// _targetFinder, _anchorProvider, _proximityProvider, _instancedItem, _aimLiveTarget) and the
    /// hooks it overrides (Start, Activate, OnUpdate, HandleProc, Shutdown) tie it into the base
    /// item loop.
    /// </summary>
    public class StandardRangedWeapon : ItemPlayerBase
    {
        /// <summary>
        /// When true, the first Activate only unholsters: the weapon then stays mounted and visible
        /// between shots, OnUpdate keeps retargeting, and the end-of-shot callback keeps the anchor
        /// and leaves the weapon shown.
        /// </summary>
        [SerializeField]
        private bool requireUnHolster = false;
        /// <summary>
        /// Probability in [0,1] compared with a uniform roll in SetTargetOnBeginAttack when
        /// aimingMode is PreferNearest; 0.5 makes the nearest-player focus win about half of the
        /// attacks. A behavior defining CustomFocusNearestPlayerChance replaces it.
        /// </summary>
        [SerializeField]
        private float preferNearestChance = 0.5f;
        [SerializeField]
        protected RangedAttackPattern attackPattern;
        [SerializeField]
        protected GameObject protoPrefab;
        [SerializeField]
        protected GameObject protoProjectilePrefab;
        /// <summary>
        /// World Y that target positions are pinned to before aiming, and the height above Origin
        /// used as the burst shot origin.
        /// </summary>
        [SerializeField]
        protected float attackYPosition = 1.5f;
        [SerializeField]
        protected float protoSpeed = 1f;
        [SerializeField]
        protected float speedIncreaseOverTime;
        [SerializeField]
        protected int shotsPerAttack = 1;
        [SerializeField]
        protected ShotsPerAttackBonusMode shotsPerAttackBonusMode;
        [SerializeField]
        protected float shotsPerAttackBonusChance;
        /// <summary>
        /// Delay in seconds before the chance-based bonus volley fires, appended as a DOTween
        /// interval in SpawnProjectileBonus.
        /// </summary>
        [SerializeField]
        protected float intervalProjectilesChanceBonus = 0.05f;
        /// <summary>
        /// Euler jitter in degrees per axis that rotates the aim vector of each chance-based bonus
        /// projectile about its spawn point; the next field jitters the spawn position itself.
        /// </summary>
        [SerializeField]
        protected Vector3 projectilesChanceBonusJitter = new Vector3(2, 5, 2);
        [SerializeField]
        protected Vector3 projectilesChanceBonusSpawnPosJitter = new Vector3(0,0,0);
        [SerializeField]
        protected RangedWeaponBehavior rangedBehavior;
        [SerializeField]
        protected bool enableProjectileOnProcHitChance = true;
        /// <summary>
        /// Tag value searched for in the item's tags; when present and no discard entity is set,
        /// spawned attacks are forced to raise proc events.
        /// </summary>
        [SerializeField]
        protected int projectileTagValue = 16;
        /// <summary>
        /// Delay before the single projectile spawned by a proc-on-hit; the two jitter fields below
        /// play the same roles as the chance-bonus ones above.
        /// </summary>
        [SerializeField]
        protected float intervalExtraProjectilesBonusOnHit = 0.1f;
        [SerializeField]
        protected Vector3 extraProjectilesOnHitBonusJitter = new Vector3(4, 5, 4);
        [SerializeField]
        protected Vector3 extraProjectilesOnHitBonusSpawnPosJitter = new Vector3(0.1f, 0, 0.1f);
        /// <summary>
        /// When true, every projectile after index 0 re-aims at a cached target found near the
        /// original point instead of sharing the first target.
        /// </summary>
        [SerializeField]
        protected bool projectileSeekIndividualTargets = false;
        [SerializeField]
        private FocusMode focusMode;
        /// <summary>
        /// Multiplied by Time.deltaTime as the Slerp factor in AimAt; at 30 and 60 fps that is 0.5
        /// per frame, and since Slerp clamps its factor, any product above 1 snaps straight to the
        /// target rotation.
        /// </summary>
        [SerializeField]
        private float aimSpeed = 30;
        [SerializeField]
        protected MuzzleID projectileMuzzleID;
        /// <summary>
        /// Forward distance from the spawn point at which the muzzle effect is placed.
        /// </summary>
        [SerializeField]
        protected float distanceMuzzle;
        [SerializeField]
        protected bool           enableScatterShot       = false;
        [SerializeField]
        protected ScatterShotConfiguration scatterShotConfiguration;
        [SerializeField]
        protected bool enableBurstShot = false;
        [SerializeField]
        protected BurstShotConfiguration burstShotConfiguration;
        [SerializeField]
        protected WeaponThrownConfiguration throwConfiguration;
        [SerializeField]
        protected bool enableBounces = false;
        [SerializeField]
        protected BounceConfiguration bounceConfiguration;
        [SerializeField]
        protected bool enableHoming = false;
        [SerializeField]
        protected HomingConfiguration homingConfiguration;
        /// <summary>
        /// When true, shots take a persistent anchor (if none is held and one is required), arm the
        /// kickback timer, and let UpdateFollow turn the weapon toward the attack target.
        /// </summary>
        [SerializeField]
        protected bool attachToPlayer = false;
        private Vector3 attachRotation = Vector3.zero;
        [SerializeField]
        private bool attachLocalPos = false;
        [SerializeField]
        private bool attachRotate = false;
        
        /// <summary>
        /// Normal and burst patterns count as shot types; only Thrown counts as a thrown type.
        /// </summary>
        public WeaponShot WeaponShotType => weaponShotType;
        public bool IsWeaponShotType => attackPattern == RangedAttackPattern.NormalShot || attackPattern == RangedAttackPattern.BurstShot;
        public bool IsWeaponThrowType => attackPattern == RangedAttackPattern.Thrown;

        [Inject]
        private IEntityPropProvider _entityPropProvider;
        [Inject]
        private IImpactSpawner _impactSpawner;
        
        protected Transform weaponTransform;
        /// <summary>
        /// Handle of the persistent anchor held while attached or unholstered; null means none is
        /// held, and the release paths reset it to null after releasing.
        /// </summary>
        protected AnchorHandle? _anchorHandle = null;
        protected float _kickbackTimer = 0;
        
        /// <summary>
        /// Fetched from the default world in Start; homing retargeting is queued through it as an
        /// update callback rather than done inside HandleProc.
        /// </summary>
        protected TaskMasterSystem taskMasterSystem;
        protected EntityManager entityManager;
        /// <summary>
        /// Prototype entity converted once in Start from the projectile prefab or protoPrefab; each
        /// shot instantiates a copy of it.
        /// </summary>
        protected Entity attackEntity;
        /// <summary>
        /// Set opposite to the shot direction whenever kickBackAmount is positive; _kickbackTimer
        /// is set to the appear speed alongside it for attached weapons.
        /// </summary>
        protected Vector3 _kickbackDirection = Vector3.zero;
        /// <summary>
        /// Countdown between retarget scans in OnUpdate, set to 0.2 seconds after each successful
        /// scan.
        /// </summary>
        private float _aimUpdateTimer;
        [SerializeField]
        protected float kickBackAmount;
        [SerializeField]
        private AnimationCurve kickbackCurveAlongDirection;
        [SerializeField]
        private AnimationCurve kickbackCurveAlongYAxis;
        
        [SerializeField]
        protected WeaponShot weaponShotType;
        /// <summary>
        /// The shot or unholster sequence currently running; end callbacks set it back to null, and
        /// Shutdown kills it when an action is still in progress.
        /// </summary>
        protected Sequence sequence;
        /// <summary>
        /// Bonus sequences are created with auto-kill off, so they persist after completing; this
        /// list holds them so completed ones can be killed on the next spawn and Shutdown can kill
        /// the rest.
        /// </summary>
        protected List<Sequence> bonusProjectileSequence = new List<Sequence>();
        /// <summary>
        /// While not Entity.Null, LastConfigAttackComponent turns new attacks into discard attacks
        /// bound to this entity; RangedWeaponProcOnHit sets it just around each proc-spawned
        /// projectile and clears it right after.
        /// </summary>
        protected Entity entityDiscardProcOnHit = Entity.Null;
        /// <summary>
        /// Created in Start and disposed in OnDestroy.
        /// </summary>
        private BlobAssetStore blobAssetStore;

        /// <summary>
        /// Cached in Start from RangedWeaponController so RotationModifier does not walk the weapon
        /// hierarchy on every read.
        /// </summary>
        private RangedWeaponControllerBase _rangedWeaponController;

        [SerializeField]
        private bool enableProjectileCleanMode = false;
        [SerializeField]
        private ProjectileCleanMode projectileCleanMode;
        [SerializeField]
        private bool                                    enableCleanByDislocating                  = false;
        /// <summary>
        /// Added to the weapon range to form each projectile's clean distance.
        /// </summary>
        [SerializeField]
        private float                                   bonusCleanDistance                        = 0;

        // counts every projectile shot
        private int _projectileShootCounter;

        /// <summary>
        /// True unless a behavior defines UpdateLiveAimTarget and returns false; ActivateInner also
        /// checks it before locking the anchor on the target.
        /// </summary>
        public override bool UpdateAimLiveTarget
        {
            get
            {
                return rangedBehavior == null || !rangedBehavior.IsBehaviorDefined(AttackBehaviorID.UpdateLiveAimTarget) || rangedBehavior.UpdateLiveAimTarget();
            }
        }

        /// <summary>
        /// Same default-true pattern: only a behavior defining NotRotateOnAction can turn it off,
        /// through its FreeUpdateAnchorOnAction result.
        /// </summary>
        public override bool FreeUpdateAnchorOnAction
        {
            get
            {
                return rangedBehavior == null || !rangedBehavior.IsBehaviorDefined(AttackBehaviorID.NotRotateOnAction) || rangedBehavior.FreeUpdateAnchorOnAction();
            }
        }

        /// <summary>
        /// Null tells the caller to keep its own anchoring speed; only a behavior defining
        /// CustomAnchoringSpeedSimulation supplies a value for the given distance to the anchor.
        /// </summary>
        public override float? CustomSpeedSimulation(float magnitudeToAnchor)
        {
            if (rangedBehavior == null || !rangedBehavior.IsBehaviorDefined(AttackBehaviorID.CustomAnchoringSpeedSimulation))
            {
                return null;
            }

            return rangedBehavior.CustomAnchoringSpeedSimulation(magnitudeToAnchor);
        }

        public IAnchorProvider AnchorProvider => _anchorProvider;

        /// <summary>
        /// Searches the weapon object and its children on each read; it yields null before
        /// CreateWeaponInstance has run and after Shutdown has destroyed the weapon.
        /// </summary>
        public RangedWeaponControllerBase RangedWeaponController
        {
            get
            {
                if (weaponTransform != null)
                {
                    return weaponTransform.GetComponentInChildren<RangedWeaponControllerBase>();
                }

                return null;
            }
        }
		
        /// <summary>
        /// Order matters here: the controller lookup at the end reads weaponTransform, which only
        /// exists once CreateWeaponInstance has instantiated the weapon object, and the behavior is
        /// set up before the controller.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            // NearestLastTarget focus is applied once here, while PreferNearest re-rolls its focus
            // on every attack.
            if (focusMode == FocusMode.NearestLastTarget)
            {
                _targetFinder.SetFocusPolicy(true);
            }
            
            blobAssetStore = new BlobAssetStore();
            entityManager = World.DefaultGameObjectInjectionWorld.EntityManager;
            taskMasterSystem = World.DefaultGameObjectInjectionWorld.GetOrCreateSystem<TaskMasterSystem>();
            CreateWeaponInstance();
            
            // implicit find behavior component - this is less cost
            if (rangedBehavior == null)
            {
                // Falls back to a RangedWeaponBehavior on the same GameObject when none was
                // assigned in the inspector.
                var behavior = GetComponent<RangedWeaponBehavior>();
                if (behavior)
                {
                    rangedBehavior = behavior;
                }
            }

            if (rangedBehavior != null)
            {
                rangedBehavior.Setup(this);
            }

            // Read once into a local, since the property searches the hierarchy on each access.
            var rangedController = RangedWeaponController;
            if (rangedController != null)
            {
                rangedController.Setup(this);
                _rangedWeaponController = rangedController;
            }
        }

        /// <summary>
        /// Uses the controller's rotation modifier only when it reports an override, otherwise
        /// keeps the base value.
        /// </summary>
        public override float RotationModifier
        {
            get
            {
                if (_rangedWeaponController != null && _rangedWeaponController.HasRotationOverride)
                {
                    return _rangedWeaponController.RotationModifier;
                }

                return base.RotationModifier;
            }
        }

        /// <summary>
        /// No behavior, or one without a CanActivate definition, lets the weapon activate.
        /// </summary>
        protected override bool CheckActiveAble()
        {
            return rangedBehavior == null || !rangedBehavior.IsBehaviorDefined(AttackBehaviorID.CanActivate) || rangedBehavior.CanActivate();
        }

        /// <summary>
        /// Returns true once an unholster has started even though nothing is fired yet; the shot
        /// follows from the unholster tween's OnComplete. A weapon that is already unholstered, or
        /// never needs it, goes straight to ActivateInner with automatic targeting.
        /// </summary>
        public override bool Activate()
        {
            SetTargetOnBeginAttack();
            
            if (IsUnHolsterRequired())
            {
                if (_isHolstered)
                {
                    // Scans within weapon range; with no target in range the weapon stays
                    // holstered and activation fails.
                    var attackRange = _statProvider.GetWeaponRange(_weaponData, _instancedItem.Rarity, _instancedItem);
                    var targetNearScan = _targetFinder.FindInitialTarget(currentPrioritySpotPriority, 0f, attackRange);
                    if (!targetNearScan.HasValue)
                    {
                        return false;
                    }

                    Target target = new Target(targetNearScan.Value.position, targetNearScan.Value.entity);
                    Unholster(true, target);
                    return true;   
                }
            }
            
            return ActivateInner(true, Target.Null);
            
        }

        /// <summary>
        /// Returns false when no target position was found or attackPattern matches none of the
        /// three handled patterns; a manual target's position and entity are used exactly as given.
        /// </summary>
        private bool ActivateInner(bool autoFindTarget, Target manualTarget)
        {
            Vector3? attackPosition = null;
            Entity targetEntity = Entity.Null;
            if (autoFindTarget)
            {
                // A live aim target takes priority over a fresh scan and is cleared once used, so
                // the next activation scans again unless aiming refreshes it.
                if (_aimLiveTarget.HasValue)
                {
                    attackPosition = _aimLiveTarget.Value.position;
                    targetEntity = _aimLiveTarget.Value.entity;
                    ClearAim();
                }
                else
                {
                    var attackRange = _statProvider.GetWeaponRange(_weaponData, _instancedItem.Rarity, _instancedItem);
                    var targetNearScan = _targetFinder.FindInitialTarget(currentPrioritySpotPriority, 0f, attackRange);
                    if (targetNearScan.HasValue)
                    {
                        attackPosition = targetNearScan.Value.position;
                        targetEntity = targetNearScan.Value.entity;
                    }
                }
            }
            else
            {
                attackPosition = manualTarget.position;
                targetEntity = manualTarget.entity;
            }

            if (attackPosition.HasValue)
            {
                var pos = attackPosition.Value;
                var entity = targetEntity;
                // Registers the attack point with the proximity provider for the length of the
                // weapon's cooldown.
                _proximityProvider.AddProximitySpot(pos, 1.0f, 0, GetCooldown());
                if (attackPattern == RangedAttackPattern.NormalShot)
                {
                    // Only normal shots lock the anchor onto the target, and only while live aim
                    // updates are on and an anchor is held.
                    if (UpdateAimLiveTarget && _anchorHandle.HasValue)
                    {
                        _anchorProvider.SetAnchorLockOnTarget(_anchorHandle.Value, pos);
                    }
                    AttackShot(pos, entity);
                    return true;
                }
                else if (attackPattern == RangedAttackPattern.Thrown)
                {
                    AttackThrown(pos);
                    return true;
                }
                else if (attackPattern == RangedAttackPattern.BurstShot)
                {
                    AttackShotBurst(pos, entity);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only PreferNearest aiming re-rolls: a roll below the chance focuses the nearest player
        /// for this attack, and the focus policy is set to false each time.
        /// </summary>
        private void SetTargetOnBeginAttack()
        {
            if (aimingMode == AimingMode.PreferNearest)
            {
                var chance = preferNearestChance;
                if (rangedBehavior != null && rangedBehavior.IsBehaviorDefined(AttackBehaviorID.CustomFocusNearestPlayerChance))
                {
                    chance = rangedBehavior.CustomFocusNearestPlayerChance();
                }

                bool isPreferNearest = false;
                if(UnityEngine.Random.Range(0.0f, 1.0f) < chance)
                {
                    isPreferNearest = true;
                }
                _targetFinder.SetFocusNearestPlayerChance(isPreferNearest);
                _targetFinder.SetFocusPolicy(false);
            }
        }

        /// <summary>
        /// Releases the blob store created in Start.
        /// </summary>
        private void OnDestroy()
        {
            blobAssetStore.Dispose();
        }
        
        private Entity ConvertPrefab(GameObject prefab)
        {
            return _entityPropProvider.ConvertManagedEntity(prefab);
        }

        /// <summary>
        /// Normal and burst shots convert the projectile prefab into the attack entity while thrown
        /// attacks convert protoPrefab itself; in every case protoPrefab is also instantiated as
        /// the visible weapon, which starts hidden.
        /// </summary>
        protected virtual void CreateWeaponInstance()
        {
            if (attackPattern == RangedAttackPattern.NormalShot || attackPattern == RangedAttackPattern.BurstShot)
            {
                attackEntity = ConvertPrefab(protoProjectilePrefab);
            }

            if (attackPattern == RangedAttackPattern.Thrown)
            {
                attackEntity = ConvertPrefab(protoPrefab);
            }

            var weaponObject = Object.Instantiate(protoPrefab);
            weaponTransform = weaponObject.transform;
            
            if (enableWeaponEmission)
            {
                var mesh = weaponTransform.GetComponentInChildren<MeshRenderer>();
                if (mesh)
                {
                    // Reading MeshRenderer.material gives this renderer its own material instance,
                    // so emission changes stay off the shared asset; that instance is then handed
                    // to DestroyLater.
                    var mat = mesh.material;
                    ConfigureMaterial(mat);
                    DestroyLater(mat);
                }
            }
            
            SetWeaponActive(false);
        }

        protected void SetWeaponActive(bool active)
        {
            // WARNING: make sure that weapon transform in "protoPrefab" isn't activated, otherwise this have no effect
            weaponTransform.gameObject.SetActive(active);
        }

        /// <summary>
        /// Overridable entry for normal shots; the base version goes straight to WeaponAttackShot.
        /// </summary>
        protected virtual void AttackShot(Vector3 target, Entity targetEntity)
        {
            WeaponAttackShot(target, targetEntity);
        }
        
        public int ProjectileShootCounter => _projectileShootCounter;

        /// <summary>
        /// Takes only the first Bounces power-up, rounded to the nearest int, so 1.6 gives 2; a
        /// null item or power-up list gives 0.
        /// </summary>
        public int BonusBounces
        {
            get
            {
                if (_instancedItem != null && _instancedItem.PowerUps != null)
                {
                    var index = _instancedItem.PowerUps.FindIndex(x => x.itemStatID == ItemStatID.Bounces);
                    if (index != -1)
                    {
                        return Mathf.RoundToInt(_instancedItem.PowerUps[index].value);
                    }
                }

                return 0;
            }
        }
        
        /// <summary>
        /// With useWeaponDataBounces the count comes from the item's intrinsic Bounces stat, 0 when
        /// absent; otherwise the configured fixed value is returned.
        /// </summary>
        public int IntrinsicBounces
        {
            get
            {
                if (bounceConfiguration.useWeaponDataBounces)
                {
                    if (_instancedItem != null && _instancedItem.GetIntrinsicStat(ItemStatID.Bounces, out var value))
                    {
                        return Mathf.RoundToInt(value);
                    }

                    return 0;
                }
                
                return bounceConfiguration.intrinsicBounces;
            }
        }
        
        /// <summary>
        /// Rounded intrinsic Pierce stat, or 0 when the item lacks it.
        /// </summary>
        public int IntrinsicPierces
        {
            get
            {
                if (_instancedItem != null && _instancedItem.GetIntrinsicStat(ItemStatID.Pierce, out var value))
                {
                    return Mathf.RoundToInt(value);
                }

                return 0;
            }
        }

        /// <summary>
        /// Unlike the bounce getter, sums every Pierce power-up and floors the total: 0.6 + 0.6 =
        /// 1.2 gives 1.
        /// </summary>
        public int PowerUpPierces
        {
            get
            {
                if (_instancedItem != null)
                {
                    var value = 0f;
                    if (_instancedItem.PowerUps.Count > 0)
                    {
                        foreach (var powerUp in _instancedItem.PowerUps)
                        {
                            if (powerUp.itemStatID == ItemStatID.Pierce)
                            {
                                value += powerUp.value;
                            }
                        }
                        return Mathf.FloorToInt(value);
                    }
                }

                return 0;
            }
        }
        
        /// <summary>
        /// Homing starts toward the shot's target entity; HanleProcOnHitHoming later moves
        /// targetEntity to another enemy after each hit.
        /// </summary>
        private void ConfigureHoming(ref ProjectileComponent projectileComponent, Entity targetEntity)
        {
            projectileComponent.homing = true;
            projectileComponent.targetEntity = targetEntity;
            projectileComponent.speedHomingRotate = homingConfiguration.speedHomingRotate;
            projectileComponent.delayHoming = homingConfiguration.delayHoming;
        }

        /// <summary>
        /// Overwrites the passthrough count CreateAttackComponent computed, with one pass per
        /// bounce plus the first hit: 2 bounces give passthroughCount 3. Chance rolls repeatedly up
        /// to intrinsicBounces; ChanceToChainBounces adds one tiered roll to the fixed intrinsic
        /// plus power-up count; any other policy uses that fixed count alone.
        /// </summary>
        private void ConfigureBounces(ref AttackComponent attackComp, ref ProjectileComponent projectileComponent)
        {
            if (!enableBounces)
            {
                return; 
            }
            int bounceAmounts;
            switch (bounceConfiguration.bouncePolicy)
            {
                case BouncePolicy.Chance:
                    bounceAmounts =
                        EstimateChangeBasedBounce(IntrinsicBounceChance() + PowerUpsBouncesChange(),
                            bounceConfiguration.intrinsicBounces);
                    break;
                case BouncePolicy.ChanceToChainBounces:
                        bounceAmounts = IntrinsicBounces + BonusBounces + CalcBounceChain(IntrinsicBounceChance() + PowerUpsBouncesChange());
                    break;
                default:
                    bounceAmounts = IntrinsicBounces + BonusBounces;
                    break;
            }

            var rawBounceAmounts = bounceAmounts;
            
            attackComp.passthroughCount = 1 + bounceAmounts;
            projectileComponent.bounces = bounceAmounts;
            projectileComponent.bounceDamageReduction = bounceConfiguration.damageReduction;
            
            // fall back from passthrough to a plain bullet impact when there are no bounces
            if (rawBounceAmounts == 0 && attackComp.impactType == ImpactType.BulletPassthrough)
            {
                attackComp.impactType = ImpactType.Bullet;
            }
        }

        /// <summary>
        /// Reads the rarity-tiered ChanceBounces value from the weapon's secondary stats, 0 when
        /// the tier has none.
        /// </summary>
        private float IntrinsicBounceChance()
        {
            if (InventoryItemData.GetKeyedTieredValue(WeaponData.secondaryStats, _instancedItem.Rarity, ItemStatID.ChanceBounces, out var result))
            {
                return result;
            }

            return 0;
        }
        
        /// <summary>
        /// Only the first ChanceBounces power-up counts; the bounce policies add it to the
        /// intrinsic chance, so 0.3 + 0.2 gives a 0.5 chance.
        /// </summary>
        private float PowerUpsBouncesChange()
        {
            if (_instancedItem.PowerUps != null)
            {
                var index = _instancedItem.PowerUps.FindIndex(x => x.itemStatID == ItemStatID.ChanceBounces);
                if (index != -1)
                {
                    return _instancedItem.PowerUps[index].value;
                }
            }

            return 0;
        }

        /// <summary>
        /// A single roll: on success returns the rarity-tiered Bounces value rounded, otherwise 0;
        /// a chance of 1 or more always succeeds and 0 never does.
        /// </summary>
        private int CalcBounceChain(float totalBounceChange)
        {
            if (UnityEngine.Random.Range(0.0f, 1.0f) < totalBounceChange)
            {
                if (InventoryItemData.GetKeyedTieredValue(WeaponData.secondaryStats, _instancedItem.Rarity, ItemStatID.Bounces, out var result))
                {
                    return Mathf.RoundToInt(result);
                }
            }

            return 0;
        }

        /// <summary>
        /// Keeps rolling while each roll succeeds, stopping at maxBounce; with chance 0.5 and max 3
        /// the odds are 1/2 for 0, 1/4 for 1, 1/8 for 2 and 1/8 for 3.
        /// </summary>
        private int EstimateChangeBasedBounce(float bounceChance, int maxBounce)
        {
            var bounceAmounts = 0;
            while (UnityEngine.Random.Range(0.0f, 1.0f) < bounceChance && bounceAmounts < maxBounce)
            {
                bounceAmounts++;
            }

            return bounceAmounts;
        }

        /// <summary>
        /// Averages the rolled count over many runs, 1000 by default; chance 0.5 with max 3 tends
        /// toward 0.875.
        /// </summary>
        private float EstimateMedianChangeBasedBounce(float bounceChance, int maxBounce, int iteration = 1000)
        {
            float average = 0;
            for (int i = 0; i < iteration; i++)
            {
                average += EstimateChangeBasedBounce(bounceChance, maxBounce);
            }

            return average / iteration;
        }
        
        /// <summary>
        /// Passthrough adds the mode's base, the character pierce and the power-up pierces:
        /// Counting with passthroughCount 2, intrinsic pierce 1, character pierce 0.6 (rounds to 1)
        /// and power-up pierce 1.5 (floors to 1) gives 5. ConfigureBounces may replace this count
        /// later when bounces are enabled.
        /// </summary>
        public override AttackComponent CreateAttackComponent()
        {
            //normalPassthrough always enabled
            var passthrough = 1;
            switch (weaponShotType.passthroughMode)
            {
                case WeaponShot.PassthroughMode.None:
                    passthrough =
                        1; //This is default value, DO NOT REMOVE
                    break;
                case WeaponShot.PassthroughMode.Always:
                    passthrough = 1;
                    break;
                case WeaponShot.PassthroughMode.Counting:
                    passthrough = weaponShotType.passthroughCount + IntrinsicPierces;
                    break;
                case WeaponShot.PassthroughMode.OnCrit:
                    passthrough =  weaponShotType.passthroughCount + IntrinsicPierces;
                    break;
            }
            
            passthrough += Mathf.RoundToInt(_statProvider.CharacterStat.pierce);
            passthrough += PowerUpPierces;

            AttackComponent attackComponent;
            attackComponent =  new AttackComponent()
            {
                weapon = _instancedItem.ItemData.ItemID,
                itemInstanceID = _instancedItem.InstanceID,
                damage = _statProvider.GetWeaponDamage(_weaponData, _instancedItem.Rarity, _instancedItem), 
                force = _statProvider.GetWeaponKnockback(_weaponData, _instancedItem.Rarity),
                forceOrigin = Origin,
                impactType = weaponShotType.projectileImpactType,
                
                shakeType = shakeType,
                
                alwayPassthrough = weaponShotType.passthroughMode == WeaponShot.PassthroughMode.Always,
                passthroughCount = passthrough,
                
                ratioDamagePassThrough = _statProvider.GetWeaponPierceDamageReduce(_instancedItem),
                
                critChance = _statProvider.GetWeaponCritChance(_weaponData, _instancedItem.Rarity, _instancedItem),
                critModifier = _statProvider.GetWeaponCritModifier(_weaponData, _instancedItem.Rarity, _instancedItem),
            
                lifesteal = _statProvider.GetWeaponLifeStealChance(_weaponData, _instancedItem.Rarity, _instancedItem),
            
                multihit = (enableBounces || enableHoming),

                isHit = false,
                manually = false,
            
                chanceGiveItemOnHit = GetChanceGiveItemOnHit(),
                procData2 = GetAdditionProcData(),
                
                killTrack = KillTrack,
                
                extraLifeStealOnKill = GetExtraLifeStealEnemiesDead(),
                
                passthroughOnCrit = weaponShotType.passthroughMode == WeaponShot.PassthroughMode.OnCrit
            };
            
            // Clean-by-dislocating needs both the clean mode switch and the dislocating flag.
            if (enableProjectileCleanMode && enableCleanByDislocating)
            {
                    attackComponent.cleanByDislocating = true;
            }
            
            // The behavior sees the component before the proc configuration, so
            // LastConfigAttackComponent's proc flags apply on top of its changes.
            if (rangedBehavior != null && rangedBehavior.IsBehaviorDefined(AttackBehaviorID.PostProcessAttackComponent))
            {
                rangedBehavior.PostProcessAttackComponent(ref attackComponent);
            }
            
            LastConfigAttackComponent(ref attackComponent);

            return attackComponent;
        }

        /// <summary>
        /// Does nothing when projectile-on-proc is disabled. Normally it forces proc events when
        /// the item carries the projectile tag or homing is on; while entityDiscardProcOnHit is set
        /// it instead binds the attack to that entity as a discard attack and sets
        /// cantDoMainProcEventHandler, the same-named flag HandleProc tests on ProcPoint before
        /// spawning proc projectiles.
        /// </summary>
        public void LastConfigAttackComponent(ref AttackComponent attackComponent)
        {
            if (enableProjectileOnProcHitChance)
            {
                if (entityDiscardProcOnHit.Equals(Entity.Null))
                {
                    attackComponent.forceProcEventHandler = HasProjectilesTag() || enableHoming;
                }
                else
                {
                    attackComponent.cantDoMainProcEventHandler = true;
                    attackComponent.useDiscardAtk = true;
                    attackComponent.enProc = entityDiscardProcOnHit;
                    attackComponent.forceProcEventHandler = enableHoming;
                }
            }
        }

        /// <summary>
        /// Linear scan of the item's tags for projectileTagValue.
        /// </summary>
        private bool HasProjectilesTag()
        {
            foreach (var tag in _instancedItem.ListTag())
            {
                if (tag.value == projectileTagValue)
                {
                    return true;
                }
            }

            return false;
        }

        #region Proc Effect

        /// <summary>
        /// Up to three reactions per proc run in order: the proc-on-hit projectile roll (skipped
        /// when the ProcPoint carries cantDoMainProcEventHandler), the behavior's ProcOnHit, and
        /// homing retargeting.
        /// </summary>
        public override void HandleProc(ProcPoint procPoint)
        {
            if (enableProjectileOnProcHitChance && !procPoint.cantDoMainProcEventHandler)
            {
                RangedWeaponProcOnHit(procPoint);
            }
            
            if (rangedBehavior != null && rangedBehavior.IsBehaviorDefined(AttackBehaviorID.ProcOnHit))
            {
                rangedBehavior.ProcOnHit(procPoint);
            }

            if (enableHoming)
            {
                HanleProcOnHitHoming(procPoint);
            }
        }

        /// <summary>
        /// Runs later in a TaskMasterSystem update callback, by which time the attack entity may be
        /// gone, so the existence and component checks skip it then. The attack becomes a discard
        /// attack bound to the hit entity, and a homing projectile moves to the first nearby target
        /// other than that entity, or loses its target when there is none.
        /// </summary>
        private void HanleProcOnHitHoming(ProcPoint procPoint)
        {
            taskMasterSystem.AddUpdateCallback(() =>
            {
                if (entityManager.Exists(procPoint.atkEn) &&
                    entityManager.HasComponent<AttackComponent>(procPoint.atkEn) &&
                    entityManager.HasComponent<ProjectileComponent>(procPoint.atkEn))
                {
                    var attackComponent = entityManager.GetComponentData<AttackComponent>(procPoint.atkEn);
                    attackComponent.useDiscardAtk = true;
                    attackComponent.enProc = procPoint.enProc;

                    var projectileComponent = entityManager.GetComponentData<ProjectileComponent>(procPoint.atkEn);
                    if (projectileComponent.homing)
                    {
                        var attackRange = _statProvider.GetWeaponRange(_weaponData, _instancedItem.Rarity, _instancedItem);
                        // Searches around the hit position between the homing config's minimum
                        // radius and the weapon range, returning at most countFindingNewEnemies
                        // targets; the native array is disposed below.
                        var nearestTargets = _proximityProvider.NearestTargetsAroundLocation(procPoint.entityPosition, homingConfiguration.minRadiusFindingNewEnemy, attackRange,
                            homingConfiguration.countFindingNewEnemies);

                        var haveNewTargetEntity = false;
                        if (nearestTargets.Length > 0)
                        {
                            for (int i = 0; i < nearestTargets.Length; i++)
                            {
                                var target = nearestTargets[i];
                                // Skips the entity just hit so the projectile does not home
                                // straight back onto it.
                                if (!target.entity.Equals(procPoint.enProc))
                                {
                                    haveNewTargetEntity = true;
                                    projectileComponent.previousHomingDirection = new float3(0, -1000, 0);
                                    projectileComponent.targetEntity = nearestTargets[i].entity;
                                    break;
                                }
                            }
                        }

                        if (!haveNewTargetEntity)
                        {
                            projectileComponent.targetEntity = Entity.Null;
                        }

                        // Disposed only inside the homing branch, where it was created.
                        nearestTargets.Dispose();
                    }

                    entityManager.SetComponentData(procPoint.atkEn, attackComponent);
                    entityManager.SetComponentData(procPoint.atkEn, projectileComponent);
                }
            });
        }

        /// <summary>
        /// Rolls ChanceProjectilesOnProcHit; on success picks one of up to five targets near the
        /// hit and fires one bonus projectile from the proc position after
        /// intervalExtraProjectilesBonusOnHit. The hook pair sets entityDiscardProcOnHit only for
        /// the duration of that SpawnProjectile call, so just that projectile is built as a discard
        /// attack.
        /// </summary>
        private void RangedWeaponProcOnHit(ProcPoint procPoint)
        {
            if (RGUtility.Chancef(ChanceProjectilesOnProcHit))
            {
                var attackRange = _statProvider.GetWeaponRange(_weaponData, _instancedItem.Rarity, _instancedItem);
                var nearestTargets = _proximityProvider.NearestTargetsAroundLocation(procPoint.entityPosition, 0.1f, attackRange, 5);
                if (nearestTargets.Length > 0)
                {
                    // Picks one random target from the found set with a freshly seeded generator.
                    var target = RGUtility.RandomTake(nearestTargets, 1, URandom.CreateSeeded())[0];
                    var p1 = procPoint.position;
                    var p4 = target.position;
                    
                    SpawnProjectileBonus(1, p1, p4, target.entity, intervalExtraProjectilesBonusOnHit, extraProjectilesOnHitBonusSpawnPosJitter, extraProjectilesOnHitBonusJitter,
                        () =>
                        {
                            entityDiscardProcOnHit = procPoint.enProc;
                        },
                        () =>
                        {
                            entityDiscardProcOnHit = Entity.Null;
                        });
                }
                // Disposed outside the length check so an empty result is released too.
                nearestTargets.Dispose();
            }
        }

        #endregion

        /// <summary>
        /// Fills the curve points (start, p2, p3, target) and flight settings; cleanDistance is the
        /// weapon range plus bonusCleanDistance, e.g. 8 + 2 = 10. Projectiles on the CurveObject
        /// orbit orient along their curve, and a behavior may post-process the result.
        /// </summary>
        public virtual ProjectileComponent CreateProjectileComponent(Vector3 direct, Vector3 spawnPosition, (Vector3 point2, Vector3 point3) points, Vector3 targetPosition, Quaternion projectileOffsetRotate, ProjectileOrbitType projectileOrbitType, ImpactType impactType, bool lockAtGround)
        {
            var projectileComponent = new ProjectileComponent()
            {
                projectileOrbitType = projectileOrbitType,
                impactType = impactType,
                direction = direct,
                speed = protoSpeed,
		        speedIncreaseOverTime = speedIncreaseOverTime,
                destroyManual = false,
                lockAtGroundLevel = lockAtGround,
                changeCleanDistance = true,
                cleanDistance = _statProvider.GetWeaponRange(WeaponData, _instancedItem.Rarity, _instancedItem) + bonusCleanDistance,
                
                t = 0f,
                startPosition = spawnPosition,
                p2 = points.point2,
                p3 = points.point3,
                targetPosition = targetPosition,
                offsetRotate = projectileOffsetRotate,
                orientAlongCurve = projectileOrbitType == ProjectileOrbitType.CurveObject,
                
                bounces = 0
            };

            if (enableProjectileCleanMode)
            {
                projectileComponent.cleanMode = projectileCleanMode;
            }
            
            if (rangedBehavior != null && rangedBehavior.IsBehaviorDefined(AttackBehaviorID.PostProcessProjectileComponent))
            {
                rangedBehavior.PostProcessProjectileComponent(ref projectileComponent);
            }
            
            return projectileComponent;
        }

        /// <summary>
        /// Also null when the weapon object has no controller or the controller has no mounting
        /// transform; unlike GetSpawnPosition there is no fallback.
        /// </summary>
        [CanBeNull] // if weaponTransform is null, the return also null
        public Transform GetMountingTransform()
        {
            if (weaponTransform != null)
            {
                var weaponController = weaponTransform.GetComponent<RangedWeaponControllerBase>();
                if (weaponController != null && weaponController.ProjectileMountingTransform != null)
                {
                    return weaponController.ProjectileMountingTransform;
                }
            }

            return null;
        }

        /// <summary>
        /// Uses the controller's mounting transform when one exists, otherwise a point 1.5 units
        /// above Origin.
        /// </summary>
        public Vector3 GetSpawnPosition()
        {
            if (weaponTransform != null)
            {
                var weaponController = weaponTransform.GetComponent<RangedWeaponControllerBase>();
                // Read once: a looping controller moves to its next barrel on every read.
                var mountingTransform = weaponController != null ? weaponController.ProjectileMountingTransform : null;
                if (mountingTransform != null)
                {
                    return mountingTransform.position;
                    
                }
            }
            
            return Origin + new Vector3(0, 1.5f, 0);
        }
        
        /// <summary>
        /// First Projectiles power-up, rounded to the nearest int; 0 without one.
        /// </summary>
        public int BonusProjectiles
        {
            get
            {
                if (_instancedItem.PowerUps != null)
                {
                    var index = _instancedItem.PowerUps.FindIndex(x => x.itemStatID == ItemStatID.Projectiles);
                    if (index != -1)
                    {
                        return Mathf.RoundToInt(_instancedItem.PowerUps[index].value);
                    }
                }

                return 0;
            }
        }

        /// <summary>
        /// Only the first ChanceProjectiles power-up is read; GetShotsPerAttack passes the value to
        /// RGUtility.Chancef.
        /// </summary>
        public float ChanceProjectiles
        { 
            get
            {
                if (_instancedItem.PowerUps != null)
                {
                    var index = _instancedItem.PowerUps.FindIndex(x => x.itemStatID == ItemStatID.ChanceProjectiles);
                    if (index != -1)
                    {
                        return _instancedItem.PowerUps[index].value;
                    }
                }

                return 0;
            }
        }

        /// <summary>
        /// First ChanceProjsOnProc power-up; rolled once per proc in RangedWeaponProcOnHit.
        /// </summary>
        public float ChanceProjectilesOnProcHit
        {
            get
            {
                if (_instancedItem.PowerUps != null)
                {
                    var index = _instancedItem.PowerUps.FindIndex(x => x.itemStatID == ItemStatID.ChanceProjsOnProc);
                    if (index != -1)
                    {
                        return _instancedItem.PowerUps[index].value;
                    }
                }

                return 0;
            }
        }

        /// <summary>
        /// The base count is shotsPerAttack unless the item has an intrinsic Projectiles stat,
        /// which replaces it; power-up projectiles are then added always or only on a
        /// shotsPerAttackBonusChance roll. The out value is the delayed bonus volley: on a
        /// ChanceProjectiles success it equals the full shot count under MoreProjectiles scatter, 0
        /// under other scatter modes, and 1 without scatter. E.g. intrinsic 2 plus one power-up
        /// projectile gives 3, and a success with MoreProjectiles fires 3 more.
        /// </summary>
        public int GetShotsPerAttack(out int bonusProjectilesPowerUp)
        {
            var result = shotsPerAttack;
            //Projectiles from Intrinsic
            if (_instancedItem != null && _instancedItem.GetIntrinsicStat(ItemStatID.Projectiles, out var value))
            {
                result = Mathf.RoundToInt(value);
            }

            if (shotsPerAttackBonusMode == ShotsPerAttackBonusMode.Chance)
            {
                //Projectiles from power-ups, only added when the chance succeeds
                result = RGUtility.Chancef(shotsPerAttackBonusChance)                                           ? result + BonusProjectiles       : result;
            }
            else
            {
                result = result                                                                                 + BonusProjectiles;
            }
            
            if (RGUtility.Chancef(ChanceProjectiles))
            {
                if (enableScatterShot) 
                {
                    if (scatterShotConfiguration.scatterShotBonusMode == ScatterShotBonusMode.MoreProjectiles)
                    {
                        bonusProjectilesPowerUp = result;
                    }
                    else
                    {
                        bonusProjectilesPowerUp = 0;
                    }
                }
                else
                {
                    bonusProjectilesPowerUp = 1;
                }
            }
            else
            {
                bonusProjectilesPowerUp = 0;
            }
            
            return result;
        }
        
        /// <summary>
        /// Waits interval, then fires bonusCount projectiles; each one restarts from the original
        /// spawn point before jitter so offsets do not accumulate, and its target is rotated about
        /// the jittered spawn point by the angle jitter. hookIn and hookOut wrap each single spawn,
        /// and spawnMuzzle is passed as false so bonus shots add no muzzle effect.
        /// </summary>
        private void SpawnProjectileBonus(int bonusCount, Vector3 spawnPosition, Vector3 targetPosition,
            Entity targetEntity, float interval, Vector3 spawnPosJitter, Vector3 angleJitter, Action hookIn = null, Action hookOut = null)
        {
            var seq = DOTween.Sequence().AppendInterval(interval).AppendCallback(() =>
            {
                var originalPost = spawnPosition;
                for (int i = 0; i < bonusCount; i++)
                {
                    spawnPosition = originalPost;
                    spawnPosition += spawnPosJitter.RandomJitter();
                    Vector3 jitteredTargetPosition = Quaternion.Euler(angleJitter.RandomJitter()) * (targetPosition - spawnPosition) + spawnPosition;
                    hookIn?.Invoke();
                    SpawnProjectile(targetEntity, spawnPosition, jitteredTargetPosition, i, bonusCount, false);
                    hookOut?.Invoke();
                }
            }).SetAutoKill(false);

            // Prunes completed sequences before adding the new one; the index steps back after
            // RemoveAt so the element that slid into place is not skipped.
            for (int i = 0; i < bonusProjectileSequence.Count; i++)
            {
                if (bonusProjectileSequence[i].IsComplete())
                {
                    bonusProjectileSequence[i].Kill(false);
                    bonusProjectileSequence.RemoveAt(i);
                    i--;
                }
            }
            
            bonusProjectileSequence.Add(seq);
        }

        /// <summary>
        /// Each call bumps the shot counter, including when a behavior spawns the projectile
        /// itself. The target height is pinned, burst and scatter jitter shape a flat direction,
        /// and then either the behavior's SpawnProjectile takes over or a new entity receives its
        /// transform, attack, projectile, scale, spin and, for the first projectile, a muzzle
        /// effect.
        /// </summary>
        protected virtual void SpawnProjectile(Entity targetEntity, Vector3 spawnPosition, Vector3 targetPosition, int projectileIdx, int projectileCount, bool spawnMuzzle = true)
        {
            _projectileShootCounter++;
            
            // Projectile 0 keeps the given target; later ones look up a cached target near it.
            if (projectileIdx > 0 && projectileSeekIndividualTargets)
            {
                targetPosition = _targetFinder.FindCachedTarget(targetPosition);
            }
            // Pinning happens after the cached lookup so every projectile aims at the same height.
            targetPosition.y = attackYPosition;
            
            if (enableBurstShot)
            {
                targetPosition += burstShotConfiguration.aimJitter.RandomJitter();
                spawnPosition += burstShotConfiguration.spawnPositionJitter.RandomJitter();
            }

            // Both points are flattened so the direction lies in the horizontal plane.
            var direct = Vector3.Normalize(targetPosition.ToPinnedY() - spawnPosition.ToPinnedY());

            if (enableScatterShot)
            {
                // With arcBasedOnAmount the arc grows with the volley: arcByAmount 10 for 5
                // projectiles gives 50.
                float arc = scatterShotConfiguration.arcBasedOnAmount ? scatterShotConfiguration.arcByAmount * projectileCount : scatterShotConfiguration.arc;
                if (scatterShotConfiguration.distributeEvenly)
                {
                    direct = direct.SpreadedDirectionInArc(arc, projectileIdx, projectileCount);
                }
                else
                {
                    // Random mode: projectile 0 keeps the center line and the rest turn by a
                    // random yaw within plus or minus arc.
                    Quaternion rot = Quaternion.Euler(0,UnityEngine.Random.Range(-arc, arc), 0);
                    direct = projectileIdx == 0 ? direct : rot * direct;
                }
                
                direct = Quaternion.Euler(scatterShotConfiguration.angleJitter.RandomJitter()) * direct;
            }
            
            if (enableBurstShot)
            {
                direct = Quaternion.Euler(burstShotConfiguration.angleJitter.RandomJitter()) * direct;
            }

            // Curve-object projectiles aim at ground level and are passed lockAtGround true below.
            if (weaponShotType.projectileOrbitType == ProjectileOrbitType.CurveObject)
            {
                targetPosition.y = 0;
            }

            // The behavior learns the tracked entity before it may take over the spawn.
            if (rangedBehavior != null && rangedBehavior.IsBehaviorDefined(AttackBehaviorID.SetTrackingEntity))
            {
                rangedBehavior.SetTrackingEntity(targetEntity);
            }

            // A behavior that spawns projectiles itself gets the final positions, and the method
            // returns before any entity or component is created.
            if (rangedBehavior != null && rangedBehavior.IsBehaviorDefined(AttackBehaviorID.SpawnProjectile))
            {
                rangedBehavior.SpawnProjectile(spawnPosition, targetPosition);
                return;
            }
            
            Entity atkEntity;
            // A behavior may supply its own entity; otherwise the prototype converted in Start is
            // instantiated.
            if(rangedBehavior != null && rangedBehavior.IsBehaviorDefined(AttackBehaviorID.CustomProjectileEntity))
            {
                atkEntity = rangedBehavior.CustomProjectileEntity();
            }
            else
            {
                atkEntity = entityManager.Instantiate(attackEntity);
            }

            // The entity appears ahead of the spawn point by projectileScaleForwardDistance, while
            // the curve still starts at the spawn point itself.
            var projectileDirectionalOffset = spawnPosition + (direct * weaponShotType.projectileScaleForwardDistance);

            entityManager.SetComponentData(atkEntity, new Translation {Value = projectileDirectionalOffset});
            
            var initialAttackComponentRotation =
                Quaternion.LookRotation(direct) * weaponShotType.projectileOffsetRotate;
            entityManager.SetComponentData(atkEntity, new Rotation {Value = initialAttackComponentRotation});
            
            var attackComponent = CreateAttackComponent();
            // Proc data is configured only when the item has proc effects or they are forced.
            if (hasProcEffect || ForceProcEffect)
            {
                ConfigureProcData(ref attackComponent);
            }

            // Curve points use the pinned target, not the jittered direction.
            var points = GetP2P3(weaponShotType.projectileCurveType, spawnPosition, targetPosition);

            var projectileComponent = CreateProjectileComponent(direct, spawnPosition, points, targetPosition, weaponShotType.projectileOffsetRotate, weaponShotType.projectileOrbitType, weaponShotType.projectileImpactType, weaponShotType.projectileOrbitType == ProjectileOrbitType.CurveObject);
            // Bounces are configured after both components exist because they rewrite the attack's
            // passthrough count and impact type as well as the projectile's bounce fields.
            if (enableBounces)
            {
                ConfigureBounces(ref attackComponent, ref projectileComponent);
            }

            if (enableHoming)
            {
                ConfigureHoming(ref projectileComponent, targetEntity);
            }
            
            entityManager.SetComponentData(atkEntity, attackComponent);
            entityManager.SetComponentData(atkEntity, projectileComponent);
            
            // Scale is written whether or not the prototype already carries CompositeScale.
            if (entityManager.HasComponent<CompositeScale>(atkEntity))
            {
                entityManager.SetComponentData(atkEntity, new CompositeScale()
                    {Value = float4x4.Scale(weaponShotType.projectileScale)});
            }
            else
            {
                entityManager.AddComponentData(atkEntity, new CompositeScale()
                    {Value = float4x4.Scale(weaponShotType.projectileScale)});
            }
            
            // Spin is written only when the prototype already has SpinningComponent; the axis is
            // up for a fixed spin, otherwise perpendicular to both the shot direction and up, so
            // the projectile tumbles end over end.
            if (weaponShotType.enableSpinning && entityManager.HasComponent<SpinningComponent>(atkEntity))
            {
                entityManager.SetComponentData(atkEntity, new SpinningComponent()
                {
                    angle = 180 * math.TORADIANS,
                    axis = weaponShotType.fixedSpinAxis ? math.up() : math.cross(direct, math.up()),
                    fixedSpinAxis = weaponShotType.fixedSpinAxis,
                    speed = weaponShotType.spinSpeed
                });                
            }

            // One muzzle per volley: only the first projectile of a muzzle-enabled spawn, and only
            // when a muzzle ID is set.
            if (spawnMuzzle && projectileIdx == 0 && projectileMuzzleID != MuzzleID.None)
            {
                _impactSpawner.SpawnMuzzle(projectileMuzzleID, spawnPosition + (direct * distanceMuzzle),
                    quaternion.LookRotationSafe(direct, math.up()));
            }
        }

        /// <summary>
        /// Fires at a random point near Origin, bypassing targeting and the proximity spot; only
        /// the NormalShot and Thrown patterns fire here.
        /// </summary>
        private void TestAttack(float maxRadius = 10.0f, float minRadius = 5.0f)
        {
            var testTarget = RGUtility.RandomPositionNearby(Origin, maxRadius, minRadius);
            if (attackPattern == RangedAttackPattern.NormalShot)
            {
                WeaponAttackShot(testTarget, Entity.Null);
            }

            if (attackPattern == RangedAttackPattern.Thrown)
            {
                AttackThrown(testTarget);
            }
        }

        /// <summary>
        /// Resets the shot counter to zero.
        /// </summary>
        private void ClearProjectileShootCounter()
        {
            _projectileShootCounter = 0;
        }

        /// <summary>
        /// The weapon is placed ahead of Origin at attack height, faces the target and blends in;
        /// then one callback per shot fires, separated by intervalPerShot, before it blends out and
        /// releases. Each callback reads the spawn position when it fires, so a looping controller
        /// moves between barrels from shot to shot.
        /// </summary>
        protected virtual void AttackShotBurst(Vector3 targetPosition, Entity targetEntity)
        {
            Vector3 origin = Origin + new Vector3(0, attackYPosition, 0);
            targetPosition.y = attackYPosition;
            _targetAttackPosition = targetPosition;
            
            //just-in-case https://docs.unity3d.com/ScriptReference/Vector3-normalized.html as conditions are undefined
            Vector3 direct = Vector3.Normalize(targetPosition - origin);
            
            Vector3 boomBoxWeaponPosition = origin + direct * weaponShotType.weaponScaleForwardDistance;
            // Y is replaced by weaponOffsetY outright rather than added to the origin height.
            boomBoxWeaponPosition.y = weaponShotType.weaponOffsetY;
            
            Quaternion lookAtRotation = Quaternion.LookRotation(direct);

            GameObject weaponObject = weaponTransform.gameObject;
            
            weaponObject.transform.position = boomBoxWeaponPosition;
            weaponObject.transform.rotation = lookAtRotation;
            
            RangedWeaponControllerBase rangedController = weaponObject.GetComponent<RangedWeaponControllerBase>();

            // Kickback direction and timer are set here just as in WeaponAttackShot.
            if (kickBackAmount > 0)
            {
                _kickbackDirection = -direct;
            }
            
            if (attachToPlayer)
            {
                _kickbackTimer = weaponShotType.weaponAppearSpeed;
            }

            if (rangedController)
            {
                // The controller is reset before BeginAction so the burst starts from its initial
                // state.
                rangedController.ResetState();
            }
            
            // hook events;
            BeginAction();

            SetWeaponActive(true);
            // The blender is built against the item's mounting slot and set to weight 1; the
            // appear tween runs its weight down to 0 over weaponAppearSpeed while UpdateFollow
            // keeps the weapon facing the target, and the disappear tween later runs it from 0
            // back to 1.
            var slot = _statProvider.GetMountingSlot(_instancedItem);
            var blender = new ItemTransformBlend(weaponObject.transform, slot)
            {
                UpdateTarget = true
            };
            blender.Rebuild();
            blender.ApplyWeight(1);
            
            // Stored in the sequence field so Shutdown can kill it mid-burst.
            var seq = DOTween.Sequence();
            sequence = seq;
            seq.Append(DOTween.To(() => { return 1.0f; }, x =>
                {
                    UpdateFollow(true);
                    blender.ApplyWeight(x);
                }, 0.0f, weaponShotType.weaponAppearSpeed)
                .SetEase(weaponShotType.weaponAppearEase));

            seq.AppendCallback(() =>
            {
                if (rangedController)
                {
                    rangedController.SetAttackState();
                }
            });
            
            // The out bonus volley is discarded, so this burst fires no chance-based bonus
            // projectiles.
            var shots = GetShotsPerAttack(out _);
            for (int shotIdx = 0; shotIdx < shots; shotIdx++)
            {
                // Copies the loop index because all closures share the C# for loop variable;
                // without the copy every callback would see the final count.
                var idx = shotIdx;
                seq.AppendCallback(() =>
                {
                    PlayAttackSFX();
                    var spawnPos = GetSpawnPosition();
                    SpawnProjectile(targetEntity, spawnPos, targetPosition, idx, shots);
                });
                seq.AppendInterval(burstShotConfiguration.intervalPerShot);
            }
            
            // The blend-out starts only after the last shot's interval has elapsed.
            seq.Append(blender.DoBlendWeight(0, 1, weaponShotType.weaponDisappearSpeed).SetEase(weaponShotType.weaponDisappearEase));
            
            // Clears the sequence reference, releases the anchor, hides the weapon and resets the
            // blend weight before EndAction balances BeginAction.
            seq.AppendCallback(() =>
            {
                sequence = null;
                if (_anchorHandle != null)
                {
                    _anchorProvider.ReleasePersistentAnchor(_anchorHandle.Value);
                }

                _anchorHandle = null;
                SetWeaponActive(false);
                blender.ApplyWeight(0);
                // unHook events
                EndAction();
            });
        }
        
        /// <summary>
        /// When the cooldown starts without an activation, the controller on the weapon object is
        /// put back into its ready state.
        /// </summary>
        protected override void OnCooldown(bool activated)
        {
            if (!activated)
            {
                weaponTransform.GetComponent<RangedWeaponControllerBase>().SetReadyState();

            }
        }

        /// <summary>
        /// Single-volley shot: the weapon is turned toward the target with random per-axis jitter,
        /// scaled and optionally anchored, and a sequence plays the controller's appear tween,
        /// fires the whole volley in one callback, holds, then plays the disappear tween. The
        /// sequence is sped up so it fits inside the cooldown.
        /// </summary>
        protected virtual void WeaponAttackShot(Vector3 targetPosition, Entity targetEntity)
        {
            var muzzlePosition = weaponTransform.position;
            targetPosition.y = attackYPosition;
            _targetAttackPosition = targetPosition;

            //just-in-case https://docs.unity3d.com/ScriptReference/Vector3-normalized.html as conditions are undefined
            var direct = Vector3.Normalize((targetPosition - muzzlePosition).ToPinnedY());
            // Each axis rolls within plus or minus its jitter in degrees; a jitter of (0, 10, 0)
            // yaws the weapon up to 10 degrees either way.
            var randomX = UnityEngine.Random.Range(-weaponShotType.jitterWeaponRotateRandomAxis.x, weaponShotType.jitterWeaponRotateRandomAxis.x);
            var randomY = UnityEngine.Random.Range(-weaponShotType.jitterWeaponRotateRandomAxis.y, weaponShotType.jitterWeaponRotateRandomAxis.y);
            var randomZ = UnityEngine.Random.Range(-weaponShotType.jitterWeaponRotateRandomAxis.z, weaponShotType.jitterWeaponRotateRandomAxis.z);
            var randomRotate = Quaternion.Euler(randomX, randomY, randomZ);

            var lookAtRotation = Quaternion.LookRotation(direct) * randomRotate * weaponShotType.weaponOffsetRotate;
            var weaponObject = weaponTransform.gameObject;
            
            // A behavior defining CustomRotation applies the computed rotation itself instead of
            // it being assigned directly.
            if(rangedBehavior != null && rangedBehavior.IsBehaviorDefined(AttackBehaviorID.CustomRotation))
            {
                rangedBehavior.CustomRotation(weaponTransform, lookAtRotation);
            }
            else
            {
                weaponTransform.rotation = lookAtRotation;
            }
            
            // Dividing by the parent's X lossy scale keeps the world size at weaponScale: under a
            // parent scaled 2, weaponScale 1 gives local scale 0.5. Only the X component of the
            // parent scale is used.
            if (weaponTransform.parent == null)
            {
                weaponTransform.localScale = Vector3.one * weaponShotType.weaponScale;
            }
            else
            {
                weaponTransform.localScale = Vector3.one / weaponTransform.parent.lossyScale.x * weaponShotType.weaponScale;
            }

            RangedWeaponControllerBase rangedController = weaponObject.GetComponent<RangedWeaponControllerBase>();

            if (kickBackAmount > 0)
            {
                _kickbackDirection = -direct;
            }
            
            if (attachToPlayer)
            {
                // An anchor is taken only when none is held and RequirePersistentAnchorForAttack
                // agrees, and the weapon snaps to it immediately.
                if (!_anchorHandle.HasValue && RequirePersistentAnchorForAttack())
                {
                    _anchorHandle = _anchorProvider.GetPersistentAnchor(this);
                    UpdatePosition();
                }
                
                _kickbackTimer = weaponShotType.weaponAppearSpeed;
            }

            if (rangedController)
            {
                rangedController.ResetState();
            }

            // hook events;
            BeginAction();
            // An unholstered weapon is already visible, so only holster-free weapons are shown
            // here and hidden again at the end.
            if (!IsUnHolsterRequired())
            {
                SetWeaponActive(true);
            }
            
            var seq = DOTween.Sequence();
            sequence = seq;

            // Appear and disappear tweens come only from a controller that overrides them; without
            // an appear tween the volley fires at the start of the sequence.
            Tween appear = null;
            if (rangedController != null && rangedController.HasAppearOverride)
            {
                appear = rangedController.CreateAppearTween(weaponShotType.weaponAppearSpeed, weaponShotType.weaponAppearEase, targetPosition);
            }

            Tween disappear = null;
            if (rangedController != null && rangedController.HasDisappearOverride)
            {
                disappear = rangedController.CreateDisappearTween(weaponShotType.weaponDisappearSpeed, weaponShotType.weaponDisappearEase);
            }
            
            if (appear != null)
            {
                seq.Append(appear);
            }

            // Shot count and bonus volley are rolled once when the sequence is built, not when the
            // callback fires.
            var shots = GetShotsPerAttack(out var bonusProjectilesPowerUp);
            seq.AppendCallback(() =>
            {
                BeginState(AttackState.Attack);
                UpdateFollow(true);
                PlayAttackSFX();
                var spawnPos = GetSpawnPosition();
                // Every projectile of the volley shares the spawn position read once above, so the
                // whole volley leaves from one barrel.
                for (int i = 0; i < shots; i++)
                {
                    SpawnProjectile(targetEntity, spawnPos, targetPosition, i, shots, true);
                }
                
                // The bonus volley fires later from the same spawn point and target through its
                // own sequence.
                if (bonusProjectilesPowerUp > 0)
                {
                    SpawnProjectileBonus(bonusProjectilesPowerUp, spawnPos, targetPosition, targetEntity, intervalProjectilesChanceBonus, projectilesChanceBonusSpawnPosJitter, projectilesChanceBonusJitter);
                }
                if (rangedController)
                {
                    rangedController.SetAttackState();
                }
            });
            // The dummy tween is joined at the callback's position, so the sequence lasts at least
            // weaponAppearDuration after the volley before the disappear tween starts.
            seq.Join(DOTween.To(() => { return 0.0f; }, x => { x = 0.0f; }, 1.0f, weaponShotType.weaponAppearDuration));
            
            if (disappear != null)
            {
                 seq.Append(disappear);
            }
            
            // Fits the sequence into the cooldown: a 2 s duration (after the optional multiplier)
            // with a 1 s cooldown gives timeScale 2, while a duration no longer than the cooldown
            // keeps 1. noSequenceTimeScale skips the scaling.
            var sequenceDuration = sequence.Duration(true);
            var cooldownTime = GetCooldown();

            if (weaponShotType.useSequenceTimeScaleMultiplier)
            {
                sequenceDuration *= weaponShotType.sequenceTimeScaleMultiplier;
            }
            
            var sequenceTimeScale = sequenceDuration <= cooldownTime ? 1 : sequenceDuration / cooldownTime;

            if (!weaponShotType.noSequenceTimeScale)
            {
                sequence.timeScale = sequenceTimeScale;
            }
            // Unholstered weapons stay shown and keep their anchor; only holster-free weapons
            // release the anchor and hide. EndAction runs in both cases.
            seq.AppendCallback(() =>
            {
                sequence = null;

                if (!IsUnHolsterRequired())
                {
                    if (_anchorHandle != null)
                    {
                        _anchorProvider.ReleasePersistentAnchor(_anchorHandle.Value);
                    }

                    _anchorHandle = null;
                    SetWeaponActive(false);
                }
                // unHook events
                EndAction();
            });
        }

        /// <summary>
        /// False for unholster weapons, which already hold an anchor from Unholster, and for
        /// controllers that ignore persistent anchors.
        /// </summary>
        protected bool RequirePersistentAnchorForAttack()
        {
            if (IsUnHolsterRequired())
            {
                return false;
            }

            if (RangedWeaponController.IgnorePersistentAnchor)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Nulls the handle after releasing it, so a later call does nothing.
        /// </summary>
        private void ReleaseHandles()
        {
            if (_anchorHandle != null)
            {
                _anchorProvider.ReleasePersistentAnchor(_anchorHandle.Value);
                _anchorHandle = null;
            }
        }
        
        /// <summary>
        /// In the Attack state the weapon keeps turning toward the target while an action runs.
        /// While unholstered, anchored and idle it rescans for a live aim target, near the current
        /// one when it has one, else with an initial scan, and waits 0.2 seconds after each hit. A
        /// failed scan leaves the timer at or below zero, so the scan repeats next frame.
        /// </summary>
        protected override void OnUpdate()
        {

            if (_attackState == AttackState.Attack)
            {
                UpdateFollow(false);
            }

            if (IsUnHolsterRequired() && !_isHolstered && _anchorHandle.HasValue && !_isInAction)
            {
                if (!HasAimLiveTarget || _aimUpdateTimer <= 0)
                {
                    var attackRange = _statProvider.GetWeaponRange(WeaponData, InstancedItem.Rarity, _instancedItem);
                    var arc = math.radians(60f); // 60 degrees
                    var nearestTargetNearby = HasAimLiveTarget ? _targetFinder.FindNearTarget(currentPrioritySpotPriority, 0, attackRange, AimLiveTarget.position, arc) : 
                        _targetFinder.FindInitialTarget(currentPrioritySpotPriority, 0, attackRange);
                    if(nearestTargetNearby.HasValue)
                    {
                        _aimLiveTarget = new LiveAimTarget()
                        {
                            position = nearestTargetNearby.Value.position,
                            entity = nearestTargetNearby.Value.entity
                        };
                        // Only a successful scan restarts the throttle.
                        _aimUpdateTimer = 0.2f;
                    }
                }
                else
                {
                    _aimUpdateTimer -= Time.deltaTime;
                }
            }
        }

        /// <summary>
        /// Updates the live target's position so the next shot uses it, and while not in action
        /// turns the weapon toward that point on the horizontal plane.
        /// </summary>
        public override void AimAt(Vector3 position)
        {
            if (_aimLiveTarget.HasValue)
            {
                var liveTarget = _aimLiveTarget.Value;
                liveTarget.position = position; 
                _aimLiveTarget = liveTarget;
            }

            if (!_isInAction)
            {
                // Faces the flattened direction from the weapon to the point, then applies the
                // weapon's offset rotation.
                var targetRotation = Quaternion.LookRotation(Vector3.Normalize((position - weaponTransform.position).ToPinnedY()), Vector3.up) * weaponShotType.weaponOffsetRotate;
                weaponTransform.rotation = Quaternion.Slerp(weaponTransform.rotation, targetRotation, aimSpeed * Time.deltaTime);
            }
        }
        
        /// <summary>
        /// Snaps the weapon to the anchor's position; nothing happens without a weapon or a handle.
        /// </summary>
        protected void UpdatePosition()
        {

            if (weaponTransform != null && _anchorHandle.HasValue)
            {
                weaponTransform.position = _anchorHandle.Value.transform.position;
            }
        }

        /// <summary>
        /// Rotates only when attached, anchored and attachRotate is set, and either an action runs
        /// or force is passed; it faces _targetAttackPosition flattened to the horizontal plane.
        /// </summary>
        protected void UpdateFollow(bool force)
        {
            if ((_isInAction || force) && attachToPlayer && weaponTransform != null && _anchorHandle.HasValue && attachRotate)
            {
                Vector3 direct = Vector3.Normalize((_targetAttackPosition - weaponTransform.position).ToPinnedY());
                Quaternion targetRotation = Quaternion.LookRotation(direct, Vector3.up) * weaponShotType.weaponOffsetRotate;

                weaponTransform.rotation = targetRotation;
            }
        }

        /// <summary>
        /// Thrown attack, marked Obsolete: converts protoPrefab into one entity launched from a
        /// temporary anchor with ImpactType.Normal and no ground lock. BeginAction and EndAction
        /// both run within this call, since nothing is animated.
        /// </summary>
        [Obsolete]
        protected virtual void AttackThrown(Vector3 targetPosition)
        {
            // The launch origin comes from a temporary anchor rather than the weapon object.
            var origin = _anchorProvider.GetTemporaryAnchor(0.5f);
            BeginAction();
            
            var atkEntity = entityManager.Instantiate(attackEntity);
            
            var direct = Vector3.Normalize(targetPosition.ToPinnedY() - origin.ToPinnedY());
            var projectileBoxDirectionalOffset = origin + direct * throwConfiguration.weaponScaleForwardDistance;
            entityManager.SetComponentData(atkEntity, new Translation {Value = projectileBoxDirectionalOffset});
            var initialAttackComponentRotation =
                Quaternion.LookRotation(direct) * throwConfiguration.weaponOffsetRotate;
            entityManager.SetComponentData(atkEntity, new Rotation {Value = initialAttackComponentRotation});

            var atkComponent = CreateAttackComponent();
            entityManager.SetComponentData(atkEntity, atkComponent);

            // Always the default curve, whatever curve type the weapon shot configures.
            var points = GetP2P3(WeaponShot.ProjectileCurveType.Default, origin, targetPosition);

            var projectileComponent = CreateProjectileComponent(direct, origin, points, targetPosition, throwConfiguration.weaponOffsetRotate, throwConfiguration.projectileOrbitType, ImpactType.Normal, false);
            entityManager.SetComponentData(atkEntity, projectileComponent);

            if (entityManager.HasComponent<CompositeScale>(atkEntity))
            {
                entityManager.SetComponentData(atkEntity, new CompositeScale()
                    {Value = float4x4.Scale(throwConfiguration.weaponScale)});
            }
            else
            {
                entityManager.AddComponentData(atkEntity, new CompositeScale()
                    {Value = float4x4.Scale(throwConfiguration.weaponScale)});
            }
            
            if (throwConfiguration.enableSpinning && entityManager.HasComponent<SpinningComponent>(atkEntity))
            {
                entityManager.SetComponentData(atkEntity, new SpinningComponent()
                {
                    angle = 180 * math.TORADIANS,
                    axis = math.cross(direct, math.up()),
                    speed = throwConfiguration.spinSpeed
                });                
            }
            
            EndAction();
        }

        /// <summary>
        /// Returns the two middle curve points between p1 and p4. CurveTypeI lifts p2 2 to 3 units
        /// along up rotated up to 45 degrees about the travel axis, with p3 halfway from p2 to p4;
        /// CurveTypeII spreads p2 by random angles and distance; the default puts p2 and p3 at 3/5
        /// and 4/5 of the way with random heights around p1.y.
        /// </summary>
        protected virtual (Vector3 point2, Vector3 point3) GetP2P3(WeaponShot.ProjectileCurveType curveType, Vector3 p1, Vector3 p4)
        {
            var distance = Vector3.Distance(p4, p1);
            var axis = Vector3.Normalize(p4 - p1);
            if (curveType == WeaponShot.ProjectileCurveType.CurveTypeI)
            {
                // Method I
                var rotator = UnityEngine.Random.Range(-45, 45);
                var rotatedAxis = Quaternion.AngleAxis(rotator, axis) * Vector3.up;
                var distanceModifier = UnityEngine.Random.Range(2f, 3f);
                var p2 = p1 + rotatedAxis * distanceModifier;
                var p3 = (p2 + p4) / 2.0f;
                return (p2, p3);
            }
            else if (curveType == WeaponShot.ProjectileCurveType.CurveTypeII)
            {
                // Spread approach
                var angleOffset = UnityEngine.Random.Range(weaponShotType.angleOffset.x, weaponShotType.angleOffset.y);
                var angleAxis = UnityEngine.Random.Range(weaponShotType.angleAxis.x, weaponShotType.angleAxis.y);
                // The random distance is scaled by remapping angleOffset from the configured angle
                // range onto 1 to rangeDistanceMapping, so the low end of the range keeps the
                // distance and the high end multiplies it by rangeDistanceMapping.
                var distanceP2 =
                    UnityEngine.Random.Range(weaponShotType.distanceP2.x, weaponShotType.distanceP2.y)
                    * math.remap(weaponShotType.angleOffset.x,
                                weaponShotType.angleOffset.y,
                                1.0f,
                                weaponShotType.rangeDistanceMapping,
                                angleOffset);
                Vector3 p2Direction = Quaternion.AngleAxis(angleAxis, axis) * Vector3.up;
                // pick left or right along p1 -> p4 depending on the sign of the angle
                float mod = 1.0f;
                // A negative offset flips the slerp target to the travel direction and its
                // magnitude sets the blend: -45 turns p2 halfway toward the travel direction, +45
                // halfway toward the reverse.
                if (angleOffset < 0.0f)
                {
                    angleOffset *= -1.0f;
                    mod = -1.0f;
                }
                var p2OffsetDirection = Vector3.Slerp(p2Direction, -axis * mod, Mathf.Clamp01(angleOffset / 90.0f));
                var p2 = p1 + p2OffsetDirection * distanceP2;
                // p3 is the sum of p2 and p4 scaled by scaleP3Relative_P2_P4, so 0.5 gives their
                // midpoint; its height is then multiplied separately.
                var p3 = (p2 + p4) * weaponShotType.scaleP3Relative_P2_P4;
                p3.y *= weaponShotType.p3PosYMultiplier;
                return (p2, p3);
            }
            else
            {
                // Distance 10 with p1.y 1.5 puts p2 6 units along at height 1.5 plus or minus 1,
                // and p3 8 units along at height 1.5 plus or minus 0.5.
                var p2 = p1 + axis * distance * 3.0f/5.0f;
                p2.y = p1.y + UnityEngine.Random.Range(-p1.y*2.0f/3.0f, p1.y*2.0f/3.0f);
                var p3 = p1 + axis * distance * 4.0f/5.0f;
                p3.y = p1.y +UnityEngine.Random.Range(-p1.y*1.0f/3.0f, p1.y*1.0f/3.0f);
                return (p2, p3);
            }
        }
        
        /// <summary>
        /// The behavior shuts down first, then a running action is cut short: its sequence is
        /// killed, the anchor released and EndAction called to balance the BeginAction the sequence
        /// would have ended. The weapon object and every bonus sequence are then destroyed, and
        /// handles are released again for the case where no action was running.
        /// </summary>
        public override void Shutdown()
        {
            base.Shutdown();
            
            if(rangedBehavior != null)
            {
                rangedBehavior.Shutdown();
            }
            
            if (_isInAction && sequence != null)
            {
                sequence.Kill();
                ReleaseHandles();
                EndAction();
            }

            if (weaponTransform != null)
            {
                Object.Destroy(weaponTransform.gameObject);
                weaponTransform = null;
            }
            
            //Destroy bonus projectile sequence
            for (int i = 0; i < bonusProjectileSequence.Count; i++)
            {
                bonusProjectileSequence[i].Kill(false);
            }
            bonusProjectileSequence.Clear();
            
            ReleaseHandles();
        }

        /// <summary>
        /// Reads requireUnHolster.
        /// </summary>
        public override bool IsUnHolsterRequired()
        {
            return requireUnHolster;
        }

        /// <summary>
        /// Starts true; Unholster sets it to false.
        /// </summary>
        private bool _isHolstered = true;
        /// <summary>
        /// Takes a persistent anchor, mounts the weapon on it, faces the target at attack height,
        /// shows and scales it as WeaponAttackShot does, then blends it in. The sequence replaces
        /// whatever the sequence field held.
        /// </summary>
        public void Unholster(bool autoActivation, Target target)
        {
            _isHolstered = false;

            _anchorHandle = _anchorProvider.GetPersistentAnchor(this);
            _anchorProvider.Mount(_anchorHandle.Value, weaponTransform);

            target.position.y = attackYPosition;
            _targetAttackPosition = target.position;

            UpdateFollow(true);
            
            SetWeaponActive(true);
    
            // Signals the stat provider that an item action begins before the blend starts.
            _statProvider.ItemActionBegin(_instancedItem);
            var slot = _statProvider.GetMountingSlot(_instancedItem);
            if (weaponTransform.parent == null)
            {
                weaponTransform.localScale = Vector3.one * weaponShotType.weaponScale;
            }
            else
            {
                weaponTransform.localScale = Vector3.one / weaponTransform.parent.lossyScale.x * weaponShotType.weaponScale;
            }
            var blender = new ItemTransformBlend(weaponTransform, slot)
            {
                UpdateTarget = true
            };
            blender.Rebuild();
            blender.ApplyWeight(1);

            var seq = DOTween.Sequence();
            sequence = seq;
            seq.Append(DOTween.To(() => { return 1.0f; }, x =>
                {
                    UpdateFollow(true);
                    blender.ApplyWeight(x);
                }, 0.0f, weaponShotType.weaponAppearSpeed)
                .SetEase(weaponShotType.weaponAppearEase)).OnComplete(
                () =>
                {
                    // Fires at the saved target without auto targeting only once the blend has
                    // finished, so the weapon is in place for the shot.
                    ActivateInner(false, target);
                });
        }

        public void Holster()
        {
            
        }
    }
}
