/*
 * Serializable homing settings: rotate speed, delay, search radius, and a search count of 5 by
 * default.
 */
using System;

namespace NORDEVEX.WeaponSystem
{
    [Serializable]
    public class HomingConfiguration
    {
        public float speedHomingRotate;
        public float delayHoming;
        public float minRadiusFindingNewEnemy;
        public int countFindingNewEnemies = 5;
    }
}
