// Stand-in for DOTween (DG.Tweening): tweens, sequences, easing and the manager that advances them each frame.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    // The eases the game names; a tween without one is linear.
    public enum Ease { Linear, InCubic, OutCubic, OutExpo, OutBounce, InElastic, OutElastic }

    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { FastBeyond360 }

    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, delayElapsed, elapsed;
        internal int loops = 1, completedLoops;
        internal LoopType loopType;
        internal Ease ease = Ease.Linear;
        internal bool independentUpdate, started, playing = true, active = true, complete;
        internal TweenCallback onStart, onUpdate, onComplete;

        internal abstract void Startup();
        // t: eased progress of the current loop (0 = start value, 1 = end value).
        internal abstract void Apply(float t);
        internal virtual void Reached(float position) { }

        internal bool TargetGone()
        {
            UnityEngine.Object o = target as UnityEngine.Object;
            return !ReferenceEquals(o, null) && o == null;
        }

        internal void EnsureStarted()
        {
            if (started) return;
            started = true;
            Startup();
            if (onStart != null) onStart();
        }

        // Advances by dt seconds; returns when done or killed.
        internal void Advance(float dt)
        {
            if (TargetGone()) { active = false; return; }
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
            }
            EnsureStarted();
            if (!active) return;
            elapsed += dt;
            while (duration > 0 && elapsed >= duration && (loops < 0 || completedLoops + 1 < loops))
            {
                completedLoops++;
                elapsed -= duration;
            }
            if (loops >= 0 && elapsed >= duration) { Finish(); return; }
            Reached(elapsed);
            Apply(Eased(duration > 0 ? elapsed / duration : 1f));
            if (onUpdate != null) onUpdate();
        }

        float Eased(float p)
        {
            if (loopType == LoopType.Yoyo && completedLoops % 2 == 1) p = 1f - p;
            return Easing.Evaluate(ease, p);
        }

        // Jumps to the end value, calls OnUpdate and OnComplete, and kills the tween.
        internal void Finish()
        {
            if (!active || complete) return;
            EnsureStarted();
            if (!active) return;
            complete = true;
            if (loops > 1) completedLoops = loops - 1;
            Reached(duration);
            Apply(loopType == LoopType.Yoyo && completedLoops % 2 == 1 ? 0f : 1f);
            if (onUpdate != null) onUpdate();
            active = false;
            if (onComplete != null) onComplete();
        }
    }

    public class Tweener : Tween
    {
        readonly Action capture;
        readonly Action<float> apply;

        internal Tweener(object target, float duration, Action capture, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.capture = capture;
            this.apply = apply;
            DOTween.Add(this);
        }

        internal override void Startup() { capture(); }
        internal override void Apply(float t) { apply(t); }
    }

    public sealed class Sequence : Tween
    {
        readonly List<KeyValuePair<float, TweenCallback>> callbacks = new List<KeyValuePair<float, TweenCallback>>();
        int fired;

        internal Sequence() { DOTween.Add(this); }

        public Sequence AppendInterval(float interval) { duration += interval; return this; }

        public Sequence AppendCallback(TweenCallback callback)
        {
            callbacks.Add(new KeyValuePair<float, TweenCallback>(duration, callback));
            return this;
        }

        internal override void Startup() { }
        internal override void Apply(float t) { }

        internal override void Reached(float position)
        {
            while (active && fired < callbacks.Count && callbacks[fired].Key <= position)
            {
                TweenCallback cb = callbacks[fired++].Value;
                if (cb != null) cb();
            }
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween t) { tweens.Add(t); }

        public static Sequence Sequence() { return new Sequence(); }

        // Completes every tween that does not loop forever and calls its OnComplete.
        public static int CompleteAll()
        {
            int n = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || t.loops < 0) continue;
                if (t.TargetGone()) { t.active = false; continue; }
                t.Finish();
                n++;
            }
            return n;
        }

        // Not DOTween API: the start calls this once a frame with the frame's scaled and unscaled time.
        public static void PlayerStep(float scaledDelta, float unscaledDelta)
        {
            foreach (Tween t in tweens.ToArray())
            {
                // An exception in one tween's callback is logged and the others go on.
                try { if (t.active && t.playing) t.Advance(t.independentUpdate ? unscaledDelta : scaledDelta); }
                catch (Exception e) { UnityEngine.EngineCore.LogException(e); }
            }
            tweens.RemoveAll(t => !t.active);
        }

        // Not DOTween API: drops every tween (Player.Reset).
        public static void PlayerReset()
        {
            foreach (Tween t in tweens) t.active = false;
            tweens.Clear();
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.SetLoops(loops); t.loopType = loopType; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.independentUpdate = isIndependentUpdate; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active) return;
            if (complete && t.loops >= 0) t.Finish();
            t.active = false;
        }

        public static bool IsPlaying(this Tween t) { return t != null && t.active && t.playing && !t.complete; }

        public static T Play<T>(this T t) where T : Tween { if (t != null) t.playing = true; return t; }

        public static T Pause<T>(this T t) where T : Tween { if (t != null) t.playing = false; return t; }
    }

    static class Easing
    {
        // p: the loop's progress, 0..1; the start and the end stay exact.
        public static float Evaluate(Ease ease, float p)
        {
            if (p <= 0f) return 0f;
            if (p >= 1f) return 1f;
            double q = 1 - p;
            switch (ease)
            {
                case Ease.InCubic: return p * p * p;
                case Ease.OutCubic: return (float)(1 - q * q * q);
                // Quick at first, settling slowly: 1 - e^(-7p), scaled to reach 1 at the end.
                case Ease.OutExpo: return (float)((1 - Math.Exp(-7 * p)) / (1 - Math.Exp(-7)));
                // Lands at p = 0.2, then two smaller hops that land at 0.6 and at the end.
                case Ease.OutBounce: return (float)(1 - q * q * q * Math.Abs(Math.Cos(2.5 * Math.PI * p)));
                case Ease.OutElastic: return Spring(p);
                case Ease.InElastic: return 1f - Spring(1f - p);
                default: return p;
            }
        }

        // Shoots past 1 and swings back and forth around it, dying out: 1 - (1 - p) e^(-5p) cos(6 pi p).
        static float Spring(float p) { return (float)(1 - (1 - p) * Math.Exp(-5 * p) * Math.Cos(6 * Math.PI * p)); }
    }
}

namespace DG.Tweening.Core
{
    // Imported by the game (GameClearState.cs) but nothing of it is used.
    internal abstract class ABSSequentiable { }
}

namespace DG.Tweening.Plugins.Options
{
    // Imported by the game (GameClearState.cs) but nothing of it is used.
    internal interface IPlugOptions { }
}
