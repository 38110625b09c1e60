using System;

namespace NORDEVEX
{
    /// <summary>
    /// Impact that replaces a plain one on items that carry itemTag.
    /// </summary>
    [Serializable]
    public struct DynamicSecondaryDamageData
    {
        public ImpactType impactType;
        public ItemTag itemTag;
    }
}
