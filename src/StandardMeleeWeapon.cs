/*
 * Drives a melee weapon item. Each activation finds a target within weapon range and plays one
 * DOTween sequence that moves a spawned weapon object along a slash curve or a straight thrust or
 * punch path. During the attack phase the sequence enables an ECS hitbox entity that carries an
 * AttackComponent. Start builds the weapon object and hitbox entity from protoPrefab, either by
 * entity conversion or through a MeleeWeaponController, and hides both. Activate picks the
 * pattern. SlashAttack or BaseThrustAttack then queues the phases: anticipate or appear, attack
 * (hitbox, trails, sound), finish, disappear, and a final callback that hides everything and calls
 * EndAction. An optional MeleeWeaponBehavior can replace individual steps, each gated by
 * IsBehaviorDefined, and Shutdown kills a running sequence before destroying the entity and
 * object.
 */
using DG.Tweening;
using NORDEVEX;
using System.Collections.Generic;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using UnityEngine;
using VContainer;

namespace NORDEVEX
{
    public class StandardMeleeWeapon : ItemPlayerBase
    {
        [Inject] private IEntityPropProvider _entityPropProvider;

        /// <summary>
        /// When true, Start builds the weapon through the MeleeWeaponController on protoPrefab
        /// instead of converting the prefab itself. Visibility, the attack entity and curve
        /// following then go through that controller.
        /// </summary>
        [SerializeField] private bool useWeaponController = false;
        /// <summary>
        /// Chooses the routine Activate runs. ThrustSlashAlternative switches between thrust and
        /// slash on the parity of attackCount.
        /// </summary>
        [SerializeField] protected AttackPattern attackPattern = AttackPattern.Thrust;
        /// <summary>
        /// Read by DetermineMirrorState at the start of each slash. SetSlashCurve can replace it at
        /// runtime.
        /// </summary>
        [SerializeField] protected SlashMirrorMode mirrorMode = SlashMirrorMode.None;
        /// <summary>
        /// Instantiated once in Start. The instance becomes _attackTransform and is reused for
        /// every attack.
        /// </summary>
        [SerializeField] protected GameObject protoPrefab;
        [Header("Prototype Thrust Timing")]
        [SerializeField] protected Vector3 initAnchoredPosition = new Vector3(0.5f, 2f, 0.25f);
        /// <summary>
        /// Extra roll around the weapon's local Z axis. It is applied after every LookRotation that
        /// aims the weapon, in both thrust and slash.
        /// </summary>
        [SerializeField] protected float rotationWeaponAxisZ = 90f;
        /// <summary>
        /// Euler offset multiplied onto the slash frame after mirroring, so it also rotates the
        /// curve space that xTrans maps into.
        /// </summary>
        [SerializeField] protected Vector3 offsetRotMatrix = Vector3.zero;
        /// <summary>
        /// Euler offset applied only to the slash trail rotation, not to the weapon.
        /// </summary>
        [SerializeField] protected Vector3 offsetRotTrail = Vector3.zero;

        /// <summary>
        /// Distance the weapon is pushed along its own forward axis from the sampled curve point on
        /// every slash curve update.
        /// </summary>
        [SerializeField] protected float distanceCurveAnchor;

        /// <summary>
        /// Passed to SetTrailScale before the default slash attack tween. It is not applied when
        /// the behavior supplies CustomAttackTrans.
        /// </summary>
        [SerializeField] protected float scaleTrailInfo;

        /// <summary>
        /// Overwritten in every Activate from the stat provider, optionally adjusted by the
        /// behavior, and then used as the target search radius and the thrust range.
        /// </summary>
        [SerializeField] protected float protoAttackRange;
        [SerializeField] protected bool useCustomImpactType;
        [SerializeField] protected ImpactType customImpactType;

        /// <summary>
        /// Timing for thrust and punch; its tween member supplies appear, attack and disappear
        /// durations, eases and the anticipation distance.
        /// </summary>
        [SerializeField] protected AttackTimingProfile timingProfile;
        /// <summary>
        /// World height forced onto the attack position in slash and thrust, and onto the
        /// anticipation point of a punch.
        /// </summary>
        [SerializeField] protected float attackYPosition = 1.5f;
        // In case use another hero as the attacker
        [SerializeField] protected float overrideAnchorPosY = 1.5f;
        /// <summary>
        /// Minimum thrust reach as a fraction of range. With range 4 and 0.8, a target 2 units away
        /// is pushed out to 3.2 units along the same direction.
        /// </summary>
        [SerializeField] protected float thrustMinRangePercent = 0.8f;
        /// <summary>
        /// True treats the profile's attackSpeed as a duration in seconds. False treats it as units
        /// per second and divides the travel distance by it.
        /// </summary>
        [SerializeField] protected bool isThrustAttackSpeedFixTime = true;

        [SerializeField] protected bool customSlashAttack = false;
        [SerializeField] protected MeleeWeaponBehavior attackBehavior;
        /// <summary>
        /// Only enableYPinning and pinYPosition are read here, to override the slash start height.
        /// </summary>
        [SerializeField] protected TargetingConfiguration targetingConfiguration;
        /// <summary>
        /// Per-attack trigger definitions. Slash copies them into _activeTriggers; thrust reads the
        /// first AttackStart entry directly.
        /// </summary>
        [SerializeField] protected List<AttackTrigger> triggers;

        [SerializeField] protected bool useOverrideAnchorPosY = false;
        /// <summary>
        /// Optional prefab for a short-lived, stretched hitbox. A thrust uses it instead of the
        /// main attack entity when melee attack speed is below 0.2.
        /// </summary>
        [SerializeField] protected GameObject thrustCastingEntityPrefab;

        private List<Transform> managedTransforms = new List<Transform>();

        [Header("Prototype Slash Curve")]
        [SerializeField] protected CurveConfiguration curveConfiguration = default;

        /// <summary>
        /// When true, the slash offsets the weapon by the hero's movement, accumulated only while
        /// the anticipate state lasts.
        /// </summary>
        [SerializeField] protected bool slashFollowHero;
        /// <summary>
        /// Slash path in local curve space, sampled by a 0..1 parameter and mapped into world space
        /// by the xTrans matrix built in SlashAttack.
        /// </summary>
        [SerializeField] protected VectorStream3 slashCurve;

        /// <summary>
        /// Companion curve for the slash. The weapon is aimed from this curve's sample toward the
        /// slashCurve sample at the same parameter.
        /// </summary>
        [SerializeField] protected VectorStream3 slashLookAtCurve;

