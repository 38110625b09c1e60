/*
 * Shake kinds; None is the sole member and the default.
 */
namespace NORDEVEX
{
    public enum ShakeType
    {
        None
    }
}
