/*
 * Swaps in a separate set of feedbacks for the final attack of a ranged weapon. While LastAttack
 * is false, each override defers to RangedWeaponController. While it is true, the override plays
 * the matching last-attack MMFeedbacks, but only if enableAttackFeedback is set and that feedback
 * is assigned. In last-attack mode SetReadyState plays the feedback and skips the base ready-state
 * logic, so LastAttack has to be cleared to get that logic back.
 */
using MoreMountains.Feedbacks;
using UnityEngine;
namespace NORDEVEX
{
    public class CrossvolverController : RangedWeaponController
    {
        [SerializeField]
        private MMFeedbacks feedbackLastAttack;

        [SerializeField]
        private MMFeedbacks feedbackLastAnticipate;

        [SerializeField]
        private MMFeedbacks feedbackLastReady;
        public bool LastAttack { get; set; }

        public override void PlayAttackFeedbacks()
        {
            if (!LastAttack)
            {
                base.PlayAttackFeedbacks();
                return;
            }

            if (enableAttackFeedback && feedbackLastAttack != null)
            {
                feedbackLastAttack.PlayFeedbacks();
            }
        }

        public override void PlayAnticipateFeedbacks()
        {
            if (!LastAttack)
            {
                base.PlayAnticipateFeedbacks();
                return;
            }

            if (enableAttackFeedback && feedbackLastAnticipate != null)
            {
                feedbackLastAnticipate.PlayFeedbacks();
            }
        }

        public override void SetReadyState()
        {
            if (!LastAttack)
            {
                base.SetReadyState();
                return;
            }

            if (enableAttackFeedback && feedbackLastReady != null)
            {
                feedbackLastReady.PlayFeedbacks();
            }
        }
    }
}
