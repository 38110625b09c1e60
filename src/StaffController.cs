/*
 * Animates a staff weapon: it plays an optional attack feedback when the attack state is set, and
 * supplies its own appear and disappear tweens that rotate the origin transform about its local X
 * axis. Each tween runs a value from 0 to 1 over the given duration, samples a curve at that
 * value, maps the result into a configured range and adds it to the idle angle.
 */
using DG.Tweening;
using MoreMountains.Feedbacks;
using UnityEngine;

namespace NORDEVEX
{
    public class StaffController : RangedWeaponControllerBase
    {
        [SerializeField]
        private Transform projectileMountingTransform;
        public override Transform ProjectileMountingTransform { get { return projectileMountingTransform; } }

        [SerializeField]
        private Transform originTransform;
        [SerializeField]
        private AnimationCurve rotationAppearCurve;
        /// <summary>
        /// Base angle in degrees about the local X axis; both tweens add their remapped curve
        /// output to it.
        /// </summary>
        [Header("Rotation Configuration")]
        [SerializeField]
        private float idleRotation = -75f;
        [SerializeField]
        private float appearCurveRemapMin;
        [SerializeField]
        private float appearCurveRemapMax = 1f;
        [SerializeField]
        private AnimationCurve rotationDisappearCurve;
        [SerializeField]
        private float disappearCurveRemapMin;
        [SerializeField]
        private float disappearCurveRemapMax = 1f;

        [SerializeField]
        private bool enableAttackFeedback;
        [SerializeField]
        private MMFeedbacks feedbackAttack;

        public override void SetAttackState()
        {
            // Feedback plays only when it is both enabled and assigned; otherwise setting the
            // attack state does nothing here.
            if (enableAttackFeedback && feedbackAttack != null)
            {
                feedbackAttack.PlayFeedbacks();
            }
        }

        public override bool HasAppearOverride => true;

        public override bool HasDisappearOverride => true;

        public override Tween CreateAppearTween(float duration, Ease easeFunc, Vector3 targetPosition)
        {
            // Process rotation using 0 to 1 lerp value instead of directly sampling the curve, allowing value remapping
            return DOTween.To(
                () => { return 0f; },
                x =>
                {
                    // The curve is sampled at tween progress x, and its output is mapped unclamped
                    // into the range, so values outside 0 to 1 extrapolate; with min -10, max 30
                    // and a curve value of 0.5, the offset is 10 and the angle -65 degrees.
                    float curveValue = rotationAppearCurve.Evaluate(x);
                    // Remap to specific value range
                    float remappedValue = Mathf.LerpUnclamped(appearCurveRemapMin, appearCurveRemapMax, curveValue);
                    float targetRotation = idleRotation + remappedValue;
                    // Y and Z are written as zero on every update.
                    originTransform.localRotation = Quaternion.Euler(targetRotation, 0, 0);
                },
                1f, duration);
        }

        public override Tween CreateDisappearTween(float duration, Ease easeFunc)
        {
            // Process rotation using 0 to 1 lerp value instead of directly sampling the curve, allowing value remapping
            return DOTween.To(
                () => { return 0f; },
                x =>
                {
                    // Uses its own curve and range, so the disappear motion can differ from the
                    // appear motion.
                    float curveValue = rotationDisappearCurve.Evaluate(x);
                    // Remap to specific value range
                    float remappedValue = Mathf.LerpUnclamped(disappearCurveRemapMin, disappearCurveRemapMax, curveValue);
                    float targetRotation = idleRotation + remappedValue;
                    originTransform.localRotation = Quaternion.Euler(targetRotation, 0, 0);
                },
                1f, duration);
        }
    }
}
