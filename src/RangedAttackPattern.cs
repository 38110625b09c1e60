/*
 * Ranged firing patterns; NormalShot is the zero and default value.
 */
namespace NORDEVEX
{
    public enum RangedAttackPattern
    {
        NormalShot,
        BurstShot,
        Thrown
    }
}
