/*
 * Three attack phases in declaration order: anticipate, attack, finish.
 */
namespace NORDEVEX
{
    public enum AttackState
    {
        Anticipate,
        Attack,
        Finish
    }
}
