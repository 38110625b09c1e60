/*
 * Status parameters: None, or the single Stunned parameter.
 */
namespace NORDEVEX
{
    public enum StatusParameterType
    {
        None,
        Stunned
    }
}
