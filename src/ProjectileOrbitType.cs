/*
 * Path-shape choices stored per projectile; Straight is the default.
 */
namespace NORDEVEX
{
    public enum ProjectileOrbitType
    {
        Straight,
        CurveObject,
        Boomerang,
        CircularPath
    }
}
