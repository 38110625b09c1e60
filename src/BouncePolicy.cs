/*
 * Three bounce policies, numbered 0 to 2 in declaration order.
 */
namespace NORDEVEX
{
    public enum BouncePolicy
    {
        Fixed,
        Chance,
        ChanceToChainBounces
    }
}
