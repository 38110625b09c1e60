// Stand-in for the Unity engine (UnityEngine): only what this project calls.
namespace UnityEngine
{
    // Editor drawing: nothing is drawn.
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
