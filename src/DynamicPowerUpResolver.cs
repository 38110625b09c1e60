using System.Collections.Generic;
using UnityEngine;

namespace NORDEVEX
{
    /// <summary>
    /// A power-up stat with a value per rarity (indexed by (int)Rarity, the last value for higher
    /// rarities).
    /// </summary>
    public class DynamicPowerUpResolver : ScriptableObject
    {
        public PowerUpStatID powerupStatID;
        public List<float> values = new List<float>();

        public float Resolve(InstancedItem item)
        {
            if (values == null || values.Count == 0)
            {
                return 0f;
            }

            return values[Mathf.Min((int)item.Rarity, values.Count - 1)];
        }

        public float Resolve(InstancedItem affectedItem, InstancedItem sourceItem)
        {
            return Resolve(sourceItem);
        }
    }
}
