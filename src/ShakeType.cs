namespace NORDEVEX
{
    public enum ShakeType
    {
        None,
        Light,
        Heavy
    }
}
