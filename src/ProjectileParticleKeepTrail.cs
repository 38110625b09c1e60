/*
 * Trail choice per projectile; Default is the zero value.
 */
namespace NORDEVEX
{
    public enum ProjectileParticleKeepTrail
    {
        Default,
        KeepTrail,
        DontKeepTrail
    }
}
