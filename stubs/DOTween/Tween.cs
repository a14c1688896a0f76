// Stand-in for DOTween's Tween, Tweener and Sequence (DG.Tweening): timing, eases, loops, delays and callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal object id, target;
        internal Sequence parent;
        internal bool active = true, playing = true, independent, autoKill = true, isRelative, isFrom;
        internal bool initialized, started, complete, backward, visited, muted;
        internal float delay, delayElapsed, duration, position, seqTime, overshoot = 1.70158f;
        internal int loops = 1, completedLoops;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve curve;
        internal TweenCallback onStart, onUpdate, onStepComplete, onComplete;

        internal Tween(float duration)
        {
            this.duration = duration;
            DOTween.Add(this);
        }

        internal virtual void Startup() { }
        internal abstract void Apply(bool loopEnd);
        internal virtual void OnRewind() { }

        internal void Advance(float dt)
        {
            seqTime += dt;
            if (complete) return;
            if (delayElapsed < delay)
            {
                // In this stub a From tween jumps to its from value only when it is first
                // advanced, either during its delay or at its first step. DOTween sends the target
                // there as soon as From is applied.
                if (isFrom && !initialized) Init();
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
                delayElapsed = delay;
            }
            Step(dt);
        }

        void Init()
        {
            initialized = true;
            Startup();
            if (isFrom) SafeApply(false);
        }

        void Step(float dt)
        {
            if (!initialized) Init();
            if (!started && active) { started = true; Fire(onStart); }
            while (active && !complete)
            {
                float left = duration - position;
                bool ends = dt >= left;
                if (ends) { dt -= left; position = duration; }
                else { position += dt; dt = 0f; }
                if (!SafeApply(ends)) return;
                Fire(onUpdate);
                if (!ends || !active) return;
                completedLoops++;
                Fire(onStepComplete);
                if (loops >= 0 && completedLoops >= loops) { Finish(); return; }
                position = 0f;
                // In this stub a looping Sequence always restarts, even with LoopType.Yoyo,
                // whereas DOTween plays a Yoyo sequence backwards on every other loop.
                if (loopType == LoopType.Yoyo && !(this is Sequence)) backward = !backward;
                else OnRewind();
                if (loops < 0 && duration <= 0f) return;
            }
        }

        void Finish()
        {
            complete = true;
            playing = false;
            Fire(onComplete);
            if (autoKill && parent == null) Kill(false);
        }

        bool SafeApply(bool loopEnd)
        {
            bool ok = true;
            DOTween.Safe(() => { ok = false; Apply(loopEnd); ok = true; });
            if (!ok) Kill(false);
            return ok;
        }

        internal void Fire(TweenCallback callback)
        {
            if (callback != null) DOTween.Safe(() => callback());
        }

        internal float Eased(float t)
        {
            if (curve != null) return curve.Evaluate(t);
            const float halfPi = (float)(Math.PI / 2);
            float s = overshoot;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * halfPi);
                case Ease.OutSine: return (float)Math.Sin(t * halfPi);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
                case Ease.InQuad: return t * t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: t -= 1f; return t * t * t + 1f;
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f + 4f * (t - 1f) * (t - 1f) * (t - 1f);
                case Ease.InBack: return t * t * ((s + 1f) * t - s);
                case Ease.OutBack: t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
                default: return t * (2f - t);
            }
        }

        internal void Kill(bool completeFirst)
        {
            if (!active) return;
            if (completeFirst) Complete(true);
            active = false;
            playing = false;
            DOTween.tweens.Remove(this);
            KillChildren();
        }

        internal virtual void KillChildren() { }

        internal bool Complete(bool withCallbacks)
        {
            if (!active || complete || loops < 0) return false;
            muted = !withCallbacks;
            delayElapsed = delay;
            Step(float.MaxValue);
            muted = false;
            return true;
        }

        internal void Rewind(bool includeDelay)
        {
            position = 0f;
            seqTime = 0f;
            completedLoops = 0;
            complete = backward = visited = false;
            if (includeDelay) delayElapsed = 0f;
            OnRewind();
        }

        internal void Restart(bool includeDelay)
        {
            if (!active) return;
            Rewind(includeDelay);
            playing = true;
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener(float duration) : base(duration) { }

        public abstract Tweener ChangeStartValue(object newStartValue, float newDuration = -1f);
    }

    internal sealed class TweenerCore<T> : Tweener
    {
        readonly Func<T> getter;
        readonly Action<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, T> add;
        T startValue, endValue;
        bool hasStart;

        internal TweenerCore(Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add) : base(duration)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.lerp = lerp;
            this.add = add;
        }

        internal TweenerCore<T> WithStart(T value)
        {
            startValue = value;
            hasStart = true;
            return this;
        }

        internal override void Startup()
        {
            if (!hasStart) startValue = getter();
            if (isRelative && add != null) endValue = add(startValue, endValue);
            if (isFrom) { T s = startValue; startValue = endValue; endValue = s; }
        }

        internal override void Apply(bool loopEnd)
        {
            float t = duration > 0f ? position / duration : 1f;
            setter(lerp(startValue, endValue, Eased(backward ? 1f - t : t)));
        }

        internal override void OnRewind()
        {
            if (initialized && active) setter(lerp(startValue, endValue, 0f));
        }

        public override Tweener ChangeStartValue(object newStartValue, float newDuration = -1f)
        {
            WithStart((T)newStartValue);
            if (newDuration > 0f) duration = newDuration;
            Rewind(false);
            return this;
        }
    }

    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float at, slot;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        readonly List<Item> items = new List<Item>();
        internal float lastStart;

        internal Sequence() : base(0f) { }

        internal Sequence Place(float at, Tween tween, TweenCallback callback)
        {
            Item item = new Item { at = at, tween = tween, callback = callback };
            if (tween != null)
            {
                DOTween.tweens.Remove(tween);
                tween.parent = this;
                item.slot = tween.delay + tween.duration * Math.Max(1, tween.loops);
            }
            lastStart = at;
            int i = items.Count;
            while (i > 0 && items[i - 1].at > at) i--;
            items.Insert(i, item);
            duration = Math.Max(duration, at + item.slot);
            return this;
        }

        /// <summary>
        /// A Sequence's own ease and curve are never used here, because children are advanced by
        /// plain elapsed time. DOTween eases a sequence's whole timeline when SetEase is called on
        /// it.
        /// </summary>
        internal override void Apply(bool loopEnd)
        {
            foreach (Item it in items)
            {
                if (!active) return;
                if (!loopEnd && position < it.at) break;
                if (it.callback != null)
                {
                    if (it.fired) continue;
                    it.fired = true;
                    if (!muted) Fire(it.callback);
                    continue;
                }
                Tween t = it.tween;
                float d = (loopEnd ? it.slot : Math.Min(position - it.at, it.slot)) - t.seqTime;
                if (d <= 0f && t.visited) continue;
                t.visited = true;
                t.muted = muted;
                t.Advance(Math.Max(d, 0f));
            }
        }

        internal override void OnRewind()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                items[i].fired = false;
                if (items[i].tween != null) items[i].tween.Rewind(true);
            }
        }

        internal override void KillChildren()
        {
            foreach (Item it in items)
                if (it.tween != null) it.tween.Kill(false);
        }
    }
}
