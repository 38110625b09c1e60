/*
 * Exposes whether the hero is dead; Hero implements it.
 */
namespace NORDEVEX
{
    public interface IHeroSystemStat
    {
        bool IsHeroDead { get; }
    }
}
