// Stand-in for DOTween's static entry point and enums (DG.Tweening): creates tweens and advances them with the engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// These enums hold only part of DOTween's members: there is no Unset or any other ease,
    /// LoopType has no Incremental, RotateMode has only FastBeyond360, and UpdateType has only
    /// Late.
    /// </summary>
    public enum Ease { Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InCubic, OutCubic, InOutCubic, InBack, OutBack }
    public enum LoopType { Restart, Yoyo }
    public enum LogBehaviour { Default, ErrorsOnly }
    public enum RotateMode { FastBeyond360 }
    public enum UpdateType { Late }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        internal static bool useSafeMode = true;
        internal static LogBehaviour logBehaviour = LogBehaviour.Default;

        static DOTween()
        {
            EngineHost.FrameStarted += Tick;
            EngineHost.Resetting += () => { foreach (Tween t in tweens.ToArray()) t.Kill(false); tweens.Clear(); };
        }

        /// <summary>
        /// This stub ignores recycleAllByDefault, while DOTween uses it to switch on tween
        /// recycling. This Init also returns nothing, where DOTween's returns a settings object.
        /// </summary>
        public static void Init(bool recycleAllByDefault = false, bool useSafeMode = true, LogBehaviour logBehaviour = LogBehaviour.Default)
        {
            DOTween.useSafeMode = useSafeMode;
            DOTween.logBehaviour = logBehaviour;
        }

        internal static void Add(Tween t) { tweens.Add(t); }

        static void Tick(float deltaTime)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || t.parent != null) continue;
                if (t.target is UnityEngine.Object o && o == null) { t.Kill(false); continue; }
                if (t.playing) t.Advance(t.independent ? deltaTime : deltaTime * Time.timeScale);
            }
        }

        internal static bool Matches(Tween t, object targetOrId)
        {
            return targetOrId != null && t.active && t.parent == null && (Equals(t.id, targetOrId) || ReferenceEquals(t.target, targetOrId));
        }

        public static Tweener To(Action<float> setter, float startValue, float endValue, float duration)
        {
            return new TweenerCore<float>(null, setter, endValue, duration, Mathf.LerpUnclamped, (a, b) => a + b).WithStart(startValue);
        }

        public static Tweener ToAlpha(Func<Color> getter, Action<Color> setter, float endValue, float duration)
        {
            return new TweenerCore<float>(() => getter().a, a => { Color c = getter(); c.a = a; setter(c); }, endValue, duration, Mathf.LerpUnclamped, (a, b) => a + b);
        }

        public static Sequence Sequence() { return new Sequence(); }

        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in tweens.ToArray())
                if (Matches(t, targetOrId)) { t.Kill(complete); n++; }
            return n;
        }

        public static int Complete(object targetOrId, bool withCallbacks = false)
        {
            int n = 0;
            foreach (Tween t in tweens.ToArray())
                if (Matches(t, targetOrId) && t.Complete(withCallbacks)) n++;
            return n;
        }

        public static int CompleteAll(bool withCallbacks = false)
        {
            int n = 0;
            foreach (Tween t in tweens.ToArray())
                if (t.active && t.parent == null && t.Complete(withCallbacks)) n++;
            return n;
        }

        internal static void Safe(Action action)
        {
            if (action == null) return;
            if (!useSafeMode) { action(); return; }
            try { action(); }
            catch (Exception e)
            {
                if (logBehaviour != LogBehaviour.ErrorsOnly) Debug.LogWarning("DOTween safe mode caught an error inside a tween: " + e);
            }
        }
    }
}
