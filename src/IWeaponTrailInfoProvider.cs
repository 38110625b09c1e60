/*
 * Single-method contract that returns a WeaponTrailInfo on request.
 */
namespace NORDEVEX
{
    public interface IWeaponTrailInfoProvider
    {
        WeaponTrailInfo GetTrailInfo();
    }
}