        [SerializeField] protected TimingProfile slashTimingProfile;

        /// <summary>
        /// Cached shader property ID. The weapon material is set to 1 while preparing, reset to 0
        /// before the sequence runs, and tweened back to 1 by the Dissolve disappear type.
        /// </summary>
        protected static int DissolveIntensityID = Shader.PropertyToID("_DissolveIntensity");

        /// <summary>
        /// Local scale of the freshly instantiated prefab. It is restored before each attack
        /// because the scale-to-zero disappear tween leaves the object at zero.
        /// </summary>
        protected Vector3 _defaultScale;

        /// <summary>
        /// Created in Start, used by the entity conversion in CreateWeaponInstance, and disposed in
        /// OnDestroy.
        /// </summary>
        protected BlobAssetStore _blobAssetStore;
        protected EntityManager entityManager;
        protected Entity _attackEntity;
        protected Transform _attackTransform;
        /// <summary>
        /// Converted thrustCastingEntityPrefab. It acts only as a template that
        /// SpawnAlternateCastingEntity instantiates per attack.
        /// </summary>
        protected Entity _alternateAttackEntity;
        /// <summary>
        /// Holds the template's default box geometry at scale 1, so spawned copies can be stretched
        /// along Z.
        /// </summary>
        private BoxColliderDynamic _boxColliderDynamic;

        // used for special use case weapon controller
        protected MeleeWeaponController _weaponController;
        protected Material _weaponMaterial;

        /// <summary>
        /// Sequence of the attack in progress. It is cleared by the final callback and killed by
        /// Shutdown.
        /// </summary>
        protected Sequence _sequence;

        /// <summary>
        /// Selects whether the thrust anticipation tween tracks hero movement or moves to a fixed
        /// point.
        /// </summary>
        protected bool _followHero = true;

        /// <summary>
        /// Hero Origin captured when an attack starts. Subtracting it from the current Origin gives
        /// how far the hero has moved since then.
        /// </summary>
        protected Vector3 _followOrigin;
        /// <summary>
        /// Hero displacement added to slash positions and trigger data. It is reset to zero at each
        /// slash start and frozen once anticipation ends.
        /// </summary>
        protected Vector3 _followTranslation;

        public Transform AttackTransform => _attackTransform;
        public Entity AttackEntity => _attackEntity;

        public Material WeaponMaterial => _weaponMaterial;
        public Vector3 FollowTranslation => _followTranslation;

        /// <summary>
        /// Mirror result of the previous slash, kept so the Alternative mode can flip it on the
        /// next slash.
        /// </summary>
        protected bool _currentMirrorState;

        protected readonly List<AttackTrigger> _activeTriggers = new List<AttackTrigger>();
        /// <summary>
        /// Trail pattern written into slash trail info. It starts as Slash and can be changed by
        /// SetSlashCurve.
        /// </summary>
        protected TrailPattern _currrentTrail = TrailPattern.Slash;

        /// <summary>
        /// Fade-in duration of a slash: appearFadeSpeed when the profile enables it, otherwise the
        /// anticipation duration. This matches the fadeInSpeed that SlashAttack computes inline.
        /// </summary>
        public float FadeSpeed
        {
            get
            {
                if (!slashTimingProfile.hasAppearFadeTime)
                {
                    return slashTimingProfile.anticipateSpeed;
                }
                return slashTimingProfile.appearFadeSpeed;
            }
        }

        /// <summary>
        /// None and unknown modes give false, Alternative gives the opposite of the last state, and
        /// Random gives true with 0.5 chance. The caller stores the result back into
        /// _currentMirrorState.
        /// </summary>
        protected bool DetermineMirrorState()
        {
            switch (mirrorMode)
            {
                case SlashMirrorMode.None: return false;
                case SlashMirrorMode.Alternative: return !_currentMirrorState;
                case SlashMirrorMode.Random: return RGUtility.Chancef(0.5f);
                default: return false;
            }
        }

        /// <summary>
        /// The cooldown also caps animation length, because SlashAttack and BaseThrustAttack speed
        /// up any sequence longer than it.
        /// </summary>
        protected override float GetCooldown()
        {
            if (attackBehavior != null && attackBehavior.IsBehaviorDefined(AttackBehaviorID.CustomCooldown))
            {
                return attackBehavior.CustomCooldown();
            }
            return base.GetCooldown();
        }

        protected override float GetActionTimerScale()
        {
            if (attackBehavior != null && attackBehavior.IsBehaviorDefined(AttackBehaviorID.CustomActionTimerScale))
            {
                return attackBehavior.CustomActionTimerScale();
            }
            return base.GetActionTimerScale();
        }

        /// <summary>
        /// Order matters here. entityManager must be set before instance creation, because
        /// TurnOffEntities calls it. AnchoredPosition must be set first, because
        /// CreateWeaponInstance positions the object from it. The behavior is set up only after the
        /// instance exists.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            _blobAssetStore = new BlobAssetStore();
            entityManager = World.DefaultGameObjectInjectionWorld.EntityManager;

            AnchoredPosition = initAnchoredPosition;

            if (useWeaponController)
            {
                CreateWeaponControllerInstance();
            }
            else
            {
                CreateWeaponInstance();
            }

            // try to find in the gameobject
            if(attackBehavior == null)
            {
                // An inspector reference wins. Otherwise a MeleeWeaponBehavior on the same
                // GameObject is used, and with neither present every behavior hook is skipped.
                var behavior = GetComponent<MeleeWeaponBehavior>();
                if(behavior)
                {
                    attackBehavior = behavior;
                }
            }

            if (attackBehavior != null)
            {
                attackBehavior.Setup(this);
            }

            if (mirrorMode == SlashMirrorMode.Alternative)
            {
                // Randomizes the first value, so the first mirrored slash is equally likely to be
                // either side.
                _currentMirrorState = UnityEngine.Random.Range(0f, 1f) < 0.5f;
            }
        }

        protected virtual void OnDestroy()
        {
            // Disposes the store that backed the entity conversion done in CreateWeaponInstance.
            _blobAssetStore.Dispose();
        }

        /// <summary>
        /// Hit procs are handled only by a behavior that defines ProcOnHit; otherwise the call does
        /// nothing.
        /// </summary>
        public override void HandleProc(ProcPoint procPoint)
        {
            // proc from physics event
            if (attackBehavior != null && attackBehavior.IsBehaviorDefined(AttackBehaviorID.ProcOnHit))
            {
                attackBehavior.ProcOnHit(procPoint);
            }
        }

