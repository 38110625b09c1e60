// Stand-in for DOTween (DG.Tweening): only what this project calls.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>A Tweener or a Sequence. Positions are in the tween's own (timeScaled) seconds.</summary>
    public abstract class Tween
    {
        // Float time sums (e.g. 5 x 0.04) land a hair short of an exact end or item position.
        internal const float Epsilon = 1e-5f;

        public float timeScale = 1f;

        internal Ease easeType;
        internal bool autoKill = true;
        internal TweenCallback onStart, onUpdate, onComplete;
        internal float duration;
        internal float position;
        internal bool started, completed, killed, nested;

        internal Tween() { }

        internal virtual bool TargetDestroyed => false;
        internal abstract void Startup();
        internal abstract void Render(float pos, bool callbacks);

        // Moves the tween to a position of its timeline (clamped) and fires its callbacks.
        internal void Goto(float to, bool callbacks)
        {
            if (!started)
            {
                started = true;
                Startup();
                if (callbacks) Fire(onStart);
            }
            position = to >= duration - Epsilon ? duration : Math.Max(to, 0f);
            Render(position, callbacks);
            if (killed) return;
            if (callbacks) Fire(onUpdate);
            if (position >= duration && !completed)
            {
                completed = true;
                if (callbacks) Fire(onComplete);
            }
        }

        // Jumps to the end without firing nested callbacks, then fires OnComplete (DOTween's Complete()).
        internal void Complete()
        {
            if (completed) return;
            Goto(duration, false);
            Fire(onComplete);
        }

        internal virtual void DoKill()
        {
            killed = true;
            DOTween.Remove(this);
        }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Debug.LogError("DOTween callback error: " + e.GetType().Name + ": " + e.Message); }
        }
    }
}
