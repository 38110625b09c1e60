/*
 * Muzzle effect keys that ImpactSpawner matches against its configured list.
 */
namespace NORDEVEX
{
    public enum MuzzleID
    {
        None,
        Arrow,
        Bullet
    }
}
