/*
 * Holds tuning values only, with no logic. Anticipate and attack each pair an Ease with an
 * AnimationCurve and a MovementInfoMode naming which of the two applies, while disappear and blend
 * use EffectType instead.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace NORDEVEX
{
    /// <summary>
    /// Durations, eases and curves of a melee attack: anticipate, attack, disappear, and the blend
    /// out of the mounting slot.
    /// </summary>
    [Serializable]
    public class TimingProfile
    {
        public enum MovementInfoMode
        {
            Ease,
            Curve
        }

        public enum EffectType
        {
            None,
            Dissolve,
            ScaleDissolve,
            BlendBack
        }

        /// <summary>
        /// Speed fields default to 0.1, except attackSpeed at 0.2, all with OutQuad;
        /// anticipateStart and anticipateDistance default to 0.
        /// </summary>
        public float appearSpeed = 0.1f;
        public Ease appearEase = Ease.OutQuad;
        public bool hasAppearFadeTime;
        public float appearFadeSpeed;

        public float anticipateStart;
        public float anticipateDistance;
        public float anticipateSpeed = 0.1f;
        public Ease anticipateEase = Ease.OutQuad;
        public MovementInfoMode anticipateMode;
        public AnimationCurve anticipateCurve;

        public float attackSpeed = 0.2f;
        public Ease attackEase = Ease.OutQuad;
        public MovementInfoMode attackMode;
        public AnimationCurve attackCurve;

        public float disappearSpeed = 0.1f;
        public Ease disappearEase = Ease.OutQuad;
        public EffectType disappearType;

        public EffectType blendMode;
        public AnimationCurve blendCurve;
    }
}
