// Stand-in for DOTween (DG.Tweening): DOScaleY tweens that run one step a frame, with the eases used.
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear, InBack, OutBack }

    public class Tween
    {
        Ease ease = Ease.Linear;
        Action onComplete;
        bool killed;

        public Tween SetEase(Ease ease) { this.ease = ease; return this; }
        /// <summary>
        /// The argument is ignored here, whereas in DOTween true makes the tween run independent of
        /// Time.timeScale.
        /// </summary>
        public Tween SetUpdate(bool isIndependentUpdate) => this;
        public Tween OnComplete(Action action) { onComplete = action; return this; }
        public void Kill() => killed = true;

        internal async UniTaskVoid Run(float duration, Action<float> apply)
        {
            float time = 0;
            do
            {
                await UniTask.Yield();
                if (killed) return;
                time += Time.deltaTime;
                apply(Evaluate(Math.Min(time / duration, 1f)));
            }
            while (time < duration);
            onComplete?.Invoke();
        }

        float Evaluate(float t)
        {
            const float c1 = 1.70158f, c3 = c1 + 1;
            return ease switch
            {
                Ease.InBack => c3 * t * t * t - c1 * t * t,
                Ease.OutBack => 1 + c3 * MathF.Pow(t - 1, 3) + c1 * MathF.Pow(t - 1, 2),
                _ => t,
            };
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOScaleY(this Transform target, float endValue, float duration)
        {
            var tween = new Tween();
            float from = target.localScale.y;
            tween.Run(duration, e => target.localScale = new Vector3(target.localScale.x, from + (endValue - from) * e, target.localScale.z)).Forget();
            return tween;
        }
    }
}
