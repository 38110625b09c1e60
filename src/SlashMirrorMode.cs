/*
 * Slash mirroring options; None is the zero value and the default.
 */
namespace NORDEVEX
{
    public enum SlashMirrorMode
    {
        None,
        Alternative,
        Random
    }
}
