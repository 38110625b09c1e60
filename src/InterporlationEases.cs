namespace NORDEVEX
{
    public enum InterporlationEases
    {
        Linear,
        InQuad,
        OutQuad,
        InOutQuad,
        OutBack
    }
}
