using System;

namespace NORDEVEX
{
    /// <summary>
    /// A power-up whose value a resolver works out from the items involved.
    /// </summary>
    [Serializable]
    public class DynamicPowerUpResolverBase
    {
        public DynamicPowerUpResolver dynamicPowerUpResolver;
        public InstancedItem affectedInstancedItem;
        public InstancedItem sourceInstancedItem;
    }
}
