// Stand-in for DOTween (DG.Tweening): only what this project calls.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = default;
            return DOTween.Add(new Tweener(duration, () => start = target.position,
                e => target.position = start + (endValue - start) * e, target));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = default;
            return DOTween.Add(new Tweener(duration, () => start = target.localScale,
                e => target.localScale = start + (endValue - start) * e, target));
        }

        public static Tweener DOFloat(this Material target, float endValue, int nameID, float duration)
        {
            float start = 0f;
            return DOTween.Add(new Tweener(duration, () => start = target.GetFloat(nameID),
                e => target.SetFloat(nameID, start + (endValue - start) * e), target));
        }
    }
}
