/*
 * Serializable emission settings: an intensity and an HDR emission color.
 */
using System;
using UnityEngine;

namespace NORDEVEX
{
    [Serializable]
    public class ItemEmissionConfiguration
    {
        public float intensity;

        [ColorUsage(true, true)]
        public Color emissionColor;
    }
}
