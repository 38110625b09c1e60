/*
 * Easing choices; Linear is the only member and the default.
 */
namespace NORDEVEX
{
    public enum InterporlationEases
    {
        Linear
    }
}
