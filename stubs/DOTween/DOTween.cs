// Stand-in for DOTween (DG.Tweening): DOTween.To with an easing curve and a completion action.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void DOSetter<T>(T x);

    public static class DOTween
    {
        /// <summary>
        /// Takes a start value where DOTween's To takes a getter that reads the current value.
        /// </summary>
        public static Tweener To(DOSetter<float> setter, float from, float to, float duration)
        {
            Tweener t = new GameObject("[DOTween]").AddComponent<Tweener>();
            t.setter = setter;
            t.from = from;
            t.to = to;
            t.duration = duration;
            return t;
        }
    }

    public class Tweener : MonoBehaviour
    {
        internal DOSetter<float> setter;
        internal float from, to, duration, elapsed;
        AnimationCurve ease;
        Action complete;

        public Tweener SetEase(AnimationCurve curve) { ease = curve; return this; }

        public Tweener OnComplete(Action action) { complete = action; return this; }

        void Update()
        {
            elapsed += Time.deltaTime;
            float f = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
            float e = ease != null ? ease.Evaluate(f) : f;
            setter(from + (to - from) * e);
            if (f < 1f) return;
            Destroy(gameObject);
            if (complete != null) complete();
        }
    }
}
