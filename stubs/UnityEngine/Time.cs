// Stand-in for the Unity engine (UnityEngine): only what this project calls.
namespace UnityEngine
{
    // Advanced by the Host once per frame.
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }
}
