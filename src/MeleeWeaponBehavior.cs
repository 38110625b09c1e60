/*
 * Base class whose virtual hooks let a derived behaviour change a melee attack's range, timing,
 * position, blender and model transform. Each default passes its input through unchanged, returns
 * false or does nothing, so a subclass overrides only what it needs to change. Setup stores the
 * weapon player that the attack component postprocessing later reads.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace NORDEVEX
{
    /// <summary>
    /// Base of the melee behaviours (the melee twin of RangedWeaponBehavior). Every hook
    /// StandardMeleeWeapon calls has a neutral default here.
    /// </summary>
    public class MeleeWeaponBehavior : AttackBehavior
    {
        /// <summary>
        /// Null until Setup is called.
        /// </summary>
        protected ItemPlayerBase weapon;

        public virtual void Setup(ItemPlayerBase weaponPlayer)
        {
            weapon = weaponPlayer;
        }

        public virtual void Shutdown()
        {
        }

        public virtual bool UseProcBehavior()
        {
            return false;
        }

        public virtual void OnBeginAttack()
        {
        }

        public virtual float CustomWeaponRange(float range)
        {
            return range;
        }

        public virtual void CustomDefaultScale(Vector3 defaultScale)
        {
        }

        public virtual Vector3 HandlePositionAttack(Vector3 position)
        {
            return position;
        }

        public virtual void CustomBlender(ItemTransformBlend blender)
        {
        }

        public virtual float CustomTimingDurationByAttackCount(float duration)
        {
            return duration;
        }

        /// <summary>
        /// The sequence is passed by ref, so an override can replace the sequence instance rather
        /// than only add to it.
        /// </summary>
        public virtual void CustomAttackTrans(ref Sequence sequence, Transform attackTransform, Quaternion rotation,
            Action<float> updateProgress, WeaponTrailInfo trailInfo)
        {
        }

        /// <summary>
        /// The trail info is passed by ref, so an override can update it in place while following
        /// the curve.
        /// </summary>
        public virtual void UpdateWeaponTransOnCurve(float t, Quaternion rotation, ref WeaponTrailInfo trailInfo)
        {
        }

        public virtual bool UseAttackCompFromBehavior()
        {
            return false;
        }

        /// <summary>
        /// Copies the weapon's kill life steal, item-on-hit chance, extra proc data and kill track
        /// onto the attack component. Setup must have run first, or the null weapon throws.
        /// </summary>
        public override void PostprocessBehaviorAttackComponent(ref AttackComponent attackComponent)
        {
            attackComponent.extraLifeStealOnKill = weapon.GetExtraLifeStealEnemiesDead();
            attackComponent.chanceGiveItemOnHit = weapon.GetChanceGiveItemOnHit();
            attackComponent.procData2 = weapon.GetAdditionProcData();
            attackComponent.killTrack = weapon.KillTrack;
        }
    }
}
