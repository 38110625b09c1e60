/*
 * Trail shapes; TrailBehavior exposes one and WeaponTrailInfo carries one.
 */
namespace NORDEVEX
{
    public enum TrailPattern
    {
        Default,
        Slash,
        Thrust
    }
}
