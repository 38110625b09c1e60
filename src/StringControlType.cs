/*
 * Control kinds: None or Animator.
 */
namespace NORDEVEX
{
    public enum StringControlType
    {
        None,
        Animator
    }
}
