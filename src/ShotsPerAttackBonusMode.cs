/*
 * Choice between applying a shots-per-attack bonus always or by chance.
 */
namespace NORDEVEX
{
    public enum ShotsPerAttackBonusMode
    {
        Always,
        Chance
    }
}
