/*
 * Two-state readiness passed to ItemPlayStatusChanged; NOT_READY is the default.
 */
namespace NORDEVEX
{
    public enum ItemPlayStatus
    {
        NOT_READY,
        READY
    }
}
