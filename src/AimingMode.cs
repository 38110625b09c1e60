/*
 * Two aiming modes, numbered 0 and 1 in declaration order.
 */
namespace NORDEVEX
{
    public enum AimingMode
    {
        Nearest,
        PreferNearest
    }
}
