/*
 * Impact kinds; ProjectileComponent stores one, defaulting to None.
 */
namespace NORDEVEX
{
    public enum ImpactType
    {
        None,
        Normal,
        Projectile,
        Bullet,
        BulletPassthrough,
        Pierce,
        ExplosionAttack,
        Trigger
    }
}
