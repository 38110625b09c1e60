/*
 * Base for ranged weapon controllers. Its hooks do nothing, its tween factories return null and
 * its flags default to false, no rotation override and a rotation modifier of 1. Setup stores the
 * weapon, so subclasses that override it call base.Setup first.
 */
using DG.Tweening;
using UnityEngine;

namespace NORDEVEX
{
    public class RangedWeaponControllerBase : MonoBehaviour
    {
        protected StandardRangedWeapon _rangedWeapon;
        public virtual Transform ProjectileMountingTransform { get; }

        public virtual void SetAttackState()
        {
            
        }

        public virtual void SetReadyState()
        {
            
        }

        public virtual void ResetState()
        {
            
        }

        /// <summary>
        /// Getter-only auto properties with no setter, so they read false unless overridden.
        /// </summary>
        public virtual bool HasAppearOverride { get; }
        public virtual bool HasDisappearOverride { get; }

        public virtual bool IgnorePersistentAnchor => false;

        public virtual bool HasRotationOverride => false;
        public virtual float RotationModifier => 1.0f;

        public virtual Tween CreateAppearTween(float duration, Ease easeFunc, Vector3 targetPosition)
        {
            return null;
        }
        
        public virtual Tween CreateDisappearTween(float duration, Ease easeFunc)
        {
            return null;
        }
        public virtual void Setup(StandardRangedWeapon standardRangedWeapon)
        {
            _rangedWeapon = standardRangedWeapon;
        }
    }
}
