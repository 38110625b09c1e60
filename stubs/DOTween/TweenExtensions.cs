// Stand-in for DOTween (DG.Tweening): only what this project calls.
namespace DG.Tweening
{
    public static class TweenExtensions
    {
        // Nested tweens are controlled by their sequence only, as in DOTween.
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed || t.nested) return;
            if (complete) t.Complete();
            if (!t.killed) t.DoKill();
        }

        public static bool IsComplete(this Tween t)
        {
            return t != null && !t.killed && t.completed;
        }

        public static float Duration(this Tween t, bool includeLoops = true)
        {
            return t.duration;
        }
    }
}
