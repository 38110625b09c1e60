/*
 * Base for ranged weapon behaviors: it stores the weapon given to Setup and offers default or
 * empty hooks that subclasses override.
 */
using Unity.Entities;
using UnityEngine;

namespace NORDEVEX{
    public class RangedWeaponBehavior : AttackBehavior{
        protected StandardRangedWeapon rangedWeapon;

        public virtual void Setup(StandardRangedWeapon rangedWeapon){
            this.rangedWeapon = rangedWeapon;
        }

        public virtual bool UseDefaultAimAt(Vector3 position){
            return true;
        }

        public virtual void Shutdown(){
        }

        /// <summary>
        /// Copies weapon-wide extras onto any attack built by a subclass. Setup must have run
        /// first, since rangedWeapon is read here.
        /// </summary>
        public override void PostprocessBehaviorAttackComponent(ref AttackComponent attackComponent){
            attackComponent.extraLifeStealOnKill = rangedWeapon.GetExtraLifeStealEnemiesDead();
            attackComponent.chanceGiveItemOnHit = rangedWeapon.GetChanceGiveItemOnHit();
            attackComponent.procData2 = rangedWeapon.GetAdditionProcData();
            attackComponent.killTrack = rangedWeapon.KillTrack;
        }
        
        //These function for trival weapon
        public virtual void SpawnProjectile(Vector3 sourcePosition, Vector3 targetPosition){}

        public virtual void Test(){
           
        }
    }
}
