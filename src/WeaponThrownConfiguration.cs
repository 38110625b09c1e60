/*
 * A smaller set of the thrown-weapon fields found in WeaponShot, with the same defaults of scale 1
 * and identity rotation.
 */
using System;
using UnityEngine;

namespace NORDEVEX.WeaponSystem
{
    [Serializable]
    public class WeaponThrownConfiguration
    {
        public ProjectileOrbitType projectileOrbitType;
        public float weaponScale = 1f;
        public float weaponScaleForwardDistance;
        public Quaternion weaponOffsetRotate = Quaternion.identity;
        public bool enableSpinning;
        public float spinSpeed;
    }
}
