// Stand-in for DOTween's TweenExtensions (DG.Tweening): controlling and querying a tween.
namespace DG.Tweening
{
    public static class TweenExtensions
    {
        /// <summary>
        /// A null tween throws here, while DOTween returns false.
        /// </summary>
        public static bool IsActive(this Tween t) { return t.active; }
        public static bool IsPlaying(this Tween t) { return t.active && t.playing; }
        public static void Kill(this Tween t, bool complete = false) { t.Kill(complete); }
        public static T Pause<T>(this T t) where T : Tween { t.playing = false; return t; }
        public static T Play<T>(this T t) where T : Tween { if (t.active && !t.complete) t.playing = true; return t; }
        public static void Restart(this Tween t, bool includeDelay = true) { t.Restart(includeDelay); }
    }
}
