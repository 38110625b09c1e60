/*
 * Makes a projectile use the alternate passthrough logic, switch to secondImpact on its last hit
 * and show no trail. When the configuration asks for a preset status-effect proc, it also carries
 * the first preset's chance, duration and value.
 */
using Unity.Mathematics;
using UnityEngine;

namespace NORDEVEX
{
    public class PassthroughOnCritBehavior : RangedWeaponBehavior
    {
        [SerializeField] private ProcConfiguration procConfiguration;
        [SerializeField] private ImpactType secondImpact;
        
        public override void Setup(StandardRangedWeapon rangedWeapon){
            base.Setup(rangedWeapon);
        }

        public override void PostProcessProjectileComponent(ref ProjectileComponent projectileComponent){
            projectileComponent.particleKeepTrail = ProjectileParticleKeepTrail.DontKeepTrail;
        }

        public override void PostProcessAttackComponent(ref AttackComponent attackComponent){
            attackComponent.changeLogicPassthrough = true;
            attackComponent.secondImpact = secondImpact;
            attackComponent.changeImpactOnLastHit = true;
            ProcConfiguration(ref attackComponent);
        }

        /// <summary>
        /// Needs both flags and at least one preset; otherwise hasProc and procData stay as they
        /// were. Only procValues[0] is used, whatever else the list holds.
        /// </summary>
        private void ProcConfiguration(ref AttackComponent attackComponent){
            if (procConfiguration.useStatusEffectProc && procConfiguration.usePresetProcValues &&
                procConfiguration.procValues.Count > 0){
                attackComponent.hasProc = true;
                attackComponent.procData = new ProcData{
                    statusEffectID = procConfiguration.statusEffectID,
                    chance = procConfiguration.procValues[0].chance,
                    duration = procConfiguration.procValues[0].duration,
                    value = procConfiguration.procValues[0].value
                };
            }
        }
    }
}
