/*
 * Serializable hero stats: a pierce value and a list of id/value entries. GetStatByID sums every
 * entry whose id matches.
 */
using System;
using System.Collections.Generic;

namespace NORDEVEX
{
    /// <summary>
    /// The hero's stats that weapons read: pierce, and power-up stat values by id.
    /// </summary>
    [Serializable]
    public class CharacterStat
    {
        [Serializable]
        public struct StatValue
        {
            public PowerUpStatID id;
            public float value;
        }

        public float pierce;
        public List<StatValue> stats = new List<StatValue>();

        public float GetStatByID(PowerUpStatID id)
        {
            // A null list or no matching id gives 0. Entries (A, 0.1) and (A, 0.2) give 0.3 for A,
            // so duplicate ids add up.
            var sum = 0f;
            if (stats != null)
            {
                foreach (var stat in stats)
                {
                    if (stat.id == id)
                    {
                        sum += stat.value;
                    }
                }
            }

            return sum;
        }
    }
}
