/*
 * Update modes that TrailBehavior exposes through its UpdateMode property.
 */
namespace NORDEVEX
{
    public enum TrailUpdateMode
    {
        AttackAnimationTween,
        AttackAnimationCurve
    }
}
