// Stand-in for DOTween's TweenSettingsExtensions (DG.Tweening): chained settings and sequence building.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// There is no check for a null or killed tween here, while DOTween's setters return such a
        /// tween unchanged.
        /// </summary>
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.isRelative = isRelative; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.independent = isIndependentUpdate; return t; }
        /// <summary>
        /// The UpdateType is ignored here, while DOTween runs the tween in that update loop.
        /// </summary>
        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween { t.independent = isIndependentUpdate; return t; }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            // Counts below -1 stay as given, while DOTween turns them into -1.
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; t.curve = null; return t; }
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween { t.overshoot = overshoot; return t.SetEase(ease); }
        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween { t.curve = animCurve; return t; }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { t.onStepComplete = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static T From<T>(this T t) where T : Tweener { t.isFrom = true; return t; }

        public static Sequence Append(this Sequence s, Tween t) { return s.Place(s.duration, t, null); }
        public static Sequence Join(this Sequence s, Tween t) { return s.Place(s.lastStart, t, null); }
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) { return s.Place(atPosition, t, null); }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.lastStart = s.duration; s.duration += interval; return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { return s.Place(s.duration, null, callback); }
        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback) { return s.Place(atPosition, null, callback); }
    }
}
