/*
 * Drives a ranged weapon's string through an animator or a spline follower, together with
 * feedbacks. ResetState resets the string and rewinds the spline, SetAttackState fires the attack
 * trigger, alternating Attack and Attack2 when enabled, and SetReadyState plays the ready
 * feedback. The appear tween either runs the spline follower from 0 to 1 and hides it, or is an
 * empty timer lasting appearDuration; no disappear tween is made.
 */
using System.Collections.Concurrent;
using MoreMountains.Feedbacks;
using TrailsFX;
using UnityEngine;
using VContainer;
using Unity.Mathematics;

using Random = System.Random;
using DG.Tweening;
using Dreamteck.Splines;
using Unity.Entities;
using Unity.Physics;
using Unity.Transforms;
namespace NORDEVEX
{
    public class RangedWeaponController : RangedWeaponControllerBase
    {
        protected static readonly int ResetID = Animator.StringToHash("Reset");
        protected static readonly int AttackID = Animator.StringToHash("Attack");
        protected static readonly int Attack_2_ID = Animator.StringToHash("Attack2");
        protected static readonly int PullID = Animator.StringToHash("Pull");
        [SerializeField] private StringControlType stringControlType;
        [SerializeField] private float appearDuration = 0.1f;
        [SerializeField] private bool enableSplineAnimation= false;
        [SerializeField] private SplineFollower splineFollower;
        [SerializeField] private Transform projectileMountingTransform;
        [SerializeField] private Animator stringAnimator;
        [SerializeField] private bool enableAppearDuration = false;
        [SerializeField] protected bool enableAttackFeedback;
        [SerializeField] private bool enableAttack2Trigger = false;
        [SerializeField] private MMFeedbacks feedbackAttack;
        [SerializeField] private MMFeedbacks feedbackAnticipate;
        [SerializeField] private MMFeedbacks feedbackReady;

        /// <summary>
        /// Counts attack triggers fired; odd values select Attack2 when alternation is enabled.
        /// </summary>
        private int counter;
        
        public StringControlType StringControlType => stringControlType;
        public Animator Animator => stringAnimator;
        public override Transform ProjectileMountingTransform => projectileMountingTransform;

        private void Start()
        {
            if (enableSplineAnimation)
            {
                // The spline is rebuilt before SetPercent, so the follower is placed at the start
                // of the current spline.
                splineFollower.spline.RebuildImmediate();
                splineFollower.SetPercent(0);
                splineFollower.gameObject.SetActive(true);
            }
        }

        public override void ResetState()
        {

            // Triggers fire only in Animator control mode and only when an animator is assigned.
            if (stringControlType == StringControlType.Animator && stringAnimator)
            {
                stringAnimator.SetTrigger(ResetID);
            }

            if (enableSplineAnimation)
            {
                splineFollower.spline.RebuildImmediate();
                splineFollower.SetPercent(0);
                splineFollower.gameObject.SetActive(true);
            }

            PlayAnticipateFeedbacks();
        }

        public void Test1()
        {
            GetComponent<SplineComputer>().RebuildImmediate(true, true);
            splineFollower.gameObject.SetActive(true);
            splineFollower.SetPercent(0);
        }
        
        /// <summary>
        /// Reports an override when either branch of CreateAppearTween can return a tween.
        /// </summary>
        public override bool HasAppearOverride => enableSplineAnimation || enableAppearDuration;
        public override bool HasDisappearOverride => enableSplineAnimation;


        public override Tween CreateAppearTween(float duration, Ease easeFunc, Vector3 targetPosition)
        {
            if (enableSplineAnimation)
            {
                // Moves the follower from 0 to 1 over the given duration and ease, then
                // deactivates it; ResetState reactivates it at 0.
                return DOTween.To(() => 0, x => splineFollower.SetPercent(x), 1f, duration).SetEase(easeFunc).OnComplete(
                    () => { splineFollower.gameObject.SetActive(false); });
            }

            if (enableAppearDuration)
            {
                // An empty tween that serves only as a delay of appearDuration, ignoring the
                // duration and ease arguments.
                return DOTween.To(() => 0, x => { }, 1f, appearDuration);
            }

            return null;
        }

        public override Tween CreateDisappearTween(float duration, Ease easeFunc)
        {
            return null;
        }

        public override void SetAttackState()
        {
            if (stringControlType == StringControlType.Animator && stringAnimator)
            {
                var id = AttackID;
                // Counter 0 fires Attack, 1 fires Attack2, 2 fires Attack; the counter advances
                // only in Animator mode.
                if (enableAttack2Trigger && counter % 2==1)
                {
                    id = Attack_2_ID;
                }
                stringAnimator.SetTrigger(id);
                counter++;
            }

            PlayAttackFeedbacks();
        }

      

       
        
        /// <summary>
        /// The attack, anticipate and ready feedbacks are all gated by enableAttackFeedback.
        /// </summary>
        public virtual void PlayAttackFeedbacks()
        {
            if (enableAttackFeedback && feedbackAttack != null)
            {
                feedbackAttack.PlayFeedbacks();
            }
        }
        public virtual void PlayAnticipateFeedbacks()
        {
            if (enableAttackFeedback && feedbackAnticipate != null)
            {
                feedbackAnticipate.PlayFeedbacks();
            }
        }

        public override void SetReadyState()
        {
            if (enableAttackFeedback && feedbackReady != null)
            {
                feedbackReady.PlayFeedbacks();
            }
        }
    }
}
