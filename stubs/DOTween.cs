/*
 * Stand-in for DOTween (DG.Tweening): DOFade on Image and Text over the simulated clock, with
 * SetEase and OnComplete. Not the real library.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        OutCubic
    }

    public delegate void TweenCallback();

    public class Tween
    {
        /// <summary>
        /// Tweens start linear here unless SetEase is called; DOTween's own default ease is
        /// OutQuad.
        /// </summary>
        internal Ease mEase = Ease.Linear;
        internal TweenCallback mOnComplete;
    }

    public class Tweener : Tween
    {
        internal static Tweener Fade(Graphic target, float endValue, float duration)
        {
            var tweener = new Tweener();
            float from = target.color.a;
            double start = Player.Time;
            Player.Updaters.Add(() =>
            {
                float t = duration <= 0 ? 1 : (float)Math.Min(1, (Player.Time - start) / duration);
                float k = tweener.mEase == Ease.OutCubic ? 1 - (1 - t) * (1 - t) * (1 - t) : t;
                var c = target.color;
                target.color = new Color(c.r, c.g, c.b, from + (endValue - from) * k);
                if (t < 1) return true;
                tweener.mOnComplete?.Invoke();
                return false;
            });
            return tweener;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.mEase = ease;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.mOnComplete = action;
            return t;
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return Tweener.Fade(target, endValue, duration);
        }

        public static Tweener DOFade(this Text target, float endValue, float duration)
        {
            return Tweener.Fade(target, endValue, duration);
        }
    }
}
