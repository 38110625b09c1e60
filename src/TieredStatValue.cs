using System;
using System.Collections.Generic;

namespace NORDEVEX
{
    /// <summary>
    /// One stat of an item with a value per rarity, indexed by (int)Rarity.
    /// </summary>
    [Serializable]
    public class TieredStatValue
    {
        public ItemStatID statID;
        public List<float> values = new List<float>();
    }
}
