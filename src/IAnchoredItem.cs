/*
 * Marker interface with no members; held anchors are keyed by it.
 */
namespace NORDEVEX
{
    public interface IAnchoredItem
    {
    }
}
