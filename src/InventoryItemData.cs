using System.Collections.Generic;

namespace NORDEVEX
{
    public static class InventoryItemData
    {
        /// <summary>
        /// The value of stat id for the rarity; a list shorter than the rarity index gives its last
        /// value. False and 0 when the stat or any value is missing.
        /// </summary>
        public static bool GetKeyedTieredValue(this List<TieredStatValue> stats, Rarity rarity, ItemStatID id, out float value)
        {
            value = 0f;
            if (stats == null)
            {
                return false;
            }

            var stat = stats.Find(s => s != null && s.statID == id);
            if (stat?.values == null || stat.values.Count == 0)
            {
                return false;
            }

            value = stat.values[System.Math.Min((int)rarity, stat.values.Count - 1)];
            return true;
        }
    }
}
