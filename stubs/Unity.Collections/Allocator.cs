// Stand-in for Unity.Collections (com.unity.collections): only what this project calls.
namespace Unity.Collections
{
    public enum Allocator
    {
        Invalid = 0,
        None = 1,
        Temp = 2,
        Persistent = 4,
    }
}
