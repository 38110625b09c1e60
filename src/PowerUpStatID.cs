/*
 * Power-up stat identifiers; None is the zero value and the default for fields of this type.
 */
namespace NORDEVEX
{
    public enum PowerUpStatID
    {
        None,
        DAMAGE_BONUS,
        ATTACK_SPEED_BONUS,
        RANGE_BONUS,
        CRIT_CHANCE_BONUS,
        DAMAGE_OVER_TIME_BONUS,
        APPLY_KILL_MORE_EFFECT_BONUS,
        APPLY_LAMB_DEBUFF_ON_HIT_INCREASE,
        GOLD_ON_HIT_APPLY_RATE
    }
}