        protected override void OnAnchoredPositionUpdated()
        {
            // Skipped until Start has created the attack object.
            if (_attackTransform)
            {
                _attackTransform.localPosition = AnchoredPosition;
            }
        }

        #region weapon controller

        /// <summary>
        /// The controller supplies the material and the attack entity instead of a conversion step.
        /// Both are then hidden just like the converted path.
        /// </summary>
        private void CreateWeaponControllerInstance()
        {
            var go = Instantiate(protoPrefab);
            _defaultScale = go.transform.localScale;

            _weaponController = go.GetComponent<MeleeWeaponController>();
            _weaponController.SetUp(this);

            _weaponMaterial = _weaponController.CreateWeaponMaterial();

            _attackTransform = go.transform;
            _attackEntity = _weaponController.CreateAttackEntity();

            // Configure Trails
            TurnOffEntities(true, true);

            ConfigureTrails(_attackTransform.gameObject);
            ConfigureMaterial(_weaponMaterial);

            DestroyLater(_weaponMaterial);
        }

        #endregion

        #region Create Weapon Materials etc

        /// <summary>
        /// Converts the prefab hierarchy into an entity for the hitbox while keeping the GameObject
        /// as the visible weapon. The renderer is disabled around the conversion and enabled again
        /// afterwards.
        /// </summary>
        protected virtual void CreateWeaponInstance()
        {
            var go = Instantiate(protoPrefab);
            _defaultScale = go.transform.localScale;

            var renderer = go.GetComponentInChildren<MeshRenderer>();
            // Reading renderer.material gives this renderer its own material instance, so dissolve
            // changes affect only this weapon.
            _weaponMaterial = renderer.material;

            renderer.enabled = false;

            // convert to attack entity
            var gameObjectConversionSettings = GameObjectConversionSettings.FromWorld(World.DefaultGameObjectInjectionWorld, _blobAssetStore);
            _attackEntity = GameObjectConversionUtility.ConvertGameObjectHierarchy(go, gameObjectConversionSettings);

            _attackTransform = go.transform;
            // Positions the object in world space by transforming AnchoredPosition through the
            // container transform.
            _attackTransform.localPosition = ContainerTransform.TransformPoint(AnchoredPosition);

            if (thrustCastingEntityPrefab != null)
            {
                // Converted only when the prefab is assigned, so _alternateAttackEntity and
                // _boxColliderDynamic are unset otherwise. BaseThrustAttack checks the same prefab
                // before using them.
                _alternateAttackEntity = _entityPropProvider.ConvertEntity(thrustCastingEntityPrefab);

                _boxColliderDynamic = new BoxColliderDynamic();
                _boxColliderDynamic.GetDefaultBoxGeometry(entityManager, _alternateAttackEntity, 1f);
            }

            renderer.enabled = true;

            // Configure Trails
            TurnOffEntities(true, true);

            ConfigureTrails(_attackTransform.gameObject);
            ConfigureMaterial(_weaponMaterial);

            DestroyLater(_weaponMaterial);
        }

        #endregion

        #region Entity Activation / Trigger

