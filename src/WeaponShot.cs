/*
 * Plain serialized data with no logic of its own. Its defaults are neutral: scales of 1, identity
 * offset rotations, a time-scale multiplier of 1, and OutQuad eases with 0.1 timings.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace NORDEVEX.WeaponSystem
{
    /// <summary>
    /// Serialized shot settings of a ranged weapon: pass-through, projectile look and curve, and
    /// the visible weapon's appear/disappear timing.
    /// </summary>
    [Serializable]
    public class WeaponShot
    {
        public enum PassthroughMode
        {
            None,
            Always,
            Counting,
            OnCrit
        }

        public enum ProjectileCurveType
        {
            Default,
            CurveTypeI,
            CurveTypeII
        }

        public PassthroughMode passthroughMode;
        public int passthroughCount = 1;

        public ImpactType projectileImpactType;
        public ProjectileOrbitType projectileOrbitType;
        public ProjectileCurveType projectileCurveType;
        public float projectileScale = 1f;
        public float projectileScaleForwardDistance;
        /// <summary>
        /// Defaults to Quaternion.identity, since an all-zero Quaternion, the struct default, is
        /// not a valid rotation.
        /// </summary>
        public Quaternion projectileOffsetRotate = Quaternion.identity;

        public Quaternion weaponOffsetRotate = Quaternion.identity;
        public Vector3 jitterWeaponRotateRandomAxis;
        public float weaponScale = 1f;
        public float weaponScaleForwardDistance;
        public float weaponOffsetY;
        public float weaponAppearSpeed = 0.1f;
        public Ease weaponAppearEase = Ease.OutQuad;
        public float weaponAppearDuration = 0.1f;
        public float weaponDisappearSpeed = 0.1f;
        public Ease weaponDisappearEase = Ease.OutQuad;

        /// <summary>
        /// useSequenceTimeScaleMultiplier and noSequenceTimeScale are separate flags, so both can
        /// be set at once.
        /// </summary>
        public bool useSequenceTimeScaleMultiplier;
        public float sequenceTimeScaleMultiplier = 1f;
        public bool noSequenceTimeScale;

        /// <summary>
        /// These mirror SpinningComponent's fixedSpinAxis and speed plus an on switch;
        /// WeaponThrownConfiguration repeats enableSpinning and spinSpeed.
        /// </summary>
        public bool enableSpinning;
        public bool fixedSpinAxis;
        public float spinSpeed;

        // CurveTypeII: random ranges (x to y) and the p2/p3 shaping
        public Vector2 angleOffset;
        public Vector2 angleAxis;
        public Vector2 distanceP2;
        public float rangeDistanceMapping = 1f;
        public float scaleP3Relative_P2_P4 = 0.5f;
        public float p3PosYMultiplier = 1f;
    }
}
