// Stand-in for DOTween (DG.Tweening): only what this project calls.
using System.Collections.Generic;

namespace DG.Tweening
{
    /// <summary>A timeline of nested tweens and callbacks, played as one tween (Linear by default).</summary>
    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        private readonly List<Item> _items = new List<Item>();
        internal float lastInsertTime;

        internal Sequence()
        {
            easeType = Ease.Linear;
        }

        internal void Insert(float at, Tween tween, TweenCallback callback)
        {
            if (tween != null)
            {
                tween.nested = true;
                DOTween.Remove(tween);
                duration = System.Math.Max(duration, at + tween.duration);
            }
            lastInsertTime = at;
            // Kept ordered by position; equal positions keep insertion order.
            int i = _items.Count;
            while (i > 0 && _items[i - 1].at > at) i--;
            _items.Insert(i, new Item { at = at, tween = tween, callback = callback });
        }

        internal void AddInterval(float interval)
        {
            lastInsertTime = duration;
            duration += interval;
        }

        internal override void Startup() { }

        internal override void Render(float pos, bool callbacks)
        {
            float time = pos;
            if (easeType != Ease.Linear && duration > 0f)
                time = pos >= duration ? duration : EaseCurves.Evaluate(easeType, pos / duration) * duration;

            // A callback fires at most once and a completed nested tween is never rendered again,
            // so going back on this timeline leaves them as they are, while DOTween renders nested
            // tweens back and fires callbacks again when a Sequence is rewound or restarted.
            for (int i = 0; i < _items.Count; i++)
            {
                if (killed) return;
                var item = _items[i];
                if (time + Epsilon < item.at) continue;
                if (item.tween != null)
                {
                    if (!item.tween.completed) item.tween.Goto(time - item.at, callbacks);
                }
                else if (!item.fired)
                {
                    item.fired = true;
                    if (callbacks) Fire(item.callback);
                }
            }
        }

        internal override void DoKill()
        {
            base.DoKill();
            foreach (var item in _items)
                if (item.tween != null && !item.tween.killed) item.tween.DoKill();
        }
    }
}
