/*
 * Status kinds; StatusEffectSystem keys running indicators by entity and this ID.
 */
namespace NORDEVEX
{
    public enum StatusEffectID
    {
        None,
        Burn,
        Bleeding,
        TakeMoreDmg,
        TakeLessDmg,
        Corroded,
        Stun,
        Danger
    }
}
