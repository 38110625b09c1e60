/*
 * Serializable scatter-shot settings that hold data only; unlike the types around it, this one is
 * in the WeaponSystem namespace.
 */
using System;
using UnityEngine;

namespace NORDEVEX.WeaponSystem
{
    [Serializable]
    public class ScatterShotConfiguration
    {
        public float arc;
        public bool arcBasedOnAmount;
        public float arcByAmount;
        public bool distributeEvenly;
        public Vector3 angleJitter;
        public ScatterShotBonusMode scatterShotBonusMode;
    }
}
