// Stand-in for DOTween (DG.Tweening): only what this project calls.
using System.Collections.Generic;
using DG.Tweening.Core;

namespace DG.Tweening
{
    /// <summary>Creates tweens and plays every independent one once per host frame.</summary>
    public class DOTween
    {
        private static readonly List<Tween> _tweens = new List<Tween>();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float start = 0f;
            return Add(new Tweener(duration, () => start = getter(), e => setter(start + (endValue - start) * e), null));
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        public static int KillAll(bool complete = false)
        {
            var all = _tweens.ToArray();
            foreach (var t in all)
            {
                if (t.killed) continue;
                if (complete) t.Complete();
                t.DoKill();
            }
            _tweens.Clear();
            return all.Length;
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            _tweens.Add(tween);
            return tween;
        }

        internal static void Remove(Tween tween)
        {
            _tweens.Remove(tween);
        }

        // Called by the host once per frame. Tweens created during this call start on the next one.
        internal static void HostUpdate(float deltaTime)
        {
            // Here the host must call this each frame; real DOTween advances its tweens from its
            // own update component without such a call.
            foreach (var t in _tweens.ToArray())
            {
                if (t.killed || t.nested || t.completed) continue;
                if (t.TargetDestroyed)
                {
                    t.DoKill();
                    continue;
                }
                t.Goto(t.position + deltaTime * t.timeScale, true);
                if (t.completed && t.autoKill && !t.killed) t.DoKill();
            }
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}
