/*
 * Clean-up modes stored on ProjectileComponent; Default is the zero value.
 */
namespace NORDEVEX
{
    public enum ProjectileCleanMode
    {
        Default,
        DisableCaculateBaseOnTeleport,
        OnlyDiscardAttackEntity
    }
}
