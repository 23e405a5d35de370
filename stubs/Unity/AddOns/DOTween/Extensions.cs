// Stand-in for DOTween (DG.Tweening): the shortcut and settings extension methods.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>Unclamped interpolation of the tweened value types.</summary>
    internal static class Lerps
    {
        internal static float Float(float a, float b, float p) => a + (b - a) * p;

        internal static Vector2 Vector2(Vector2 a, Vector2 b, float p) => new Vector2(Float(a.x, b.x, p), Float(a.y, b.y, p));

        internal static Vector3 Vector3(Vector3 a, Vector3 b, float p) => new Vector3(Float(a.x, b.x, p), Float(a.y, b.y, p), Float(a.z, b.z, p));

        internal static Color Color(Color a, Color b, float p) => new Color(Float(a.r, b.r, p), Float(a.g, b.g, p), Float(a.b, b.b, p), Float(a.a, b.a, p));

        /// <summary>Euler angles taking the shortest way round on each axis.</summary>
        internal static Vector3 Angles(Vector3 a, Vector3 b, float p) => new Vector3(a.x + Delta(a.x, b.x) * p, a.y + Delta(a.y, b.y) * p, a.z + Delta(a.z, b.z) * p);

        private static float Delta(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f)
            {
                d -= 360f;
            }
            else if (d < -180f)
            {
                d += 360f;
            }
            return d;
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>Kills the tweens whose target is this object; with complete, jumps them to their end and calls OnComplete.</summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            new TweenerCore<Vector3, Vector3, NoOptions>(target, () => target.position, v => target.position = v, endValue, duration, Lerps.Vector3);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            new TweenerCore<Vector3, Vector3, NoOptions>(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, Lerps.Vector3);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
            new TweenerCore<float, float, NoOptions>(target, () => target.localPosition.y,
                v => target.localPosition = new Vector3(target.localPosition.x, v, target.localPosition.z), endValue, duration, Lerps.Float);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            new TweenerCore<Vector3, Vector3, NoOptions>(target, () => target.localScale, v => target.localScale = v, endValue, duration, Lerps.Vector3);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        /// <summary>Tweens localEulerAngles; Fast takes the shortest way, the other modes go through the raw values.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            new TweenerCore<Vector3, Vector3, NoOptions>(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration,
                mode == RotateMode.Fast ? Lerps.Angles : Lerps.Vector3);

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration) =>
            new TweenerCore<float, float, NoOptions>(target, () => target.GetFloat(property), v => target.SetFloat(property, v), endValue, duration, Lerps.Float);
    }

    public static class ShortcutExtensions46
    {
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration) =>
            new TweenerCore<Vector2, Vector2, NoOptions>(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, Lerps.Vector2);

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration) =>
            new TweenerCore<Vector2, Vector2, NoOptions>(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, Lerps.Vector2);

        public static Tweener DOColor(this Image target, Color endValue, float duration) =>
            new TweenerCore<Color, Color, NoOptions>(target, () => target.color, v => target.color = v, endValue, duration, Lerps.Color);

        public static Tweener DOFillAmount(this Image target, float endValue, float duration) =>
            new TweenerCore<float, float, NoOptions>(target, () => target.fillAmount, v => target.fillAmount = v, endValue, duration, Lerps.Float);

        /// <summary>Tweens Slider.value through its setter, so onValueChanged fires on each step.</summary>
        public static Tweener DOValue(this Slider target, float endValue, float duration) =>
            new TweenerCore<float, float, NoOptions>(target, () => target.value, v => target.value = v, endValue, duration, Lerps.Float);
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>-1 loops forever; 0 counts as 1.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            return t;
        }

        /// <summary>
        /// On a Sequence the loops and loop type set here are stored but never played, unlike
        /// DOTween, which repeats a looped sequence.
        /// </summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loopType = loopType;
            return t.SetLoops(loops);
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.AppendTween(t);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            s.JoinTween(t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.AddInterval(interval);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.AddCallback(callback);
            return s;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Tweens play by themselves; this only returns the tween.</summary>
        public static T Play<T>(this T t) where T : Tween => t;
    }
}
