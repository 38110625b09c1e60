/*
 * Scatter shot bonus options; None is the zero value.
 */
namespace NORDEVEX
{
    public enum ScatterShotBonusMode
    {
        None,
        MoreProjectiles
    }
}
