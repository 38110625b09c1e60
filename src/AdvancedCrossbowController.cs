/*
 * Drives a crossbow's string animator, feedbacks and reload sound. Setup stores the weapon and
 * reads its attack speed through the shared container's stat provider. ResetState later uses that
 * speed to scale the animator's Multiplier parameter, so Setup must run before ResetState. The
 * disappear tween acts as the reload: it fires Reload and the reload sound when it starts, plays
 * the ready feedback once past a normalized threshold, and returns to Idle when it completes.
 * SetAttackState fires Attack and the attack feedback.
 */
using System;
using System.Linq;
using MoreMountains.Feedbacks;
using UnityEngine;
using VContainer;
using DG.Tweening;
using Random = UnityEngine.Random;

namespace NORDEVEX
{
    public class AdvancedCrossbowController : RangedWeaponControllerBase
    {
         /// <summary>
         /// Animator parameter hashes are computed once per type so triggers are set by integer ID.
         /// </summary>
         static int Multiplier = Animator.StringToHash("Multiplier");
        static int Attack = Animator.StringToHash("Attack");
        static int Reload = Animator.StringToHash("Reload");
        static int Idle = Animator.StringToHash("Idle");
        
        /// <summary>
        /// Both values are in seconds: the reload value sets the length of the disappear tween, and
        /// the total is divided by attack speed in ResetState.
        /// </summary>
        [SerializeField] private float defaultReloadAnimationDuration = 0.967f;
        [SerializeField] private float defaultTotalAnimationDuration = 1.6f;
        [SerializeField] private Animator stringAnimator;
        [SerializeField] private Transform projectileMountingTransform;
        [SerializeField] private bool enableShowProjectile;
        /// <summary>
        /// Fraction of the reload tween, from 0 to 1, after which the ready feedback plays.
        /// </summary>
        [SerializeField, Range(0,1.0f)] private float timeNormalizeShowProjectile=0.5f;

        [SerializeField] private bool enableAttackFeedback;
        [SerializeField] private MMFeedbacks feedbackAttack;
        [SerializeField] private MMFeedbacks feedbackReset;
        [SerializeField] private MMFeedbacks feedbackReady;
        [SerializeField] private bool enableReloadSfx;
        [SerializeField] private AudioBundle reloadAudioBundle;
        
        private IWeaponStatProvider _statProvider;
        private ISoundPlayer _soundPlayer;
        
        private float attackSpeed;

        public override bool HasAppearOverride => true;
        public override bool HasDisappearOverride => true;
        public override Transform ProjectileMountingTransform => projectileMountingTransform;

        public override void Setup(StandardRangedWeapon standardRangedWeapon)
        {
            base.Setup(standardRangedWeapon);
            _statProvider = CoreLifetimeScope.SharedContainer.Resolve<IWeaponStatProvider>();
            _soundPlayer = CoreLifetimeScope.SharedContainer.Resolve<ISoundPlayer>();
            // Attack speed is read only here, so ResetState uses the speed as it stood at Setup.
            attackSpeed = _statProvider.GetWeaponAttackSpeed(_rangedWeapon.WeaponData,_rangedWeapon.InstancedItem.Rarity,_rangedWeapon.InstancedItem);
        }

        public override Tween CreateAppearTween(float duration, Ease easeFunc, Vector3 targetPosition)
        {
            // No appear tween is produced, though HasAppearOverride still reports true.
            return null;
        }

        public override Tween CreateDisappearTween(float duration, Ease easeFunc)
        {
            // Captured by the setter lambda, so the ready feedback fires at most once for each
            // tween created.
            bool showArrow = false;
            // Tweens from 0 to 1 over defaultReloadAnimationDuration, and the duration and
            // easeFunc arguments are not used; with 0.967 s and a threshold of 0.5, the ready
            // feedback fires about 0.48 s in.
            return DOTween.To(() => 0, x =>
            {
                if (enableShowProjectile && !showArrow && x > timeNormalizeShowProjectile)
                {
                    showArrow = true;
                    
                    if (enableAttackFeedback && feedbackReady != null)
                    {
                        feedbackReady.PlayFeedbacks();
                    }
                }
            }, 1.0f, defaultReloadAnimationDuration).OnStart(() =>
            {
                if (stringAnimator)
                {
                    stringAnimator.SetTrigger(Reload);
                    // The reload sound sits inside the animator check, so it plays only when a
                    // string animator is assigned.
                    if (enableReloadSfx && reloadAudioBundle && _soundPlayer!=null)
                    {
                         _soundPlayer.PlayThrottledSFXSound(reloadAudioBundle);
                    }
                }
            }).OnComplete(() =>
            {
                if (stringAnimator)
                {
                    stringAnimator.SetTrigger(Idle);
                }
            });
        }

        public override void SetAttackState()
        {
            if (stringAnimator)
            {
                stringAnimator.SetTrigger(Attack);
            }

            PlayAttackFeedbacks();
        }

        public override void ResetState()
        {
            if (stringAnimator)
            {
                // Playback speed is total duration over attack speed, never below 1, times the
                // shot type's sequence multiplier when enabled: 1.6 / 0.8 = 2.0, while 1.6 / 2.0 =
                // 0.8 is raised to 1.
                stringAnimator.SetFloat(Multiplier,
                    Mathf.Max(1.0f, defaultTotalAnimationDuration / attackSpeed)*(_rangedWeapon.WeaponShotType.useSequenceTimeScaleMultiplier ? _rangedWeapon.WeaponShotType.sequenceTimeScaleMultiplier : 1));
            }
            PlayAnticipateFeedbacks();
        }
        
        /// <summary>
        /// The attack, reset and ready feedbacks are all gated by the same enableAttackFeedback
        /// flag.
        /// </summary>
        private void PlayAttackFeedbacks()
        {
            if (enableAttackFeedback && feedbackAttack != null)
            {
                feedbackAttack.PlayFeedbacks();
            }
        }
        private void PlayAnticipateFeedbacks()
        {
            if (enableAttackFeedback && feedbackReset != null)
            {
                feedbackReset.PlayFeedbacks();
            }
        }
    }
}
