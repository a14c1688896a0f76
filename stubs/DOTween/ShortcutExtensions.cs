// Stand-in for DOTween's ShortcutExtensions (DG.Tweening): tweens of Transform and Material values.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t); }
        static Vector3 Add(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        static Color Lerp(Color a, Color b, float t) { return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t); }
        static Color Add(Color a, Color b) { return new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a); }
        static float Lerp(float a, float b, float t) { return a + (b - a) * t; }

        static Tweener On(Tween t, object target) { t.target = target; return (Tweener)t; }

        static Tweener Vector(Transform target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            return On(new TweenerCore<Vector3>(getter, setter, endValue, duration, Lerp, Add), target);
        }

        static Tweener Axis(Transform target, Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return On(new TweenerCore<float>(getter, setter, endValue, duration, Lerp, (a, b) => a + b), target);
        }

        /// <summary>
        /// There is no snapping parameter on this or the axis variants, unlike DOTween's
        /// DOLocalMove family, so positions are never rounded to whole values.
        /// </summary>
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Axis(target, () => target.localPosition.x, x => { Vector3 p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Axis(target, () => target.localPosition.y, y => { Vector3 p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            return Vector(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        /// <summary>
        /// The punch here is a sine that decays linearly to zero, with vibrato half-waves and with
        /// the swings below the start scaled by elasticity. DOTween instead builds its punch from
        /// vibrato keyframes, so the in-between scales differ even though both end back at the
        /// start.
        /// </summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            float swings = Math.Max(1, vibrato);
            float back = Math.Min(Math.Max(elasticity, 0f), 1f);
            Func<Vector3, Vector3, float, Vector3> wave = (start, p, t) =>
            {
                float s = (float)Math.Sin(t * Math.PI * swings) * (1f - t);
                return Lerp(start, Add(start, p), s < 0f ? s * back : s);
            };
            return On(new TweenerCore<Vector3>(() => target.localScale, v => target.localScale = v, punch, duration, wave, null).SetEase(Ease.Linear), target);
        }

        public static Tweener DOColor(this Material target, Color endValue, float duration)
        {
            return On(new TweenerCore<Color>(() => target.color, c => target.color = c, endValue, duration, Lerp, Add), target);
        }

        public static Tweener DOColor(this Material target, Color endValue, string property, float duration)
        {
            return On(new TweenerCore<Color>(() => target.GetColor(property), c => target.SetColor(property, c), endValue, duration, Lerp, Add), target);
        }

        public static Tweener DOFade(this Material target, float endValue, float duration)
        {
            return On(new TweenerCore<float>(() => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration, Lerp, (a, b) => a + b), target);
        }
    }
}
