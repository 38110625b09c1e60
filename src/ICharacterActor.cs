/*
 * Marker interface with no members, implemented by Hero.
 */
namespace NORDEVEX
{
    public interface ICharacterActor
    {
    }
}
