/*
 * Marker interface with no members, so implementers need provide nothing.
 */
namespace NORDEVEX
{
    public interface IWeaponPlayer
    {
    }
}
