/*
 * Serializable bounce settings: policy, weapon-data bounces, intrinsic count, damage reduction.
 */
using System;

namespace NORDEVEX.WeaponSystem
{
    [Serializable]
    public class BounceConfiguration
    {
        public BouncePolicy bouncePolicy;
        public bool useWeaponDataBounces;
        public int intrinsicBounces;
        public float damageReduction;
    }
}