        /// <summary>
        /// The two flags act separately. The attack callbacks disable only the entity, while the
        /// end callbacks and Start disable both.
        /// </summary>
        protected virtual void TurnOffEntities(bool turnOffGameObject, bool turnOffCastingEntity)
        {
            if(turnOffCastingEntity)
            {
                entityManager.SetEnabled(_attackEntity, false);
            }

            if(turnOffGameObject)
            {
                // With a controller that handles visibility, the controller hides its model.
                // Otherwise the model object is deactivated.
                if (useWeaponController && _weaponController.HandleWeaponVisiblity)
                {
                    _weaponController.SetWeaponVisibility(false);
                }
                else
                {
                    _attackTransform.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Copies the weapon object's current world pose into the entity when enabling it. This
        /// method sets the pose once; later object motion is not copied here.
        /// </summary>
        protected virtual void TurnOnCastingEntity()
        {
            entityManager.SetEnabled(_attackEntity, true);
            entityManager.SetComponentData(_attackEntity, new Translation { Value = _attackTransform.position });
            entityManager.SetComponentData(_attackEntity, new Rotation { Value = _attackTransform.rotation });
        }

        /// <summary>
        /// Spawns a one-off hitbox that spans the ground-plane distance from source to target. For
        /// example, source (0,1,0) and target (3,1,4) give distance 5, so the box's Z dimension is
        /// scaled by 5.
        /// </summary>
        protected virtual void SpawnAlternateCastingEntity(Vector3 sourcePosition, Vector3 targetPosition, AttackComponent atkComp)
        {
            var dir = (targetPosition - sourcePosition).ToPinnedY();
            var directionNorm = dir.normalized;

            // spawn a new entity
            var entity = entityManager.Instantiate(_alternateAttackEntity);

            // Heights are zeroed after the direction is taken, so both the spawn point and the
            // length lie on the ground plane.
            sourcePosition.y = 0f;
            targetPosition.y = 0f;

            var distance = Vector3.Distance(sourcePosition, targetPosition);

            entityManager.SetComponentData(entity, new Translation
            {
                Value = sourcePosition
            });
            entityManager.SetComponentData(entity, new Rotation
            {
                Value = quaternion.LookRotation(directionNorm, math.up())
            });

            // Resizing is skipped when the distance is within 0.01 of the template's unit length.
            if (Mathf.Abs(distance - 1f) > 0.01f)
            {
                var scaleRatio = distance / 1f;

                _boxColliderDynamic.ChangeOneDimensionEntityCollider(entityManager, entity, BoxColliderDynamic.Dimension.Z, scaleRatio);
            }

            entityManager.SetComponentData(entity, atkComp);
            // Gives the copy a 0.15 second lifetime without keep-alive. The thrust end callback
            // therefore never disables it, unlike the main entity.
            entityManager.SetComponentData(entity, new LifeTimeComponent
            {
                lifetime = 0.15f,
                totalLifetime = 0.15f,
                keepAlive = false
            });
        }

        #endregion

        #region Action SIDE

        public override void Shutdown()
        {
            base.Shutdown();

            // Killing a tween does not run its remaining callbacks, so EndAction is called here to
            // close the action the sequence started.
            if (_isInAction)
            {
                if (_sequence != null)
                {
                    _sequence.Kill();
                    EndAction();
                }
            }

            // Destroys only the main entity and weapon object; spawned alternate hitboxes end
            // through their lifetime component.
            entityManager.DestroyEntity(_attackEntity);
            Destroy(_attackTransform.gameObject);

            if (attackBehavior)
            {
                attackBehavior.Shutdown();
            }
        }

        /// <summary>
        /// Builds a base component with damage, force and crit zeroed. The attack routines fill
        /// those from stats afterwards. Proc data is added only when the item has a proc effect or
        /// one is forced.
        /// </summary>
        public override AttackComponent CreateAttackComponent()
        {
            var atkComp = new AttackComponent
            {
                weapon = _instancedItem.ItemData.ItemID,
                itemInstanceID = _instancedItem.InstanceID,
                damage = 0f,
                force = 0f,
                forceOrigin = new float3(0f),
                impactType = useCustomImpactType ? customImpactType : ImpactType.Normal,
                shakeType = shakeType,
                alwayPassthrough = true,
                passthroughCount = 0,
                critChance = 0f,
                critModifier = 0f,
                multihit = false,
                stampReset = true,
                isHit = false,
                manually = true,
                lifesteal = _statProvider.GetWeaponLifeStealChance(_weaponData, _instancedItem.Rarity, _instancedItem),
                chanceGiveItemOnHit = GetChanceGiveItemOnHit(),
                procData2 = GetAdditionProcData(),
                killTrack = KillTrack,
                extraLifeStealOnKill = GetExtraLifeStealEnemiesDead()
            };

            if (hasProcEffect || ForceProcEffect)
            {
                ConfigureProcData(ref atkComp);
            }

            return atkComp;
        }

        /// <summary>
        /// Returns true whenever a target is found within range, including when attackPattern
        /// matches none of the handled patterns. Returns false, with no attack, when nothing is in
        /// range.
        /// </summary>
        public override bool Activate()
        {
            protoAttackRange = _statProvider.GetWeaponRange(_weaponData, _instancedItem.Rarity, _instancedItem);

            // overriding the attack range
            if (attackBehavior != null && attackBehavior.IsBehaviorDefined(AttackBehaviorID.CustomWeaponRange))
            {
                protoAttackRange = attackBehavior.CustomWeaponRange(protoAttackRange);
            }

            var target = _targetFinder.FindInitialTarget(currentPrioritySpotPriority, range: protoAttackRange);
            if (target.HasValue)
            {
                // attack
                var enemyPosition = target.Value.position;
                var enemyEntity = target.Value.entity;

                // Registers the target position as a proximity spot of radius 1 lasting one
                // cooldown.
                _proximityProvider.AddProximitySpot(enemyPosition, 1f, 0, GetCooldown());

                if (attackPattern == AttackPattern.Slash)
                {
                    SlashAttack(enemyPosition, enemyEntity);
                }
                else if (attackPattern == AttackPattern.Thrust)
                {
                    ThrustAttack(enemyPosition, protoAttackRange);
                }
                else if (attackPattern == AttackPattern.Punch)
                {
                    PunchAttack(enemyPosition, protoAttackRange);
                }
                else if (attackPattern == AttackPattern.ThrustSlashAlternative)
                {
                    // Even attackCount values thrust and odd ones slash, so the pattern alternates
                    // only as attackCount advances.
                    if (attackCount % 2 == 0)
                    {
                        ThrustAttack(enemyPosition, protoAttackRange);
                    }
                    else
                    {
                        SlashAttack(enemyPosition, enemyEntity);
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Places the weapon at the source, aims it at the attack point, and computes the pull-back
        /// point. For example, source (0,1,0), attack (4,1,0) and anticipateDistance 0.5 give
        /// anticipatePos (-0.5,1,0).
        /// </summary>
        protected void ThrustAttackPreparation(Vector3 sourcePos, Vector3 attackPos, out Vector3 anticipatePos)
        {
            _attackTransform.transform.position = sourcePos;

            var dir = (attackPos - sourcePos).normalized;
            anticipatePos = sourcePos - dir * timingProfile.tween.anticipateDistance;
            if(attackPattern == AttackPattern.Punch)
            {
                // A punch keeps the pulled-back point at attackYPosition rather than at the anchor
                // height.
                anticipatePos = new Vector3(anticipatePos.x, attackYPosition, anticipatePos.z);
            }

            _attackTransform.transform.rotation = Quaternion.LookRotation(dir, Vector3.up) * Quaternion.Euler(0f, 0f, rotationWeaponAxisZ);

            // A behavior defining CustomDefaultScale takes over scaling, and the stored default
            // scale is not applied here.
            if (attackBehavior != null && attackBehavior.IsBehaviorDefined(AttackBehaviorID.CustomDefaultScale))
            {
                attackBehavior.CustomDefaultScale(_defaultScale);
            }
            else
            {
                _attackTransform.localScale = _defaultScale;
            }
            _attackTransform.gameObject.SetActive(true);
            if (useWeaponController && _weaponController.HandleWeaponVisiblity)
                _weaponController.SetWeaponVisibility(true);

            // Set to 1 during preparation. BaseThrustAttack then resets it to 0 before the
            // sequence starts.
            _weaponMaterial.SetFloat(DissolveIntensityID, 1f);
        }

        private void OnDrawGizmos()
        {
            if (_isInAction)
            {
                Gizmos.color = Color.red;
                // _attackPosGizmo holds the last target point set by SlashAttack or
                // BaseThrustAttack and is drawn only while an action runs.
                Gizmos.DrawSphere(_attackPosGizmo, 0.15f);
                Gizmos.DrawWireSphere(_attackPosGizmo, 0.25f);
            }
        }

        #region Slash Attack

        protected virtual void SlashAttack(Vector3 position, Entity attackEntity)
        {
            // Reloads triggers every swing. Fired triggers are removed, so each one fires at most
            // once per slash.
            _activeTriggers.Clear();
            _activeTriggers.AddRange(triggers);

            if(attackBehavior != null)
            {
                attackBehavior.OnBeginAttack();
            }

            if(attackBehavior != null && attackBehavior.IsBehaviorDefined(AttackBehaviorID.SetTrackingEntity))
            {
                attackBehavior.SetTrackingEntity(attackEntity);
            }

            // Direction from hero to target on the ground plane, used for the curve frame and the
            // pivot offsets.
            var dir = (position.ToPinnedY() - Origin.ToPinnedY()).normalized;
            position.y = attackYPosition;

            var from = position;

            if (attackBehavior != null && attackBehavior.IsBehaviorDefined(AttackBehaviorID.HandlePositionAttack))
            {
                from = attackBehavior.HandlePositionAttack(from);
            }

            if (targetingConfiguration.enableYPinning)
            {
                from.y = targetingConfiguration.pinYPosition;
            }

            // Stored immediately, so Alternative mode flips relative to this slash the next time.
            var curMirror = DetermineMirrorState();
            _currentMirrorState = curMirror;

            _attackPosGizmo = from;

            // Resets hero following; UpdateWeaponTransOnCurve accumulates movement from this
            // origin.
            _followOrigin = Origin;
            _followTranslation = Vector3.zero;

            if (useWeaponController)
            {
                _weaponController.ResetState();
            }

            BeginAction();

            // Pivot Point Determination
            from += -dir * curveConfiguration.handleAdjustmentDistance;

            // Implementing the rotation
            var rotZ = UnityEngine.Random.Range(curveConfiguration.rotationRandomRange.x, curveConfiguration.rotationRandomRange.y);
            // The random roll comes from the configured range and is negated for a mirrored slash.
            if(curMirror)
            {
                rotZ *= -1f;
            }
            var rot = Quaternion.Euler(0f, 0f, rotZ);

            var flipRot = Quaternion.Euler(0f, 0f, 180f);
            // Mirroring adds a half-turn roll on top of the negated roll. A roll of 20 therefore
            // becomes -20 followed by 180.
            var mirrorRot = curMirror ? flipRot * rot : rot;

            // This first frame uses only the target direction, with no mirror or roll. It measures
            // how far the anchor sample lands horizontally from the start point.
            var xTrans = Matrix4x4.TRS(
                from + curveConfiguration.pivotTranslation,
                Quaternion.LookRotation(dir),
                Vector3.one);

            var pivotPoint = slashCurve.Sample(curveConfiguration.anchorValue);
            var offsetDistance =
                Vector3.Distance(xTrans.MultiplyPoint3x4(pivotPoint).ToPinnedY(), from.ToPinnedY());

            // Pulls the start point back by that measured distance. For example, an anchor sample
            // landing 1.2 units away moves from 1.2 units back along -dir.
            from += -dir * offsetDistance;

            var finalRot = Quaternion.LookRotation(dir) * mirrorRot;

            // Determine the offset
            finalRot = finalRot * Quaternion.Euler(offsetRotMatrix);

            // Final curve-to-world matrix with mirror, roll and offset rotation. The local
            // UpdateWeaponTransOnCurve captures it for the whole sequence.
            xTrans = Matrix4x4.TRS(
                from + curveConfiguration.pivotTranslation,
                finalRot,
                Vector3.one);

            var firstSample = slashCurve.Sample(slashTimingProfile.anticipateStart);
            var firstSampleLookAt = slashLookAtCurve.Sample(slashTimingProfile.anticipateStart);

            var transFirstSample = xTrans.MultiplyPoint3x4(firstSample);
            var transFirstSampleLookAt = xTrans.MultiplyPoint3x4(firstSampleLookAt);

            // Initial weapon orientation points from the look-at sample toward the curve sample at
            // anticipateStart, plus the weapon roll.
            var transInitRotation = Quaternion.LookRotation(transFirstSample - transFirstSampleLookAt) * Quaternion.Euler(0f, 0f, rotationWeaponAxisZ);

            // position is the pulled-back start point. The attack callback later adds the hero
            // displacement gathered during anticipation.
            _trailInfo = new WeaponTrailInfo
            {
                position = from,
                direction = dir,
                rotation = finalRot * Quaternion.Euler(offsetRotTrail),
                pattern = _currrentTrail
            };

            // set up position
            _attackTransform.position = transFirstSample;
            _attackTransform.rotation = transInitRotation;

            if (attackBehavior != null && attackBehavior.IsBehaviorDefined(AttackBehaviorID.CustomDefaultScale))
            {
                attackBehavior.CustomDefaultScale(_defaultScale);
            }
            else
            {
                _attackTransform.localScale = _defaultScale;
            }
            _attackTransform.gameObject.SetActive(true);
            if (useWeaponController && _weaponController.HandleWeaponVisiblity)
                _weaponController.SetWeaponVisibility(true);

            _weaponMaterial.SetFloat(DissolveIntensityID, 1f);

            var atkComp = CreateAttackComponent();
            atkComp.damage = _statProvider.GetWeaponDamage(_weaponData, _instancedItem.Rarity, _instancedItem);
            atkComp.force = _statProvider.GetWeaponKnockback(_weaponData, _instancedItem.Rarity);
            atkComp.forceOrigin = Origin;
            atkComp.critChance = _statProvider.GetWeaponCritChance(_weaponData, _instancedItem.Rarity, _instancedItem);
            atkComp.critModifier = _statProvider.GetWeaponCritModifier(_weaponData, _instancedItem.Rarity, _instancedItem);

            if (attackBehavior != null && attackBehavior.IsBehaviorDefined(AttackBehaviorID.PostProcessAttackComponent))
            {
                attackBehavior.PostProcessAttackComponent(ref atkComp);
            }

            // The hitbox gets its damage data now but stays disabled until the attack callback.
            entityManager.SetComponentData(_attackEntity, atkComp);

            // update mounting slot
            var mountingSlot = _statProvider.GetMountingSlot(_instancedItem);

            // The blender ties the weapon transform, or the controller, to the item's mounting
            // slot. Weight 1 is applied at once, then the fade-in tween moves it toward 0.
            var blender = useWeaponController ? new ItemTransformBlend(_weaponController, mountingSlot) : new ItemTransformBlend(_attackTransform, mountingSlot);

            if (attackBehavior != null && attackBehavior.IsBehaviorDefined(AttackBehaviorID.CustomBlender))
            {
                attackBehavior.CustomBlender(blender);
            }

            blender.UpdateTarget = true;
            blender.Rebuild();

            blender.ApplyWeight(1f);

            var duration = slashTimingProfile.anticipateSpeed + slashTimingProfile.attackSpeed + slashTimingProfile.disappearSpeed;
            if(attackBehavior != null && attackBehavior.IsBehaviorDefined(AttackBehaviorID.CustomTimingDurationByAttackCount))
            {
                duration = attackBehavior.CustomTimingDurationByAttackCount(duration);
            }

            var cooldown = GetCooldown();
            // Speeds the sequence up when it is longer than the cooldown. For example, 0.9 seconds
            // against a 0.6 second cooldown gives timeScale 1.5, so it plays in 0.6 seconds.
            var ratio = duration <= cooldown ? 1f : (duration / cooldown);

            // Animation sequence
            var seq = DOTween.Sequence();
            if (attackBehavior != null && attackBehavior.IsBehaviorDefined(AttackBehaviorID.SetTrackingSequence))
            {
                attackBehavior.SetTrackingSequence(seq, duration);
            }

            _sequence = seq;
            _sequence.timeScale = ratio;

            // Anticipation movement
            if (slashTimingProfile.anticipateMode == TimingProfile.MovementInfoMode.Ease)
            {
                // Ease mode tweens the curve parameter from anticipateStart down to 0. Curve mode
                // instead maps 0..1 time through anticipateCurve.
                seq.Append(DOTween.To(() => slashTimingProfile.anticipateStart, x => UpdateWeaponTransOnCurve(x),
                    0f, slashTimingProfile.anticipateSpeed).SetEase(slashTimingProfile.anticipateEase));
            }
            else
            {
                seq.Append(DOTween.To(() => 0f, t =>
                {
                    UpdateWeaponTransOnCurve(slashTimingProfile.anticipateCurve.Evaluate(t));
                }, 1f, slashTimingProfile.anticipateSpeed));
            }

            var fadeInSpeed = slashTimingProfile.hasAppearFadeTime ?
                slashTimingProfile.appearFadeSpeed : slashTimingProfile.anticipateSpeed;

            // Set to 0 immediately, not tweened, so fade-in timing only affects the blend weight.
            _weaponMaterial.SetFloat(DissolveIntensityID, 0f);
            // Weight blend mode
            if (slashTimingProfile.blendMode == TimingProfile.EffectType.None)
            {
                seq.Join(blender.DoBlendWeight(1f, 0f, fadeInSpeed).SetEase(slashTimingProfile.anticipateEase));
            }
            else
            {
                seq.Join(DOTween.To(() => 0f, t =>
                {
                    blender.ApplyWeight(slashTimingProfile.blendCurve.Evaluate(t));
                }, 1f, fadeInSpeed));
            }

            // Evaluated once when the sequence is built. A behavior that supplies its own attack
            // component keeps the built-in hitbox off.
            var useBehaviorCasting = attackBehavior != null && attackBehavior.IsBehaviorDefined(AttackBehaviorID.UseAttackCompFromBehavior) && 
                    attackBehavior.UseProcBehavior() && attackBehavior.UseAttackCompFromBehavior();

            seq.AppendCallback(() =>
            {
                BeginState(AttackState.Attack);
                // Shifts the trail start by the hero movement gathered while anticipating.
                _trailInfo.position += _followTranslation;
                
                TurnOnCastingEntity();
                if(useBehaviorCasting)
                {
                    // The entity is enabled and then disabled again in the same callback when the
                    // behavior does its own casting.
                    TurnOffEntities(false, true);
                }

                ActivateTrails();

                if(attackBehavior != null && attackBehavior.IsBehaviorDefined(AttackBehaviorID.PlayCustomAttackSound))
                {
                    attackBehavior.PlayCustomAttackSound(_soundPlayer);
                }
                else
                { 
                    PlayAttackSFX(); 
                }
            });

            // A behavior with CustomAttackTrans appends its own attack tween. In that case neither
            // the built-in attack tween nor the trigger handling below is added.
            if (attackBehavior != null && attackBehavior.UseProcBehavior() && 
                attackBehavior.IsBehaviorDefined(AttackBehaviorID.CustomAttackTrans))
            {
                attackBehavior.CustomAttackTrans(ref seq, _attackTransform, 
                    finalRot, UpdateAnimationCurveProgress, _trailInfo);
            }
            else
            {
                SetTrailScale(scaleTrailInfo);

                // attack mode
                if (slashTimingProfile.attackMode == TimingProfile.MovementInfoMode.Ease)
                {
                    // Ease mode moves the curve parameter 0 to 1 without checking triggers; only
                    // curve mode fires AttackAnimationCurve triggers.
                    seq.Append(DOTween.To(() => 0f, x => UpdateWeaponTransOnCurve(x),
                        1f, slashTimingProfile.attackSpeed).SetEase(slashTimingProfile.attackEase));
                }
                else
                {
                    seq.Append(DOTween.To(() => 0f,
                    t =>
                    {
                        // At most one trigger fires per update: the first pending one at or below
                        // t. If t jumps from 0.2 to 0.6 past triggers at 0.3 and 0.5, the 0.3
                        // trigger fires this update and the 0.5 trigger on the next.
                        var trigger = _activeTriggers.Find(x => x.triggerMode == AttackTrigger.AttackTriggerMode.AttackAnimationCurve &&
                                                                x.triggerNormalizedValue <= t);
                        if (trigger != null)
                        {
                            _activeTriggers.Remove(trigger);
                            if (attackBehavior != null && attackBehavior.IsBehaviorDefined(AttackBehaviorID.AttackTrigger))
                            {
                                var data = new AttackTriggerData
                                {
                                    attackPosition = position + _followTranslation,
                                    attackDirection = dir,
                                    slashRotation = finalRot
                                };
                                attackBehavior.AttackTrigger(trigger, data);
                            }
                        }

                        UpdateAnimationCurveProgress(t);
                        UpdateWeaponTransOnCurve(slashTimingProfile.attackCurve.Evaluate(t));
                    },
                    1f, slashTimingProfile.attackSpeed));
                }
            }

            seq.AppendCallback(() =>
            {
                StopTrails();
                BeginState(AttackState.Finish);
            });

            // Disappear animation
            if (slashTimingProfile.disappearType == TimingProfile.EffectType.None ||
                slashTimingProfile.disappearType == TimingProfile.EffectType.ScaleDissolve)
            {
                seq.Append(_attackTransform.DOScale(Vector3.zero, slashTimingProfile.disappearSpeed).SetEase(slashTimingProfile.disappearEase));
            }
            else if (slashTimingProfile.disappearType == TimingProfile.EffectType.Dissolve ||
                     slashTimingProfile.disappearType == TimingProfile.EffectType.None)
            {
                seq.Append(_weaponMaterial.DOFloat(1f, DissolveIntensityID, slashTimingProfile.disappearSpeed)
                    .SetEase(slashTimingProfile.disappearEase));
            }
            else if (slashTimingProfile.disappearType == TimingProfile.EffectType.BlendBack)
            {
                seq.Append(blender.DoBlendWeight(0f, 1f, slashTimingProfile.disappearSpeed).SetEase(slashTimingProfile.disappearEase));
            }

            // The last step hides the model and entity, zeroes the blend weight, ends the action
            // and drops the sequence reference.
            seq.AppendCallback(() =>
            {
                TurnOffEntities(true, true);

                blender.ApplyWeight(0f);
                EndAction();

                _sequence = null;
            });

            // Poses the weapon at curve parameter x. It reads the curve fields on each call, so a
            // SetSlashCurve during a swing changes the samples while xTrans stays fixed.
            void UpdateWeaponTransOnCurve(float x)
            {
                if (attackBehavior != null && attackBehavior.IsBehaviorDefined(AttackBehaviorID.UpdateWeaponTransOnCurve) &&
                    attackBehavior.UseProcBehavior())
                {
                    attackBehavior.UpdateWeaponTransOnCurve(x, finalRot, ref _trailInfo);
                    return;
                }

                var curvePos = xTrans.MultiplyPoint3x4(slashCurve.Sample(x));
                var lookAtPos = xTrans.MultiplyPoint3x4(slashLookAtCurve.Sample(x));

                var sampleOffset = 0.05f;
                // The up direction comes from a second look-at sample 0.05 away. From x = 0.95
                // onward that sample is taken behind, for example 0.97 uses 0.92, and the
                // subtraction flips so both cases point back along the curve.
                var nearT = x >= 0.95f ? x - sampleOffset : x + sampleOffset;
                var nearLookAtPos = xTrans.MultiplyPoint3x4(slashLookAtCurve.Sample(nearT));
                var upDir = x >= 0.95f ? nearLookAtPos - lookAtPos : lookAtPos - nearLookAtPos;

                // Hero displacement updates only during anticipation and stays frozen for the rest
                // of the swing.
                if (slashFollowHero && _attackState == AttackState.Anticipate)
                {
                    _followTranslation = Origin - _followOrigin;
                }

                var weaponRot = Quaternion.LookRotation(curvePos - lookAtPos, upDir) * Quaternion.Euler(0f, 0f, rotationWeaponAxisZ);
                // The weapon sits at the curve point, plus hero displacement, plus
                // distanceCurveAnchor along its own forward axis.
                _attackTransform.position = curvePos + _followTranslation + weaponRot * Vector3.forward * distanceCurveAnchor;
                _attackTransform.rotation = weaponRot;

                if (useWeaponController && _weaponController.UseAttackCurve)
                {
                    _weaponController.UpdateWeaponTransformOnCurve(x, xTrans);
                }
            }
        }

        #endregion

        #region Thrust Attack

        /// <summary>
        /// Adds the thrust ending to the shared build: blend weight returns from 0 to 1, then the
        /// same hide, reset and EndAction callback as the slash.
        /// </summary>
        protected virtual void ThrustAttack(Vector3 position, float range)
        {
            BaseThrustAttack(position, range, out Sequence seq, out var blender, out var profile);

            seq.Append(blender.DoBlendWeight(0f, 1f, profile.disappearSpeed).SetEase(profile.disappearEase));
            seq.AppendCallback(() =>
            {
                TurnOffEntities(true, true);
                blender.ApplyWeight(0f);
                EndAction();

                _sequence = null;
            });
        }

        /// <summary>
        /// Shared thrust build. It prepares the weapon and attack component and appends appear and
        /// attack tweens to a new sequence. The sequence, blender and profile are returned through
        /// out parameters so the caller can append its own ending.
        /// </summary>
        protected virtual void BaseThrustAttack(Vector3 position, float range, out Sequence sequence, out ItemTransformBlend blender, out TimingProfile profile)
        {
            var meleeSpeed = _statProvider.GetWeaponAttackSpeed(_weaponData, _instancedItem.Rarity, _instancedItem);
            var useAlternateHitbox = false;
            // Very low melee speed switches to the stretched one-off hitbox, but only when that
            // prefab was converted in CreateWeaponInstance.
            if (meleeSpeed < 0.2f && thrustCastingEntityPrefab != null)
            {
                useAlternateHitbox = true;
            }

            position.y = attackYPosition;
            _attackPosGizmo = position;

            _followOrigin = Origin;

            BeginAction();

            var sourcePos = _anchorProvider.GetTemporaryAnchor(1f);

            if (useOverrideAnchorPosY)
            {
                sourcePos.y = overrideAnchorPosY;
            }

            // Must run before the entity data is set, so the weapon transform already faces the
            // target.
            ThrustAttackPreparation(sourcePos, position, out var anticipatePos);

            // Built from the position before the minimum-range push below, while DOMove and the
            // alternate hitbox use the pushed position.
            var attackComp = CreateAttackComponent();
            attackComp.damage = _statProvider.GetWeaponDamage(_weaponData, _instancedItem.Rarity, _instancedItem);
            attackComp.force = _statProvider.GetWeaponKnockback(_weaponData, _instancedItem.Rarity);
            attackComp.forceOrigin = Origin;
            attackComp.critChance = _statProvider.GetWeaponCritChance(_weaponData, _instancedItem.Rarity, _instancedItem);
            attackComp.critModifier = _statProvider.GetWeaponCritModifier(_weaponData, _instancedItem.Rarity, _instancedItem);

            if (attackBehavior != null && attackBehavior.IsBehaviorDefined(AttackBehaviorID.PostProcessAttackComponent))
            {
                attackBehavior.PostProcessAttackComponent(ref attackComp);
            }

            // ThrustAttackPreparation before this so the rotation of weapon transform is up-to-.date
            entityManager.SetComponentData(_attackEntity, attackComp);

            _trailInfo = new WeaponTrailInfo
            {
                position = position,
                direction = (position - sourcePos),
                rotation = _attackTransform.rotation,
                pattern = TrailPattern.Thrust
            };

            profile = timingProfile.tween;

            _weaponMaterial.SetFloat(DissolveIntensityID, 0f);

            // update mounting slot
            var mountingSlot = _statProvider.GetMountingSlot(_instancedItem);

            blender = useWeaponController ? new ItemTransformBlend(_weaponController, mountingSlot) : new ItemTransformBlend(_attackTransform, mountingSlot);
            blender.UpdateTarget = true;
            blender.Rebuild();

            blender.ApplyWeight(1f);

            var distance = Vector3.Distance(sourcePos, position);
            var dir = (position - sourcePos).normalized;
            // Pushes a close target out to the minimum reach. Source (0,1.5,0), target (2,1.5,0),
            // range 4 and 0.8 give a new target of (3.2,1.5,0).
            if (distance < range * thrustMinRangePercent)
            {
                position = sourcePos + dir * range * thrustMinRangePercent;
                position.y = attackYPosition;
            }

            // In speed mode a 3.7 unit pull-back-to-target distance at attackSpeed 10 takes 0.37
            // seconds.
            var attackSpeed = isThrustAttackSpeedFixTime ? profile.attackSpeed : Vector3.Distance(position, anticipatePos) / profile.attackSpeed;

            // Calculate the speed
            var duration = profile.appearSpeed + attackSpeed + profile.disappearSpeed;

            var cooldown = GetCooldown();
            // Same cap as the slash: a sequence longer than the cooldown gets timeScale
            // duration/cooldown.
            var ratio = duration <= cooldown ? 1f : (duration / cooldown);

            sequence = DOTween.Sequence();
            _sequence = sequence;
            _sequence.timeScale = ratio;


            // Blend weight goes from 1 to 0 over appearSpeed while the pull-back movement runs
            // alongside.
            sequence.Append(blender.DoBlendWeight(1f, 0f, profile.appearSpeed).SetEase(profile.appearEase));

            if (_followHero)
            {
                // Recomputes the pull-back path each update from the hero's current displacement,
                // so the weapon keeps pace as the hero moves. The tween ends 0.02 seconds before
                // the blend tween.
                sequence.Join(DOTween.To(() => 0f, t =>
                {
                    var anticipateMove = anticipatePos + (Origin - _followOrigin);
                    var anticipationPos = Vector3.Lerp(sourcePos + (Origin - _followOrigin), anticipateMove, t);

                    _attackTransform.position = anticipationPos;

                    var dir = (position - anticipationPos).normalized;
                    _attackTransform.transform.rotation = Quaternion.LookRotation(dir, Vector3.up) * Quaternion.Euler(0f, 0f, rotationWeaponAxisZ);

                    _trailInfo.position = _attackTransform.position;
                    _trailInfo.rotation = _attackTransform.rotation;
                    _trailInfo.direction = dir;

                    UpdateAttackProgress(t);
                }, 1f, profile.appearSpeed - 0.02f).SetEase(profile.anticipateEase));
            }
            else
            {
                sequence.Join(_attackTransform.DOMove(anticipatePos, profile.appearSpeed - 0.02f).SetEase(profile.anticipateEase));
            }

            // The strike moves from wherever anticipation left the weapon to the target. Its start
            // callback enables the hitbox, trails and sound.
            sequence.Append(_attackTransform.DOMove(position, attackSpeed).SetEase(profile.attackEase).OnStart(() =>
            {
                BeginState(AttackState.Attack);

                // hero triggers
                var heroIndex = triggers.FindIndex(x => x.triggerMode == AttackTrigger.AttackTriggerMode.AttackStart);
                if (heroIndex != -1 && attackBehavior != null && attackBehavior.IsBehaviorDefined(AttackBehaviorID.AttackTrigger))
                {
                    var data = new AttackTriggerData
                    {
                        attackPosition = position + _followTranslation,
                        attackDirection = (position - sourcePos).ToPinnedY().normalized
                    };
                    attackBehavior.AttackTrigger(triggers[heroIndex], data);
                }

                // enable entity
                if (useAlternateHitbox)
                {
                    // Spans the hitbox from the anchor to the final target, independent of the
                    // moving weapon object.
                    SpawnAlternateCastingEntity(sourcePos, position, attackComp);
                }
                else
                {
                    TurnOnCastingEntity();
                }

                ActivateTrails();

                if (attackBehavior != null && attackBehavior.IsBehaviorDefined(AttackBehaviorID.PlayCustomAttackSound))
                {
                    attackBehavior.PlayCustomAttackSound(_soundPlayer);
                }
                else
                {
                    PlayAttackSFX(); 
                }
            }).OnUpdate(() =>
            {
                // Keeps the trail glued to the weapon during the strike.
                _trailInfo.position = _attackTransform.position;
                _trailInfo.rotation = _attackTransform.rotation;

                UpdateAttackProgress(0f);

            }).OnComplete(() =>
            {
                // disable entity
                StopTrails();
                // The alternate hitbox is left to expire on its 0.15 second lifetime.
                if (!useAlternateHitbox)
                {
                    TurnOffEntities(false, true);
                }
            })
            );
        }

        #endregion

        #region Punch Attack

        /// <summary>
        /// Same as a thrust except the blend back uses DoBlendWeightLateRotation.
        /// </summary>
        protected virtual void PunchAttack(Vector3 position, float range)
        {
            BaseThrustAttack(position, range, out Sequence seq, out var blender, out var profile);

            // Add weight blend back
            seq.Append(blender.DoBlendWeightLateRotation(0f, 1f, profile.disappearSpeed).SetEase(profile.disappearEase));
            seq.AppendCallback(() =>
            {
                TurnOffEntities(true, true);
                blender.ApplyWeight(0f);
                EndAction();

                _sequence = null;
            });
        }

        #endregion

        #endregion

        #region For External Use

        /// <summary>
        /// Snapshot of the current slash settings. The trail pattern is always reported as Slash,
        /// whatever _currrentTrail holds.
        /// </summary>
        public CachedSlashAttack CachedSlashAttackParam()
        {
            return new CachedSlashAttack
            {
                slashCurveCached = slashCurve,
                slashLookAtCurveCached = slashLookAtCurve,
                slashMirrorCached = mirrorMode,
                timingProfileCached = slashTimingProfile,
                trailPatternCached = TrailPattern.Slash,
                curveConfigurationCached = curveConfiguration
            };
        }

        /// <summary>
        /// Replaces the slash setup read by the next SlashAttack, including the mirror mode. The
        /// running swing's local function also reads the new curves, because it fetches them from
        /// the fields on each update.
        /// </summary>
        public void SetSlashCurve(CurveConfiguration curveConfig, VectorStream3 curve, VectorStream3 lookAtCurve, 
            TimingProfile timingProfile, SlashMirrorMode mirrorMode, TrailPattern trailPattern)
        {
            curveConfiguration = curveConfig;

            slashCurve = curve;
            slashLookAtCurve = lookAtCurve;
            slashTimingProfile = timingProfile;

            this.mirrorMode = mirrorMode;
            _currrentTrail = trailPattern;
        }

        #endregion
    }
}
