/*
 * Ranged weapon controller for continuous fire that cycles through several barrels. Each
 * ResetState call keeps the animator's attack bool on and restarts an inactivity countdown. Update
 * turns the bool off once inactiveDelayTime passes without another call. RotationModifier eases
 * toward 0 while shooting and toward 1 while idle.
 */
using System.Collections.Generic;
using UnityEngine;
namespace NORDEVEX
{
    public class LoopingRangedWeaponController : RangedWeaponController
    {
        [SerializeField]
        private List<Transform> projectileMountingTransforms;
        
        [SerializeField]
        private float inactiveDelayTime = 0.25f;
        
        [SerializeField]
        private float rotationTransitionSpeed = 0.35f;

        private float _inactiveTimer;

        private bool _shooting;

        private int _barrelIndex;
        
        private float _rotationModifier;

        private bool IsShooting => _shooting;

        private float InactiveTimer => _inactiveTimer;

        public override Transform ProjectileMountingTransform
        {
            get
            {
                // The list needs at least one transform; with exactly one, that transform is
                // always returned.
                if (projectileMountingTransforms.Count <= 1)
                {
                    _barrelIndex = 0;
                    return projectileMountingTransforms[_barrelIndex];
                }

                // Every read advances the barrel, so read this once per projectile: with three
                // barrels, successive reads return indices 1, 2, 0, 1.
                _barrelIndex = (_barrelIndex + 1) % projectileMountingTransforms.Count;    
                return projectileMountingTransforms[_barrelIndex];
            }    
        }


        public override void ResetState()
        {
            _inactiveTimer = inactiveDelayTime;
            if (!_shooting)
            {
                _shooting = true;
                Animator.SetBool(AttackID, true);
            }
            Animator.SetTrigger(ResetID);
        }

        public override void SetAttackState()
        {
            Animator.SetTrigger(Attack_2_ID);
        }

        private void Update()
        {
            _inactiveTimer -= Time.deltaTime;
            if (_inactiveTimer <= 0 && _shooting)
            {
                _shooting = false;
                Animator.SetBool(AttackID, false);
            }
        }

        public override bool HasRotationOverride => true;

        public override float RotationModifier
        {
            get
            {
                if (_shooting)
                {
                    // Each read moves the value by rotationTransitionSpeed times deltaTime, so at
                    // the default of 0.35 a full swing between 0 and 1 takes about 2.9 seconds.
                    _rotationModifier = Mathf.Clamp01(_rotationModifier - rotationTransitionSpeed * Time.deltaTime);
                }
                else
                {
                    _rotationModifier = Mathf.Clamp01(_rotationModifier + rotationTransitionSpeed * Time.deltaTime);
                }
                return _rotationModifier;
            }
        }
    }
}
