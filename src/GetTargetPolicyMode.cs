/*
 * Two target policies, numbered 0 and 1 in declaration order.
 */
namespace NORDEVEX
{
    public enum GetTargetPolicyMode
    {
        Default,
        PrioritySpotFirst
    }
}
