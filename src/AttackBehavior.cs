/*
 * Lets a MonoBehaviour subclass describe custom attack behaviour through virtual hooks, and
 * records which AttackBehaviorID values it implements. On Awake, ScanBehaviors uses reflection to
 * look for a method on the concrete runtime type whose name equals each enum value's name. Every
 * match is stored, and IsBehaviorDefined answers from that list. The other virtual methods are
 * extension points whose base versions do nothing or return fixed defaults.
 */
using System.Collections.Generic;
using System.Reflection;
using DG.Tweening;
using Unity.Entities;
using UnityEngine;
namespace NORDEVEX
{
    public class AttackBehavior : MonoBehaviour
    {
        protected List<AttackBehaviorID> _definedBehaviors = new ();
        /// <summary>
        /// Subclasses that override Awake must call base.Awake, or the list stays empty and
        /// IsBehaviorDefined returns false for every ID.
        /// </summary>
        protected virtual void Awake()
        {
            ScanBehaviors();
        }
        public bool IsBehaviorDefined(AttackBehaviorID behaviorID)
        {
            return _definedBehaviors.Contains(behaviorID);
        }
        private void ScanBehaviors ()
        {
            // The null-coalescing assignment and Clear make a rescan start from an empty list.
            _definedBehaviors ??= new List<AttackBehaviorID>();
            _definedBehaviors.Clear();
            if (System.Enum.GetValues(typeof(AttackBehaviorID)) is not AttackBehaviorID[] values)
            {
                Debug.LogError("Casting Error.");
                return;
            }
            foreach (var value in values)
            {
                // DeclaredOnly limits the search to methods declared on the runtime subclass
                // itself, so a matching method inherited from an intermediate class is not found;
                // two overloads sharing the name make GetMethod throw AmbiguousMatchException.
                MethodInfo definedBehavior = GetType().GetMethod(value.ToString(),BindingFlags.Instance |
                        BindingFlags.Public |
                        BindingFlags.NonPublic |
                        BindingFlags.DeclaredOnly);
                if (definedBehavior != null)
                {
                    _definedBehaviors.Add(value);
                }
            }
        }
        public virtual void AttackTrigger(AttackTrigger trigger, AttackTriggerData triggerData)
        {
        }

        public virtual void PostProcessAttackComponent(ref AttackComponent attackComponent)
        {
        }
        public virtual void PostprocessBehaviorAttackComponent(ref AttackComponent attackComponent)
        {
        }
        public virtual void PostProcessProjectileComponent(ref ProjectileComponent projectileComponent)
        {
        }
        public virtual void ProcOnCrit(ProcPoint procPoint)
        {
        }

        public virtual void ProcOnHit(ProcPoint procPoint)
        {
        }

        public virtual bool CanActivate()
        {
            return true;
        }
        //Virtual Methods. Client may or may not override these:
        public virtual float CustomCooldown()
        {
            return 0f;
        }
        public virtual void CustomRotation(Transform weaponTransform, Quaternion rot)
        {
        }
        public virtual bool UpdateLiveAimTarget()
        {
            return true;
        }
        public virtual bool FreeUpdateAnchorOnAction()
        {
            return true;
        }
        public virtual float CustomAnchoringSpeedSimulation(float magnitudeToAnchor)
        {
            // The default ignores magnitudeToAnchor and always returns 12.
            return 12f;
        }
        public virtual void SetTrackingEntity(Entity trackingEntity)
        {
        }
        public virtual void SetTrackingSequence(Sequence trackingSequence, float timingDuration)
        {
        }
        public virtual float CustomActionTimerScale()
        {
            return 1f;
        }
        public virtual void PlayCustomAttackSound(ISoundPlayer soundPlayer)
        {
        }
        public virtual Entity CustomProjectileEntity()
        {
            return Entity.Null;
        }

        public virtual float CustomFocusNearestPlayerChance()
        {
            return 0f;
        }
    }
}
