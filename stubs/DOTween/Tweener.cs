// Stand-in for DOTween (DG.Tweening): only what this project calls.
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    /// <summary>A tween that animates one value: reads its start value when it starts, then applies the eased value.</summary>
    public class Tweener : Tween
    {
        private readonly Action _startup;
        private readonly Action<float> _apply;
        private readonly Object _target;

        internal Tweener(float duration, Action startup, Action<float> apply, Object target)
        {
            this.duration = Math.Max(0f, duration);
            easeType = Ease.OutQuad;
            _startup = startup;
            _apply = apply;
            _target = target;
        }

        // Safe mode: a tween whose Unity target was destroyed stops touching it.
        internal override bool TargetDestroyed => (object)_target != null && !_target;

        internal override void Startup()
        {
            if (TargetDestroyed) return;
            try { _startup(); }
            catch (Exception e) { Debug.LogError("DOTween getter error: " + e.GetType().Name + ": " + e.Message); }
        }

        internal override void Render(float pos, bool callbacks)
        {
            if (TargetDestroyed) return;
            float eased = pos >= duration ? 1f : EaseCurves.Evaluate(easeType, pos / duration);
            try { _apply(eased); }
            catch (Exception e) { Debug.LogError("DOTween setter error: " + e.GetType().Name + ": " + e.Message); }
        }
    }
}
