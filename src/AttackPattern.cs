/*
 * Four attack patterns, numbered 0 to 3 in declaration order.
 */
namespace NORDEVEX
{
    public enum AttackPattern
    {
        Thrust,
        Slash,
        Punch,
        ThrustSlashAlternative
    }
}
