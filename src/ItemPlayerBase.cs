/*
 * Base component for an item the hero uses in combat; it drives a cooldown loop and builds the
 * per-attack data that subclasses put into their attack components. Update lowers actionTimer.
 * Once the timer runs out, the item is not busy and combat is ready, Update calls Activate:
 * success restarts the cooldown and counts the attack, while failure schedules a retry after the
 * target-finding delay. Start reads _instancedItem and _weaponData, so SetData and dependency
 * injection must happen first. Power-up lists on the instanced item feed the proc, gold, curse and
 * lamb helpers, and trail behaviours on the same GameObject follow attack progress once
 * ConfigureTrails has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dreamteck.Splines;
using TrailsFX;
using Unity.Mathematics;
using UnityEngine;
using VContainer;

namespace NORDEVEX
{
    public abstract class ItemPlayerBase : MonoBehaviour, IWeaponPlayer,IWeaponTrailInfoProvider, IAnchoredItem
    {
        #region Serialized
        /// <summary>
        /// Not injected; it is set only through SetAnchorProvider.
        /// </summary>
        protected IAnchorProvider _anchorProvider;

        [Inject]
        protected ICharacterActor _characterActor;
        
        [Inject]
        protected IHeroSystemStat _heroSystemProvider;

        [Inject]
        protected IWeaponStatProvider _statProvider;

        [Inject]
        protected IProximityProvider _proximityProvider;

        [Inject]
        protected ISoundPlayer _soundPlayer;

        [Inject]
        protected IHeroPositionProvider _heroPositionProvider;

        [Inject]
        protected ICharacterStatProvider _characterStatProvider;

        [SerializeField]
        protected GetTargetPolicyMode getTargetPolicyMode;
        
        [SerializeField]
        protected ShakeType shakeType;
        
        [SerializeField]
        protected AudioBundle attackSound;

        [SerializeField]
        protected bool customDissolveColor;

        [ColorUsage(true, true)]
        [SerializeField]
        protected Color dissolveColor;

        [SerializeField]
        protected bool enableWeaponEmission;

        [SerializeField]
        protected float cooldownJitter;
        
        [SerializeField]
        protected ItemEmissionConfiguration emissionConfiguration;

        [SerializeField]
        private Vector2 itemTextureOffset;
        #endregion
        #region Ints Floats Bools
        /// <summary>
        /// Counts down toward the next activation; at or below zero the item may try to activate.
        /// </summary>
        public float actionTimer;
        /// <summary>
        /// Incremented in Update after each successful Activate.
        /// </summary>
        protected int attackCount;

        protected AttackState _attackState;

        /// <summary>
        /// Shader property IDs are computed once per class and reused by ConfigureMaterial.
        /// </summary>
        protected static int DissolveColorID = Shader.PropertyToID("_DissolveColor");
        protected static readonly int TextureOffsetID = Shader.PropertyToID("_TextureOffset");
        protected static int EmissionIntensityID = Shader.PropertyToID("_EmissionIntensity");
        protected static int EmissionColorID = Shader.PropertyToID("_EmissionColor");
        /// <summary>
        /// Counts consecutive failed activations; while it is above zero IsReady stays true, even
        /// though the timer was reset to the retry delay. A successful activation sets it back to
        /// 0.
        /// </summary>
        protected int currentPrioritySpotPriority;
        #endregion
        #region Attack Informative
        /// <summary>
        /// Anchored fix position to the body of the Hero;
        /// </summary>
        protected Vector3 _anchoredPosition;

        protected Vector3 _attackPosGizmo;

        /// <summary>
        /// Target for attack position.
        /// </summary>
        protected Vector3 _targetAttackPosition;

        protected bool _isInAction;

        protected bool _isReady;

        protected bool _isShutdown;
        #endregion
        #region Data and Configuration

        protected InstancedItem _instancedItem;

        protected InventoryWeaponData _weaponData;
        #endregion
        #region Trails
        [SerializeField]
        protected bool hasProcEffect;

        [SerializeField]
        protected ProcConfiguration procConfiguration;

        private TrailEffect _trailEffect;

        /// <summary>
        /// Its pattern decides which trail behaviours ValidTrails includes.
        /// </summary>
        protected WeaponTrailInfo _trailInfo = new WeaponTrailInfo();

        private List<TrailBehavior> _trailBehaviors;
        #endregion
        #region Aiming

        [SerializeField]
        protected AimingMode aimingMode;

        protected TargetFinder _targetFinder;

        /// <summary>
        /// Null when no live target is held; AimLiveTarget then returns the default value.
        /// </summary>
        protected LiveAimTarget? _aimLiveTarget;

        #endregion
        /// <summary>
        /// Materials registered through DestroyLater, which DestroySelf destroys along with the
        /// GameObject.
        /// </summary>
        private List<Material> _instancedMaterials = new List<Material>();

        #region Accessors
        public IWeaponStatProvider WeaponStatProvider => _statProvider;

        public InstancedItem InstancedItem => _instancedItem;

        public InventoryWeaponData WeaponData => _weaponData;

        public bool IsShutdown => _isShutdown;

        public int AttackCount => attackCount;

        public bool HasAimLiveTarget => _aimLiveTarget.HasValue;

        public LiveAimTarget AimLiveTarget => _aimLiveTarget ?? default;

        public virtual bool UpdateAimLiveTarget => true;
        #endregion
        #region Events
        public event Action OnBeginAction;

        public event Action OnEndAction;

        public event Action<AttackState> OnAttackState;
        #endregion
        public virtual float RotationModifier => 1f;
        
        public abstract AttackComponent CreateAttackComponent();

        public virtual System.Nullable<float> CustomSpeedSimulation(float magnitudeToAnchor) => null;

        public void ClearAim()
        {
            _aimLiveTarget = null;
        }

        public virtual void AimAt(Vector3 position)
        {
            
        }
        /// <summary>
        /// Registering the same material twice has no effect, so each one is destroyed once.
        /// </summary>
        protected void DestroyLater(Material material)
        {
            if (!_instancedMaterials.Contains(material))
            {
                _instancedMaterials.Add(material);
            }
        }


        public virtual void SetData(InstancedItem data)
        {
            _instancedItem = data;
            // The as cast leaves _weaponData null when the item data is not an
            // InventoryWeaponData.
            _weaponData = _instancedItem.ItemData as InventoryWeaponData;
        }

        public void SetAnchorProvider(IAnchorProvider provider)
        {
            _anchorProvider = provider;
        }
         /// <summary>
        /// Check Attached Material. And alter according to given item weapon data.
        /// </summary>
        protected void ConfigureMaterial(Material weaponMaterial)
        {
            if (customDissolveColor)
            {
                weaponMaterial.SetColor(DissolveColorID, dissolveColor);
            }

            // A zero offset leaves the material's existing texture offset untouched.
            if (itemTextureOffset != Vector2.zero)
            {
                weaponMaterial.SetVector(TextureOffsetID, itemTextureOffset);
            }
            // emissionConfiguration must be assigned whenever emission is enabled.
            if (enableWeaponEmission)
            {   
                weaponMaterial.SetColor(EmissionColorID, emissionConfiguration.emissionColor);
                weaponMaterial.SetFloat(EmissionIntensityID, emissionConfiguration.intensity);
            }
        }
        
        protected void PlayAttackSFX()
        {
            if (attackSound != null)
            {
                _soundPlayer.PlayThrottledSFXSound(attackSound);
            }
        }

        /// <summary>
        /// Feeds progress only to valid trail behaviours in AttackAnimationCurve mode;
        /// UpdateAttackProgress does the same for AttackAnimationTween mode, and both pass the
        /// current _attackState.
        /// </summary>
        protected void UpdateAnimationCurveProgress(float progress)
        {
            foreach (var behavior in ValidTrails)
            {
                if (behavior.UpdateMode == TrailUpdateMode.AttackAnimationCurve)
                {
                    behavior.OnTrailUpdate(_attackState, progress);
                }
            }
        }

        protected void UpdateAttackProgress(float progress)
        {
            foreach (var behavior in ValidTrails)
            {
                if (behavior.UpdateMode == TrailUpdateMode.AttackAnimationTween)
                {
                    behavior.OnTrailUpdate(_attackState, progress);
                }
            }
        }

        /// <summary>
        /// Evaluated afresh on each access, keeping behaviours with the Default pattern or with the
        /// pattern in _trailInfo. ConfigureTrails must have run first, since _trailBehaviors is
        /// assigned only there.
        /// </summary>
        protected IEnumerable<TrailBehavior> ValidTrails => _trailBehaviors.Where(
            x => x.TrailPattern == TrailPattern.Default || x.TrailPattern == _trailInfo.pattern);
        
        protected virtual void ConfigureTrails(GameObject attackTransform)
        {
            // The TrailEffect comes from the passed object, while TrailBehavior components are
            // collected from this item's own GameObject.
            _trailEffect = attackTransform.GetComponent<TrailEffect>();
            _trailBehaviors = GetComponents<TrailBehavior>().ToList();
            _trailBehaviors.ForEach(t=>t.OnTrailConfigure(this));
            // Stopping right after configuration leaves every trail inactive until ActivateTrails.
            StopTrails();
        }

        protected virtual void ActivateTrails()
        {
            if (_trailEffect)
            {
                _trailEffect.active = true;
            }

            foreach (var behavior in ValidTrails)
            {
                behavior.OnTrailActivate();
            }
        }

        protected virtual void StopTrails()
        {
            if (_trailEffect)
            {
                _trailEffect.active = false;
            }

            foreach (var behavior in ValidTrails)
            {
                behavior.OnTrailStop();
            }
        }

        protected virtual void SetTrailScale(float trailScale)
        {
            // Zero or negative scales are ignored and the previous scale is kept.
            if(trailScale > 0)
            {
                _trailInfo.scale = trailScale;
            }
        }
    
        /// <summary>
        /// Anchored Position.
        /// It IS the Local Position offset to player center.
        /// </summary>
        public Vector3 AnchoredPosition
        {
            get => _anchoredPosition;
            set
            {
                _anchoredPosition = value;
                // Every assignment calls the hook, even when the value is unchanged.
                OnAnchoredPositionUpdated();
            }
        }
        
        public bool IsInAction => _isInAction;

        /// <summary>
        /// Is Ready to Attack. Not to be confused with cooldown, which is the time.
        /// This is simply a state.
        /// </summary>
        public bool IsReady
        {
            get => _isReady;
            set
            {
                // The stat provider is told only on a real change, not on every frame in which
                // Update assigns the same value.
                if (_isReady != value)
                {
                    _isReady = value;
                    _statProvider.ItemPlayStatusChanged(_instancedItem, _isReady? ItemPlayStatus.READY : ItemPlayStatus.NOT_READY);
                }
            }
        }


        protected virtual void BeginAction()
        {
            _isInAction = true;
            _statProvider.ItemActionBegin(_instancedItem);
            // The state is set directly here, so OnAttackState is not raised for Anticipate;
            // BeginState is the path that raises it.
            _attackState = AttackState.Anticipate;
            OnBeginAction?.Invoke();
        }

        protected void BeginState(AttackState state)
        {
            _attackState = state;
            OnAttackState?.Invoke(state);
        }

        protected virtual void EndAction()
        {
            _isInAction = false;
            // When an unholster is required, the stat provider is not told that the action ended.
            if(!IsUnHolsterRequired())
                _statProvider.ItemActionEnd(_instancedItem);
            OnEndAction?.Invoke();
        }
        
        /// <summary>
        /// Origin also reads this parent transform, so the item expects to sit under a container
        /// object.
        /// </summary>
        protected Transform ContainerTransform => transform.parent;

        protected virtual void Start()
        {
            _statProvider.GetWeaponPowerUps(_instancedItem, out List<ItemPowerUp> powerUps, out List<DynamicPowerUpResolverBase> dynamicPowerUps);
            // Null power-up lists become empty lists, which later helpers such as HaveCurseStatus
            // rely on when they iterate without a null check.
            _instancedItem.PowerUps = powerUps ?? new List<ItemPowerUp>();
            _instancedItem.DynamicPowerUps = dynamicPowerUps ?? new List<DynamicPowerUpResolverBase>();
            // The first activation is staggered by a random delay between 0.1 seconds and one full
            // cooldown.
            actionTimer =  UnityEngine.Random.Range(0.1f,GetCooldown());
            _isReady = actionTimer <= 0;
            // The target finder is built here, after injection, from the serialized aiming mode
            // and target policy.
            _targetFinder = new TargetFinder(aimingMode, _proximityProvider);
            _targetFinder.SetModeGetTargetPolicy(getTargetPolicyMode);
        }

        protected virtual float GetCooldown()
        {
            return _statProvider.GetWeaponAttackSpeed(_weaponData, _instancedItem.Rarity, _instancedItem);
        }

        protected virtual float GetActionTimerScale()
        {
            return 1;
        }

        public Vector3 Origin => ContainerTransform.position;
        
        public virtual bool FreeUpdateAnchorOnAction => true;

        /// <summary>
        /// If Can Play Condition.
        /// </summary>
        private bool ShouldPlay()
        {
            // An item already in action is not restarted, whatever its timer says.
            if (_isInAction)
            {
                return false;
            }

            if (!_statProvider.IsCombatReady)
            {
                return false;
            }
            // CheckActiveAble is the subclass hook; the base version always allows.
            return CheckActiveAble();
        }

        protected virtual bool CheckActiveAble()
        {
            return true;
        }

        protected bool ShouldCooldown()
        {
           return true;
        }

        protected virtual void OnUpdate()
        {
        
        }

        protected virtual void OnCooldown(bool activated)
        {
            
        }
        
        protected virtual void Update()
        {
            // While shut down or while the hero is dead, the timer is frozen and IsReady is not
            // updated.
            if (_isShutdown || _heroSystemProvider.IsHeroDead)
            {
                return;
            }
        
            if (ShouldCooldown())
            {
                // GetActionTimerScale lets a subclass speed up or slow down the countdown; the
                // base value of 1 counts in real seconds.
                actionTimer -= GetActionTimerScale() * Time.deltaTime;
            }
            if (ShouldPlay() && actionTimer <= 0)
            {
                // Within this class Activate is called from here, once the timer has run out and
                // ShouldPlay passes.
                if (Activate())
                {
                    currentPrioritySpotPriority = 0;
                    // Jitter spreads the cooldown evenly around its base value: a cooldown of 2
                    // with a jitter of 0.1 gives a value between 1.8 and 2.2.
                    actionTimer = GetCooldown() * (cooldownJitter != 0 ? UnityEngine.Random.Range(1 - cooldownJitter, 1 + cooldownJitter) : 1);
                    attackCount++;
                    OnCooldown(true);
                }
                else
                {
                    currentPrioritySpotPriority++;
                    // A failed activation retries after the target-finding delay instead of a full
                    // cooldown.
                    actionTimer = _statProvider.GetWeaponTargetFindingDelay(_weaponData, _instancedItem.Rarity);
                    OnCooldown(false);
                }
            }

            // The item counts as ready when the timer has run out or after a failed try, so an
            // item that is retrying still reports READY.
            IsReady = actionTimer <= 0 || currentPrioritySpotPriority > 0;
            OnUpdate();
        }

        public virtual void Setup()
        {
            
        }
        public void DisableWeapon()
        {
            Shutdown();
        }

        public virtual void Shutdown()
        {
            // Deactivating the GameObject stops Update calls, and the _isShutdown flag also makes
            // Update return early.
            gameObject.SetActive(false);
            _isShutdown = true;
        }

        public virtual void DestroySelf()
        {
            // Registered materials are destroyed before the GameObject, so the instanced copies do
            // not outlive the item.
            _instancedMaterials.ForEach(Destroy);
            _instancedMaterials.Clear();
            Destroy(gameObject);
        }
        
        public virtual bool Activate()
        {
            
            // The base never activates, so an item that does not override this always takes the
            // retry path in Update.
            return false;
        }

        protected virtual void OnAnchoredPositionUpdated()
        {
            
        }

        /// <summary>
        /// True whenever the summed gold-drop bonus is positive.
        /// </summary>
        public bool KillTrack => ChanceDropMoreGoldWhenKill() > 0f;

        public virtual float ChanceDropMoreGoldWhenKill()
        {
            // A null or empty list gives 0.
            if (_instancedItem.PowerUps != null && _instancedItem.PowerUps.Count > 0)
            {
                float result = 0f;
                foreach (var powerUp in _instancedItem.PowerUps)
                {
                    if (powerUp.itemStatID == ItemStatID.ITEM_STAT_ID_GOLD_DROP_KILL_BONUS)
                    {
                        result += powerUp.value;
                    }
                }
                // Power-up values are percentages: bonuses of 10 and 5 give 0.15.
                return result / 100f;
            }
            return 0f;
        }

        public virtual ProcData GetAdditionProcData()
        {
            ProcData data = new ProcData()
            {
                useProcHandler = false,
                statusEffectID = StatusEffectID.None,
                chance = 0,
                duration = 0,
                value = 0,
                indicatorParameter = 0
            };

            // The curse branch is checked first, so an item with both curse and lamb power-ups
            // gets only the curse effect; with neither, the zeroed data with StatusEffectID.None
            // is returned.
            if (HaveCurseStatus)
            {
                data.useProcHandler = false;
                data.statusEffectID = StatusEffectID.TakeMoreDmg;
                var curseData = GetCurseStatusOnHitData();
                // The float3 maps x to chance, y to value and z to duration.
                data.chance = curseData.x;
                data.value = curseData.y;
                data.duration = curseData.z;
                data.indicatorParameter = 0;
            }
            else if (HaveLambStatus)
            {
                data.useProcHandler = false;
                data.statusEffectID = StatusEffectID.TakeLessDmg;
                var lambData = GetLambStatusOnHitData();
                data.chance = lambData.x;
                data.value = lambData.y;
                data.duration = lambData.z;
            }
            return data;
        }
        protected bool HaveCurseStatus
        {
            get
            {
                // Assumes PowerUps is non-null, which Start guarantees.
                return _instancedItem.PowerUps.Any(pU => pU.itemStatID == ItemStatID.KILL_MORE);
            }
        }
        public virtual float3 GetCurseStatusOnHitData()
        {
            if (_instancedItem.PowerUps != null && _instancedItem.PowerUps.Count > 0)
            {
                float result = 0f;

                foreach (var powerUp in _instancedItem.PowerUps)
                {
                    if (powerUp.itemStatID == ItemStatID.KILL_MORE)
                    {
                        result += powerUp.value;
                    }
                }

                // With no KILL_MORE value, or with a curse duration of zero, the result is all
                // zeros.
                if (result == 0f)
                {
                    return float3.zero;
                }

                // Curse duration and base ratio come from the character stats, not from the item.
                float debuffDuration = _characterStatProvider.GetCurseStatusDuration;

                if (debuffDuration == 0f)
                {
                    return float3.zero;
                }

                // The base damage ratio is raised by each matching dynamic power-up, then clamped
                // at 0.
                float debuffValue = _characterStatProvider.GetCurseStatusDamageBaseRatio;
                if (_instancedItem.DynamicPowerUps != null && _instancedItem.DynamicPowerUps.Count > 0)
                {
                    foreach (var dyna in _instancedItem.DynamicPowerUps)
                    {
                        if (dyna.dynamicPowerUpResolver.powerupStatID == PowerUpStatID.APPLY_KILL_MORE_EFFECT_BONUS)
                        {
                            debuffValue += dyna.dynamicPowerUpResolver.Resolve(_instancedItem);
                        }
                    }
                }
                debuffValue = debuffValue < 0 ? 0 : debuffValue;
                // Example: KILL_MORE values of 20 and 10, a base ratio of 0.5 and a bonus of 0.25
                // give (0.3, 0.75, duration).
                return new float3(result / 100f, debuffValue, debuffDuration);
            }
            // The float 0 converts implicitly to a float3 whose three components are 0.
            return 0f;
        }
        public virtual float2 GetChanceGiveItemOnHit()
        {
            // x holds the gold-on-hit chance and y the poison-cloud chance.
            return new float2(GetChanceGivingGoldOnHit(), GetChanceGivePoisonCloudOnHit());
        }
        public bool HaveLambStatus
        {
            get
            {
                return _instancedItem.PowerUps.Any(pU => pU.itemStatID == ItemStatID.LAMB_DEBUFF_ON_HIT);
            }
        }
        public float3 GetLambStatusOnHitData()
        {
            if (_instancedItem.PowerUps != null && _instancedItem.PowerUps.Count > 0)
            {
                float result = 0f;

                foreach (var powerUp in _instancedItem.PowerUps)
                {
                    if (powerUp.itemStatID == ItemStatID.LAMB_DEBUFF_ON_HIT)
                    {
                        result += powerUp.value;
                    }
                }

                if (result == 0f)
                {
                    return float3.zero;
                }
                //Check duration
                float debuffDuration = _characterStatProvider.GetLambStatusData.x;

                // A zero lamb duration, taken from the x component of the stat data, disables the
                // effect.
                if (debuffDuration == 0f)
                {
                    return float3.zero;
                }
                //Check damage
                float debuffValue = 1 - _characterStatProvider.GetLambStatusData.y;
                // debuffValue starts as 1 minus the stat's y component, each matching dynamic
                // power-up lowers it, and it is clamped at 0: a y of 0.3 and a bonus of 0.2 give
                // 0.5.
                if (_instancedItem.DynamicPowerUps != null && _instancedItem.DynamicPowerUps.Count > 0)
                {
                    foreach (var dyna in _instancedItem.DynamicPowerUps)
                    {
                        if (dyna.dynamicPowerUpResolver.powerupStatID == PowerUpStatID.APPLY_LAMB_DEBUFF_ON_HIT_INCREASE)
                        {
                            debuffValue -= dyna.dynamicPowerUpResolver.Resolve(_instancedItem);
                        }
                    }
                }
                debuffValue = debuffValue < 0 ? 0 : debuffValue;
                return new float3(result / 100f ,debuffValue, debuffDuration);
            }
            return 0f;
        }

        public virtual float GetChanceGivingGoldOnHit()
        {
            // Reads DynamicPowerUps rather than PowerUps, unlike the gold-drop and poison-cloud
            // helpers.
            if (_instancedItem.DynamicPowerUps != null && _instancedItem.DynamicPowerUps.Count > 0)
            {
                float result = 0f;
                
                foreach (var powerUp in _instancedItem.DynamicPowerUps)
                {
                    if (powerUp.dynamicPowerUpResolver.powerupStatID == PowerUpStatID.GOLD_ON_HIT_APPLY_RATE)
                    {
                        // Unlike the other helpers, these resolvers receive both the affected and
                        // the source instanced item.
                        result += powerUp.dynamicPowerUpResolver.Resolve(powerUp.affectedInstancedItem, powerUp.sourceInstancedItem);
                    }
                }
                return result / 100f;
            }
            return 0f;
        }

        #region Long Life Steal Effect
        public virtual float GetExtraLifeStealEnemiesDead()
        {
            // Only the first matching power-up counts, and its value is returned as it is, not
            // divided by 100.
            if (_instancedItem?.PowerUps != null)
            {
                int idxF = _instancedItem.PowerUps.FindIndex(x => x.itemStatID == ItemStatID.EXTRA_LIFE_STEAL_BY_MONSTERS_DEAD);
                if (idxF != -1)
                {
                    return _instancedItem.PowerUps[idxF].value;
                }
            }
            return 0f;
        }
        #endregion

        public virtual float GetChanceGivePoisonCloudOnHit()
        {
            if (_instancedItem.PowerUps != null && _instancedItem.PowerUps.Count > 0)
            {
                float result = 0f;

                foreach (var powerUp in _instancedItem.PowerUps)
                {
                    
                    if (powerUp.itemStatID == ItemStatID.SUMMON_POISON_ON_HIT)
                    {
                        result += powerUp.value;
                    }
                }
                // Summed percentages become a fraction, as in the gold-drop helper.
                return result / 100f;
            }
            return 0f;
        }

        public WeaponTrailInfo GetTrailInfo() => _trailInfo;

        protected virtual bool ForceProcEffect => _instancedItem.DynamicSecondaryDamageData.impactType != ImpactType.None;

        /// <summary>
        /// True only when the secondary damage data names a tag and the item carries that tag.
        /// </summary>
        protected virtual bool TagSupportModifyImpact => _instancedItem.DynamicSecondaryDamageData.itemTag != null && _instancedItem.HasTag(_instancedItem.DynamicSecondaryDamageData.itemTag);

        public void ConfigureProcData(ref AttackComponent attackComp)
        {
            // Branches are tried in order and the first that applies returns: proc handler, then
            // preset values, then weapon secondary stats. Impact modification runs only when none
            // of them applied.
            if (procConfiguration.useProcHandlerBehavior)
            {
                // Default chance used when the weapon data has no PROC_CHANCE entry for this
                // rarity.
                float chance = 0.75f;
                
                if (InventoryItemData.GetKeyedTieredValue(WeaponData.secondaryStats, _instancedItem.Rarity, ItemStatID.PROC_CHANCE, out float procChance))
                {
                    chance = procChance;
                }
            
                attackComp.hasProc = true;
                // A new ProcData replaces the old one, so every field other than useProcHandler
                // and chance takes its default value.
                attackComp.procData = new ProcData()
                {
                    useProcHandler = true,
                    chance = chance
                };
                CheckDamageOverTimeBonus(ref attackComp);
                return;
            }
            
            if (procConfiguration.useStatusEffectProc)
            {
                // Only the first preset entry is used; an empty list falls through to the
                // secondary-stats branch.
                if (procConfiguration.usePresetProcValues && procConfiguration.procValues.Count > 0)
                {
                    attackComp.hasProc = true;
                    attackComp.procData = new ProcData()
                    {
                        statusEffectID = procConfiguration.statusEffectID,
                        chance = procConfiguration.procValues[0].chance,
                        duration = procConfiguration.procValues[0].duration,
                        value = procConfiguration.procValues[0].value
                    };
                    CheckDamageOverTimeBonus(ref attackComp);
                    return;
                }

                if (procConfiguration.useWeaponSecondaryStats)
                {
                    attackComp.hasProc = true;
                    // Missing PROC_CHANCE or PROC_DURATION entries fall back to a chance of 1 and
                    // a duration of 0; the value comes from the weapon's second damage.
                    attackComp.procData = new ProcData()
                    {
                        statusEffectID = procConfiguration.statusEffectID,
                        chance = InventoryItemData.GetKeyedTieredValue(WeaponData.secondaryStats, _instancedItem.Rarity, ItemStatID.PROC_CHANCE, out float chance) ? chance : 1f,
                        duration = InventoryItemData.GetKeyedTieredValue(WeaponData.secondaryStats, _instancedItem.Rarity, ItemStatID.PROC_DURATION, out float duration) ? duration : 0f,
                        value = _statProvider.GetWeaponSecondDamage(WeaponData, _instancedItem.Rarity, _instancedItem)
                    };
                    CheckDamageOverTimeBonus(ref attackComp);
                    return;
                }
            }

            // Also reached when useStatusEffectProc is set but neither of its sub-options applies.
            if (TagSupportModifyImpact) ProcessModifyImpact(ref attackComp);
        }

        #region Damage-Over-Time Bonus
        private void CheckDamageOverTimeBonus(ref AttackComponent attackComp)
        {
            // The bonus stat is a percentage: 20 becomes a ratio of 0.2, which turns a proc value
            // of 10 into 12.
            float ratio = _characterStatProvider.CharacterStat.GetStatByID(PowerUpStatID.DAMAGE_OVER_TIME_BONUS)/ 100f;

            // A zero or negative ratio leaves both proc values unchanged.
            if (ratio > 0)
            {
                if (StatusEffectCauseDamage.Contains(attackComp.procData.statusEffectID))
                {
                    attackComp.procData.value = attackComp.procData.value * (1f + ratio);
                }

                // procData2 is checked separately, under the same rule.
                if (StatusEffectCauseDamage.Contains(attackComp.procData2.statusEffectID))
                {
                    attackComp.procData2.value = attackComp.procData2.value * (1f + ratio);
                }
            }
        }

        private List<StatusEffectID> StatusEffectCauseDamage
        {
            get
            {
                // A new list is built on every access.
                List<StatusEffectID> status = new List<StatusEffectID>();

                status.Add(StatusEffectID.Burn);
                status.Add(StatusEffectID.Bleeding);
                status.Add(StatusEffectID.TakeMoreDmg);
                status.Add(StatusEffectID.Corroded);

                return status;
            }
        }
        #endregion


        public virtual void ProcessModifyImpact(ref AttackComponent attackComponent)
        {
            // Does nothing when the item has no secondary impact type.
            if (_instancedItem.DynamicSecondaryDamageData.impactType != ImpactType.None)
            {
                // The item's impact type replaces the component's only when the component has none
                // or has the Projectile type; any other type is kept.
                if (attackComponent.impactType == ImpactType.None || attackComponent.impactType == ImpactType.Projectile)
                {
                    attackComponent.impactType = _instancedItem.DynamicSecondaryDamageData.impactType;
                }
            }
        }

        public virtual void HandleProc(ProcPoint procPoint)
        {
            
        }

        public virtual bool IsUnHolsterRequired()
        {
            return false;
        }
    }
}
