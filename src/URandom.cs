namespace NORDEVEX
{
    public static class URandom
    {
        /// <summary>A System.Random seeded from UnityEngine.Random, so a seeded run repeats.</summary>
        public static System.Random CreateSeeded()
        {
            return new System.Random(UnityEngine.Random.Range(int.MinValue, int.MaxValue));
        }
    }
}
