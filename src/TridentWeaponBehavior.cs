/*
 * After each attack trigger, the first proc hit scatters up to tridentAmount points in a disc
 * around the hit, keeping them inside the level layout and spaced apart. A coroutine then spawns
 * one trident entity and one damaging casting entity per point, in sequence. In the MoveUp
 * pattern, tridents rise from portal effects in waves of random size. In the MoveDown pattern,
 * they are aimed downward from above with a random tilt and optional vibration, spaced evenly over
 * duration. Setup must run first: it reads the trident amount, converts both prefabs to entity
 * templates and captures the casting entity's default box geometry, which is rescaled for each
 * spawn.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using UnityEngine;
using VContainer;
using Vector3 = UnityEngine.Vector3;
using Random = UnityEngine.Random;

namespace NORDEVEX
{
    public class TridentWeaponBehavior : MeleeWeaponBehavior
    {
        /// <summary>
        /// Selects the spawn geometry, projectile travel, timing and VFX handling used throughout
        /// the attack.
        /// </summary>
        public enum TridentPattern
        {
            MoveUp,
            MoveDown

        }

        [Header("General")]
        [SerializeField] AudioBundle audioBundle;
        [SerializeField] AudioBundle tridentProcBundle;
        [SerializeField] TridentPattern pattern;
        [SerializeField] GameObject   tridentPrefab;
        [SerializeField] GameObject   castingPrefab;
        [SerializeField] GameObject   vfxPortal;
        /// <summary>
        /// Random vertical offset range added to MoveDown spawn positions.
        /// </summary>
        [SerializeField] Vector2      projectileOnGroundHeightJitter = new Vector2(0f,0.25f);
        [SerializeField] float        posYOffset;
        [SerializeField] float        tridentPerOneRadius;
        [SerializeField] float        localScale;
        [SerializeField] float        defaultScale = 2f;
        [SerializeField] float        mindictNearby;
        [SerializeField] float        splashTime = 2.5f;
        [SerializeField] Vector2      rotationRandomRange;
        [SerializeField] bool         useSecondDamaged;
        
        [Header("MoveUp  Attack Config")] 
        [SerializeField] int2    amountPerWave;
        [SerializeField] InterporlationEases appearEase;
        [SerializeField] bool         randomHeigh;
        [SerializeField] float        tridentHeigh;
        [SerializeField] float2       heighJitter;
        [Tooltip("trident ground lenght = tridentHeigh - moveDistance")]
        [SerializeField] float        moveDistance;
        [SerializeField] float        uptimeInterval;
        [SerializeField] float        waitToMovedown;
        [SerializeField] float        tweenTime;
        [SerializeField] float        tweenBackTime;
        [SerializeField] float        tridentLifetime;
        [SerializeField] float        castingLifetimeOffset;
        
        [Header("MoveDown  Attack Config")]
        [SerializeField] float        pinPosY;
        [SerializeField] float        underGround;
        [SerializeField] float        angle;
        [SerializeField] float        tweendownTime;
        [SerializeField] float        duration;

        [Header("Vibration")] 
        [SerializeField] bool         vibrate;
        [SerializeField] float        speed;
        [SerializeField] float        vibrateTime;
        [SerializeField] float        intensity;
        
        
        [Header("Vfx Config")]
        [SerializeField] bool         configVfx;
        [SerializeField] float        startSize;
        
        
        /// <summary>
        /// Read from weapon stats in Setup, it sets the number of points sought and the number of
        /// spawn iterations.
        /// </summary>
        int                              tridentAmount;
        /// <summary>
        /// Rebuilt by every accepted proc; each coroutine copies it before use.
        /// </summary>
        List<Vector3>                    points = new List<Vector3>();
        /// <summary>
        /// Set on each attack trigger and cleared by the first proc, so one trigger produces at
        /// most one barrage.
        /// </summary>
        bool                             canActive;
        BoxColliderDynamic               _boxColliderDynamic;

        Entity tridentEntity;
        Entity castingEntity;

        [Inject] IEntityPropProvider _entityPropProvider;
        [Inject] protected ISoundPlayer _soundPlayer;

        ILevelLayoutProvider _levelLayoutProvider;

        public override void Setup(ItemPlayerBase weaponPlayer)
        {
            base.Setup(weaponPlayer);
            _levelLayoutProvider = CoreLifetimeScope.SharedContainer.Resolve<ILevelLayoutProvider>();
            // The amount falls back to 0 when the Amount stat is missing; no points are then
            // generated and the coroutine ends after playing its sound.
            tridentAmount        = (int) (weapon.WeaponData.secondaryStats.GetKeyedTieredValue(weapon.InstancedItem.Rarity, ItemStatID.Amount, out float amount) ? amount : 0);
            tridentEntity        = _entityPropProvider.ConvertEntity(tridentPrefab);
            castingEntity        = _entityPropProvider.ConvertEntity(castingPrefab);

            var world      = World.DefaultGameObjectInjectionWorld;
            var em         = world.EntityManager;
            _boxColliderDynamic = new BoxColliderDynamic();
            // The default geometry is captured once here so UpdateColliderEntity can scale it to
            // localScale on each spawned casting entity.
            _boxColliderDynamic.GetDefaultBoxGeometry(em, castingEntity);
        }

        public override void Shutdown()
        {
            base.Shutdown();
        }

        public override void AttackTrigger(AttackTrigger trigger, AttackTriggerData triggerData)
        {
            base.AttackTrigger(trigger, triggerData);
            // Arms ProcOnHit for exactly one barrage.
            canActive = true;
        }

        public override void ProcOnHit(ProcPoint procPoint)
        {
            if (!canActive)
            {
                return;
            }
            canActive = false;
            var pos = procPoint.position;
            // Sets the barrage centre to posYOffset before points are generated around it.
            pos.y = posYOffset;
            // Points must be filled before the coroutine starts, because the coroutine copies the
            // list immediately.
            GenerateRandomPosition(pos);
            StartCoroutine(SpawnExplosion(pos));
        }
        
        IEnumerator SpawnExplosion(Vector3 position)
        {
            var world = World.DefaultGameObjectInjectionWorld;
            var em    = world.EntityManager;
            var count = 0;
            // A later hit rebuilds the shared point list, so this attack keeps its own copy.
            var spawnPoints = new List<Vector3>(points);

            Vector3 dir = -Vector3.up;
            Quaternion rot = Quaternion.identity;
            Vector3 spawnPosition = position;
            spawnPosition.y = posYOffset;


            // Draws the first wave size here so MoveUpSetup does not draw a new wave, or play the
            // wave sound again, on the first trident.
            count = GetRandomTridentSpawn();
            if (audioBundle != null)
            {
                _soundPlayer.PlayThrottledSFXSound(audioBundle);
            }

            // No valid point was found within the attempt budget, so nothing is spawned.
            if (spawnPoints.Count == 0)
            {
                yield break;
            }
            var time = uptimeInterval;
            for (int ring = 0; ring < tridentAmount; ring++)
            {
                // MoveUp waits uptimeInterval between waves, and MoveUpSetup zeroes the wait
                // inside a wave. MoveDown spreads spawns evenly, so a duration of 2 with 4
                // tridents gives 0.5 s each.
                time = pattern == TridentPattern.MoveUp ? uptimeInterval : duration / tridentAmount;
                // Iterations beyond the number of points reuse the last point. With 5 tridents but
                // 3 points, iterations 3 and 4 both spawn at spawnPoints[2].
                var index = ring > (spawnPoints.Count - 1) ? spawnPoints.Count - 1 : ring;
                var pointPosition = spawnPoints[index];
                if (pattern == TridentPattern.MoveUp)
                {
                    MoveUpSetup(pointPosition, ref count, ref time, ref rot, ref spawnPosition);
                }
                else
                {
                    MoveDownSetUp(dir, pointPosition, ref spawnPosition, ref rot);
                }
                // The trident and casting entities share one projectile component, so they follow
                // the same path.
                ProjectileComponent projectileComponent = CreateProjectileComp(spawnPosition, rot);
                var trident = em.Instantiate(tridentEntity);
                em.SetComponentData(trident, new Translation {Value = spawnPosition });
                em.SetComponentData(trident, new NonUniformScale {Value = new float3(1f,1f,1f) * localScale });
                em.SetComponentData(trident, new Rotation {Value = rot });
                em.SetComponentData(trident, CreateLifeComp(tridentLifetime));
                em.SetComponentData(trident, projectileComponent);
                
                // The casting entity outlives the appear tween by castingLifetimeOffset.
                var castTime = tweenTime + castingLifetimeOffset;
                var entity = em.Instantiate(castingEntity);
                em.SetComponentData(entity, new Translation {Value = spawnPosition});
                em.SetComponentData(entity, new Rotation{ Value = rot});
                em.SetComponentData(entity, CreateLifeComp(castTime));
                em.SetComponentData(entity, projectileComponent);
                var attackComp = CreateAttackComponent();
                em.SetComponentData(entity, attackComp);
                _boxColliderDynamic.UpdateColliderEntity(em, entity, localScale);
                
                _soundPlayer.PlayThrottledSFXSound(tridentProcBundle);

                yield return new WaitForSeconds(time);
            }
        }

        /// <summary>
        /// Rejection sampling with a 50-attempt budget, so fewer than tridentAmount points can
        /// result. Candidates outside the level layout, or too close to an accepted point, are
        /// dropped.
        /// </summary>
        void GenerateRandomPosition(Vector3 position)
        {
            points.Clear();
            var attemp = 50;
            while (points.Count < tridentAmount)
            {
                attemp--;
                if (attemp <= 0)
                {
                    break;
                }

                var point = RandomPointOnCircle(position);
                var groundPoint = point;
                groundPoint.y = 0;
                if (!_levelLayoutProvider.IsWithinLevelLayout(groundPoint))
                {
                    continue;
                }

                var add                           = true;
                foreach (var existingPoint in points)
                {
                    var distance = Vector3.Distance(existingPoint, point);
                    // The minimum spacing scales with size: mindictNearby 1 with localScale 3 and
                    // defaultScale 2 requires 1.5 units between points.
                    if (distance < mindictNearby * (localScale / defaultScale))
                    {
                        add = false;
                        break;
                    }
                }

                if (add)
                {
                    points.Add(point);
                }
            }
        }

        /// <summary>
        /// Taking the square root of the uniform sample spreads points evenly over the disc's area
        /// instead of bunching them at the centre. The maximum radius grows with the count: 6
        /// tridents, tridentPerOneRadius 2 and scale ratio 1 give 3. The returned point is always
        /// at height 0.
        /// </summary>
        Vector3 RandomPointOnCircle(Vector3 position)
        {
            float angle  = Random.Range(0f, 2 * Mathf.PI);
            float radius = Mathf.Sqrt(Random.Range(0f, 1f)) * (tridentAmount/ tridentPerOneRadius * localScale / defaultScale);
            float x      = position.x + (radius * Mathf.Cos(angle));
            float z      = position.z + (radius * Mathf.Sin(angle));

            return new Vector3(x, 0, z);
        }

        /// <summary>
        /// The rotation faces down with a random X and Z tilt. Because forward then points
        /// downward, subtracting forward times pinPosY places the spawn pinPosY above the point
        /// along the tilted axis, plus a random height jitter.
        /// </summary>
        void MoveDownSetUp(Vector3 dir, Vector3 position, ref Vector3 spawnPos, ref Quaternion rot)
        {
            Vector3 pos = position;
            pos.y = posYOffset;
            if (configVfx)
            {
                // When configVfx is set, the portal appears only after waitToMovedown.
                StartCoroutine(SpawnPortalVfx(pos));
            }

            var angleX = Random.Range(rotationRandomRange.x, rotationRandomRange.y);
            var angleZ = Random.Range(rotationRandomRange.x, rotationRandomRange.y);
            rot        = Quaternion.LookRotation(Vector3.down) * Quaternion.Euler(angleX, 0, angleZ);
            spawnPos =  position -  rot * Vector3.forward * pinPosY + new Vector3(0, Random.Range(projectileOnGroundHeightJitter.x, projectileOnGroundHeightJitter.y),0);
        }

        /// <summary>
        /// count is the number of tridents left in the current wave. When it reaches zero, a new
        /// wave size is drawn and the wave sound plays again. With a wave of 3, count goes 3 to 2
        /// and 2 to 1 with zero waits, then 1 to 0 keeps uptimeInterval, so three tridents appear
        /// together before a pause.
        /// </summary>
        void MoveUpSetup(Vector3 position, ref int count, ref float time, ref Quaternion rot, ref Vector3 spawnPosition)
        {
            // With randomHeigh set, the height varies between tridentHeigh plus heighJitter.x and
            // tridentHeigh plus heighJitter.y.
            var tridentHeights = randomHeigh ? Random.Range(tridentHeigh + heighJitter.x, tridentHeigh + heighJitter.y) : tridentHeigh;
            if (count <= 0)
            {
                count = GetRandomTridentSpawn();
                if (audioBundle != null)
                {
                    _soundPlayer.PlayThrottledSFXSound(audioBundle);
                }
            }

            count -= 1;
            if (count > 0)
                time = 0;

            Vector3 pos = position;
            var vfx = PoolManager.GetPool(vfxPortal).RetrieveObject(pos, Quaternion.identity, null);
            DelayedPoolManager.Instance.AddToPoolLater(vfx, tridentLifetime);
            ConfigVfx(vfx);
            var angleX = Random.Range(rotationRandomRange.x, rotationRandomRange.y);
            var angleZ = Random.Range(rotationRandomRange.x, rotationRandomRange.y);
            rot        = Quaternion.LookRotation(Vector3.up) * Quaternion.Euler(angleX, 0, angleZ);
            // The trident starts tridentHeights away from the portal along its tilted upward axis.
            spawnPosition = pos + rot * Vector3.forward * tridentHeights;
        }


        IEnumerator SpawnPortalVfx(Vector3 position)
        {
            yield return new WaitForSeconds(waitToMovedown);
            var vfx = PoolManager.GetPool(vfxPortal).RetrieveObject(position, Quaternion.identity, null);
            DelayedPoolManager.Instance.AddToPoolLater(vfx, tridentLifetime);
            ConfigVfx(vfx);
        }

        AttackComponent CreateAttackComponent()
        {
            var weaponStatProvider = weapon.WeaponStatProvider;
            var weaponData         = weapon.WeaponData;
            var instanceWeapon     = weapon.InstancedItem;
            var attackComp = new AttackComponent
            {
                weapon = weaponData.ItemID,
                itemInstanceID = instanceWeapon.InstanceID,
                impactType = ImpactType.Trigger,
                alwayPassthrough = true,
                passthroughCount = 0,
                manually = true,
            };
            // useSecondDamaged switches the strike to the weapon's secondary damage stat.
            var damage = useSecondDamaged
                ? weaponStatProvider.GetWeaponSecondDamage(weaponData, instanceWeapon.Rarity, instanceWeapon)
                : weaponStatProvider.GetWeaponDamage(weaponData, instanceWeapon.Rarity, instanceWeapon);
            attackComp.damage = damage;
            attackComp.force = weaponStatProvider.GetWeaponKnockback(weaponData, instanceWeapon.Rarity);
            attackComp.forceOrigin = weapon.Origin;
            attackComp.critChance =
                weaponStatProvider.GetWeaponCritChance(weaponData, instanceWeapon.Rarity, instanceWeapon);
            attackComp.critModifier =
                weaponStatProvider.GetWeaponCritModifier(weaponData, instanceWeapon.Rarity, instanceWeapon);
            attackComp.multihit = false;
            PostprocessBehaviorAttackComponent(ref attackComp);
            return attackComp;
        }

        ProjectileComponent CreateProjectileComp(Vector3 spawnPosition, Quaternion direction)
        {
            // The travel distance depends on the pattern. MoveDown uses pinPosY plus the scaled
            // underGround value, and MoveUp uses tridentHeigh plus the scaled moveDistance; the
            // target lies that far from the start along the facing direction.
            var moveDown = pinPosY + (underGround  * localScale / defaultScale);
            var moveUp = tridentHeigh + (moveDistance   * localScale / defaultScale);
            var height = pattern == TridentPattern.MoveUp ? moveUp : moveDown;
            ProjectileComponent projectileComponent = new()
            {
                direction = direction * Vector3.forward,
                projectileOrbitType = ProjectileOrbitType.CircularPath,
                startPosition = spawnPosition,
                p2 = new float3(waitToMovedown, tweenBackTime, 0),
                tweenTime = tweenTime,
                appearEase = appearEase,
                targetPosition = (spawnPosition + (direction * Vector3.forward * height))
            };
            
            if (pattern == TridentPattern.MoveDown)
            {
                // MoveDown replaces p2 with the down tween time and travel height, and adds ground
                // locking and vibration settings.
                projectileComponent.p2 = new float3(waitToMovedown, tweendownTime, height);
                projectileComponent.lockAtGroundLevelHandle = true;
                projectileComponent.vibrate = vibrate;
                projectileComponent.p3 = new float3(0, vibrateTime, intensity);
                projectileComponent.speed = speed;
            }

            return projectileComponent;
        }

        LifeTimeComponent CreateLifeComp(float time)
        {
            return new LifeTimeComponent
            {
                lifetime = time,
                totalLifetime = time,
                keepAlive = false
            };
        }

        /// <summary>
        /// MainModule is a struct view onto the particle system, so writes through it apply
        /// directly. The start size scales with localScale relative to defaultScale, and MoveDown
        /// also sets the lifetime to splashTime.
        /// </summary>
        void ConfigVfx(GameObject vfx)
        {
            if (!configVfx)
            {
                return;
            }
            var main = vfx.GetComponent<ParticleSystem>().main;
            var bottomMain = vfx.GetComponent<ParticleSystem>().main;
            bottomMain.startSize = startSize * (localScale/defaultScale);
            if (pattern == TridentPattern.MoveDown)
            {
                main.startLifetime = splashTime;
            }
        }
        
        int GetRandomTridentSpawn()
        {
            // Unity's integer Random.Range excludes its maximum, hence the +1. amountPerWave (2,
            // 4) yields waves of 2 to 4 tridents.
            return UnityEngine.Random.Range(amountPerWave.x, amountPerWave.y + 1);
        }
    }
}
