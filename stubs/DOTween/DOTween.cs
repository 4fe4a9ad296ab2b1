// Stand-in for DOTween: DOFade on an Image and on a CanvasGroup moves the alpha to endValue over
// duration seconds of scaled time, frame by frame, as a tween on a runner object.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        private static TweenRunner _runner;

        public static void DOFade(this Image target, float endValue, float duration) =>
            Run(target, () => target.color.a, alpha => target.color.a = alpha, endValue, duration);

        public static void DOFade(this CanvasGroup target, float endValue, float duration) =>
            Run(target, () => target.alpha, alpha => target.alpha = alpha, endValue, duration);

        private static void Run(UnityEngine.Object target, Func<float> get, Action<float> set, float endValue, float duration)
        {
            if (_runner == null)
                _runner = new GameObject("[DOTween]").AddComponent<TweenRunner>();
            _runner.StartCoroutine(Tween(target, get, set, endValue, duration));
        }

        private static IEnumerator Tween(UnityEngine.Object target, Func<float> get, Action<float> set, float endValue, float duration)
        {
            float startValue = get();
            for (float elapsed = 0; elapsed < duration && target != null; elapsed += Time.deltaTime)
            {
                set(startValue + (endValue - startValue) * elapsed / duration);
                yield return null;
            }
            if (target != null)
                set(endValue);
        }

        private class TweenRunner : MonoBehaviour
        {
        }
    }
}
