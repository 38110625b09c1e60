/*
 * Ordered tiers; the int value, 0 to 2, indexes tiered stat lists.
 */
namespace NORDEVEX
{
    public enum Rarity
    {
        Common,
        Uncommon,
        Rare
    }
}
