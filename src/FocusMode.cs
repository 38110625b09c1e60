/*
 * Two focus modes, numbered 0 and 1 in declaration order.
 */
namespace NORDEVEX
{
    public enum FocusMode
    {
        None,
        NearestLastTarget
    }
}
