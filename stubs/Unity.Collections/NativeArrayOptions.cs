// Stand-in for Unity.Collections (com.unity.collections): only what this project calls.
namespace Unity.Collections
{
    public enum NativeArrayOptions
    {
        UninitializedMemory = 0,
        ClearMemory = 1,
    }
}
