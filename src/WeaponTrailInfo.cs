/*
 * The pose TrailBehavior copies to its trail; a scale at or below zero is not applied.
 */
using UnityEngine;

namespace NORDEVEX
{
    public class WeaponTrailInfo
    {
        public Vector3 position;
        public Vector3 direction;
        public Quaternion rotation = Quaternion.identity;
        public TrailPattern pattern;
        public float scale = 1f;
    }
}
