/*
 * Turns piercing hits into delayed explosions that use a separate pierce effect. A Danger
 * status-effect stop event for the same entity replaces the next pending explosion with one at the
 * indicator's position. ProcOnHit queues entries in _delayActions keyed by the proc entity and
 * frame, a coroutine enables queued entries two frames later, and Update counts down enabled
 * entries, runs their actions and removes them. HandleStopIndicator is hooked to
 * StatusEffectSystem in Setup and unhooked in Shutdown, which also drops pending entries and
 * coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Entities;
using UnityEngine;
using Unity.Mathematics;
using Unity.Transforms;

namespace NORDEVEX{
    public class KnightOpenerBehavior : OnImpactBehavior{
        [SerializeField] private ImpactType impactType = ImpactType.ExplosionAttack;
        [SerializeField] private GameObject explosionPiercePrefab;
        [SerializeField] private float delayExplosionPierces = 0.1f;
        [SerializeField] private ShakeType shakeType;
        /// <summary>
        /// Keyed by entity plus the frame of the hit, so there is at most one entry per entity per
        /// frame; entries stay inert until enabled.
        /// </summary>
        private Dictionary<DelayActionKey, DelayActionValue> _delayActions = new();
        private readonly List<DelayActionKey> _keysToRemove = new();
        /// <summary>
        /// Does not call the base, so hits that do not pierce produce nothing here and the base
        /// on-hit explosion is skipped.
        /// </summary>
        public override void ProcOnHit(ProcPoint procPoint){
            if (procPoint.pierce){
                // TryAdd ignores a second pierce on the same entity in the same frame. The lambda
                // calls the overridden HandleExplosion, so it uses explosionPiercePrefab.
                if (debug) Debug.Log("Go here 1: " + Time.frameCount);
                //exlposion when on pierce
                _delayActions.TryAdd(new DelayActionKey(procPoint.enProc, Time.frameCount), 
                    new DelayActionValue(delayExplosionPierces, 
                        () => HandleExplosion(procPoint.position, Vector3.up)));
                // Each pierce starts its own coroutine.
                StartCoroutine(PlaybackExplosion());
            }
        }

        private IEnumerator PlaybackExplosion(){
            //Need wait 2 frame
            yield return null;
            yield return null;
            
            // Enables every queued entry, not only the one from the hit that started this
            // coroutine, so an entry queued a frame later can be enabled after one frame by an
            // earlier coroutine.
            foreach (KeyValuePair<DelayActionKey, DelayActionValue> kv in _delayActions){
                kv.Value.SetEnable();
                if (debug) Debug.Log("Go here 4: " + Time.frameCount);
            }
        }

        public override void Setup(StandardRangedWeapon rangedWeaponBehavior){
            base.Setup(rangedWeaponBehavior);
            
            // Base setup runs first so entityManager and the explosion entity are ready before any
            // indicator event arrives.
            StatusEffectSystem statusEffectSystem = World.DefaultGameObjectInjectionWorld.GetOrCreateSystem<StatusEffectSystem>();

            if (statusEffectSystem != null) statusEffectSystem.OnStopIndicator += HandleStopIndicator;
        }

        /// <summary>
        /// GetExistingSystem only looks the system up for the unsubscribe; clearing and stopping
        /// coroutines discards every pending explosion.
        /// </summary>
        public override void Shutdown(){
            base.Shutdown();
            
            //Unsub event at here
            StatusEffectSystem statusEffectSystem = World.DefaultGameObjectInjectionWorld.GetExistingSystem<StatusEffectSystem>();

            if (statusEffectSystem != null) statusEffectSystem.OnStopIndicator -= HandleStopIndicator;
            
            _delayActions.Clear();
            _keysToRemove.Clear();
            StopAllCoroutines();
        }

        /// <summary>
        /// Only stop events for this weapon's item instance and the Danger status go on.
        /// </summary>
        private void HandleStopIndicator(StatusEffectCommand cmd){
            //Check weapon's item instance ID
            if (rangedWeapon.InstancedItem.InstanceID != cmd.instancedItemID) return;
            if (cmd.statusID != StatusEffectID.Danger) return;
            if (debug) Debug.Log("Go here 2: " + Time.frameCount);
            // Looks for a pierce queued on the previous frame. If found, it becomes due at once
            // and is redirected to the indicator entity's position, but still fires only once
            // enabled. Otherwise a new, already enabled entry fires on the next Update.
            // base.HandleExplosion is a non-virtual call, so these explosions use the base
            // explosionPrefab rather than explosionPiercePrefab.
            var delayActionKey = new DelayActionKey(cmd.entity, Time.frameCount - 1);
            if (_delayActions.TryGetValue(delayActionKey, out DelayActionValue existingAction)){
                existingAction.remainingTime = -1f;
                existingAction.action = () =>{
                    var position = entityManager.GetComponentData<Translation>(cmd.indicatorEntity);
                    base.HandleExplosion(position.Value, Vector3.up);
                };
            }
            else{
                //Create a new delay action and mark it as enabled
                var delayActionValue = new DelayActionValue(-1f, () =>{
                    var position = entityManager.GetComponentData<Translation>(cmd.indicatorEntity);
                    base.HandleExplosion(position.Value, Vector3.up);
                });
                delayActionValue.SetEnable();
                _delayActions.Add(delayActionKey, delayActionValue);
            }
        }

        /// <summary>
        /// Unlike the base, uses the secondary damage without damageExplosionScale, the serialized
        /// impactType, no forced passthrough, up to 10000 passthroughs and single hits.
        /// </summary>
        protected override void CreatAttackComponent(InventoryWeaponData weaponData,
            IWeaponStatProvider statProvider,
            InstancedItem instancedItem,
            Vector3 spawnPos,
            out AttackComponent attackComponent){
            attackComponent = new AttackComponent{
                weapon = weaponData.ItemID,
                itemInstanceID = instancedItem.InstanceID,
                impactType = impactType,
                shakeType = shakeType,
                alwayPassthrough = false,
                passthroughCount = 10000,
                manually = true,
                damage = statProvider.GetWeaponSecondDamage(weaponData, instancedItem.Rarity, instancedItem),
                force = statProvider.GetWeaponKnockback(weaponData, instancedItem.Rarity),
                forceOrigin = spawnPos.ToPinnedY(),
                critChance = statProvider.GetWeaponCritChance(weaponData, instancedItem.Rarity, instancedItem),
                critModifier = statProvider.GetWeaponCritModifier(weaponData, instancedItem.Rarity, instancedItem),
                multihit = false,
                hasProc = false
            };
            PostprocessBehaviorAttackComponent(ref attackComponent);
        }

        /// <summary>
        /// Replaces the base version entirely, so the base changeImpactOnLastHit and secondImpact
        /// settings are not applied here.
        /// </summary>
        public override void PostProcessAttackComponent(ref AttackComponent attackComponent){
            attackComponent.changeLogicPassthrough = true;
        }

        /// <summary>
        /// Same sequence as the base, but the effect comes from explosionPiercePrefab.
        /// </summary>
        protected override void HandleExplosion(Vector3 position, Vector3 direction){
            if (debug) Debug.Log("KnightOpener is exploded", gameObject);
            SpawnExplosionEntity(position, useFxDirection ? direction : Vector3.up, out var aoeRadius);
            SpawnExplosionFX(explosionPiercePrefab, position,direction, aoeRadius);
            PlayExplosionSFX();
        }
        
        /// <summary>
        /// Actions run inside the foreach, but removal waits for the second loop because removing
        /// from a Dictionary while enumerating it throws. Example: a 0.1 second delay at 60 frames
        /// per second fires about six Updates after the entry is enabled.
        /// </summary>
        private void Update(){
            _keysToRemove.Clear();
            foreach (var (key, value) in _delayActions){
                if(!value.Enable) continue;
                value.remainingTime -= Time.deltaTime;
                if (!(value.remainingTime <= 0f)) continue;
                value.action?.Invoke();
                if (_keysToRemove.Contains(key)) continue;
                _keysToRemove.Add(key);
            }

            // Walking backward with RemoveAt leaves _keysToRemove empty.
            for (int i = _keysToRemove.Count - 1; i >= 0; i--){
                _delayActions.Remove(_keysToRemove[i]);
                _keysToRemove.RemoveAt(i);
            }
        }
    }
}
