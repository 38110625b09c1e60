/*
 * Interpolates a transform between two captured poses, position by Lerp and rotation by Slerp,
 * either directly or through DOTween tweens. Rebuild must run first: it snapshots the target's
 * current pose as the attack pose and the slot's current pose. ApplyWeight, or a tween from one of
 * the DoBlend methods, then writes the blended pose each time it is called. Without a slot,
 * nothing is ever written.
 */
using DG.Tweening;
using UnityEngine;

namespace NORDEVEX
{
    /// <summary>
    /// Blends a transform between its attack pose (weight 0) and a mounting slot pose (weight 1).
    /// With UpdateTarget, a move made by someone else since the last ApplyWeight becomes the new
    /// attack pose.
    /// </summary>
    public class ItemTransformBlend
    {
        private readonly Transform _target;
        private readonly Transform _slot;
        /// <summary>
        /// The _applied values hold the pose last written by Apply, so that a later call can tell
        /// whether something else has moved the target since then.
        /// </summary>
        private Vector3 _attackPosition, _slotPosition, _appliedPosition;
        private Quaternion _attackRotation, _slotRotation, _appliedRotation;
        private bool _applied;

        public bool UpdateTarget { get; set; }

        public ItemTransformBlend(Transform target, Transform slot)
        {
            _target = target;
            _slot = slot;
        }

        public ItemTransformBlend(MeleeWeaponController controller, Transform slot) : this(controller.ModelTransform, slot)
        {
        }

        public void Rebuild()
        {
            // Overwrites any pose adopted through UpdateTarget and clears _applied, so the next
            // Apply does not compare against a stale written pose.
            _attackPosition = _target.position;
            _attackRotation = _target.rotation;
            if (_slot)
            {
                _slotPosition = _slot.position;
                _slotRotation = _slot.rotation;
            }
            // Without this reset, a move made before Rebuild could be taken as an outside move on
            // the first Apply.
            _applied = false;
        }

        public void ApplyWeight(float weight)
        {
            Apply(weight, weight);
        }

        public Tween DoBlendWeight(float from, float to, float duration)
        {
            // The captured local backs the tween's getter and setter and starts at from; each
            // tween owns its own copy.
            var weight = from;
            return DOTween.To(() => weight, x =>
            {
                weight = x;
                ApplyWeight(x);
            }, to, duration);
        }

        /// <summary>Like DoBlendWeight, but the rotation follows the position weight squared, so it turns later.</summary>
        public Tween DoBlendWeightLateRotation(float from, float to, float duration)
        {
            var weight = from;
            return DOTween.To(() => weight, x =>
            {
                weight = x;
                // Worked example: from 0 to 1, at x = 0.5 the progress is 0.5 and the rotation
                // weight is 0.25. Equal ends would divide by zero, so progress is forced to 1.
                var progress = Mathf.Approximately(to, from) ? 1f : (x - from) / (to - from);
                Apply(x, from + (to - from) * progress * progress);
            }, to, duration);
        }

        private void Apply(float positionWeight, float rotationWeight)
        {
            if (!_slot)
            {
                return;
            }
            // If the target was moved after the last write, its new position or rotation replaces
            // the attack pose, and the blend continues from there. Unity's != on Vector3 and
            // Quaternion is approximate, so tiny drifts are ignored.
            if (UpdateTarget && _applied)
            {
                if (_target.position != _appliedPosition)
                {
                    _attackPosition = _target.position;
                }
                if (_target.rotation != _appliedRotation)
                {
                    _attackRotation = _target.rotation;
                }
            }
            _target.position = Vector3.Lerp(_attackPosition, _slotPosition, positionWeight);
            _target.rotation = Quaternion.Slerp(_attackRotation, _slotRotation, rotationWeight);
            _appliedPosition = _target.position;
            _appliedRotation = _target.rotation;
            _applied = true;
        }
    }
}
