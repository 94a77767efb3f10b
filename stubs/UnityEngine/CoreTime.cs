// Stand-in for UnityEngine (engine core): Time, coroutines and their yield instructions, the serialization and editor attributes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        static float scale = 1f;
        public static float deltaTime { get; internal set; } = Player.FrameSeconds;
        public static float unscaledDeltaTime { get; internal set; } = Player.FrameSeconds;
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get { return scale; } set { scale = Math.Max(0f, value); } }

        internal static void Advance(float frame)
        {
            frameCount++;
            deltaTime = frame * scale; unscaledDeltaTime = frame;
            time += deltaTime; unscaledTime += frame;
        }
        internal static void Reset() { scale = 1f; deltaTime = unscaledDeltaTime = Player.FrameSeconds; time = unscaledTime = 0f; frameCount = 0; }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction { }

    // Waits while keepWaiting is true (checked once a frame).
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object wait;      // what the routine yielded last
        internal int waitFrame;    // frame of that yield
        internal float until;      // WaitForSeconds: scaled time to resume at
        internal int endOfFrame;   // WaitForEndOfFrame: frame whose end resumes it
    }

    internal static class Coroutines
    {
        internal static readonly List<Coroutine> all = new List<Coroutine>();
        internal static bool inEndOfFrame;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!ReferenceEquals(owner.gameObject, null) && (owner.gameObject.destroyed || !owner.gameObject.activeInHierarchy))
            {
                Player.Log("coroutine not started: " + owner.gameObject.name + " is not active");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            co.stack.Push(routine);
            all.Add(co);
            Step(co);
            return co;
        }

        internal static void StopAll(MonoBehaviour owner) { foreach (Coroutine c in all) if (ReferenceEquals(c.owner, owner)) c.done = true; }

        static bool OwnerGone(Coroutine c)
        {
            GameObject go = c.owner.gameObject;
            return c.owner.destroyed || (!ReferenceEquals(go, null) && (go.destroyed || !go.activeInHierarchy));
        }

        // Runs the routine until its next yield; a nested IEnumerator runs inline as a sub-routine.
        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { EngineCore.LogException(e); co.done = true; return; }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator && !(y is CustomYieldInstruction)) { co.stack.Push((IEnumerator)y); continue; }
                co.wait = y;
                co.waitFrame = Time.frameCount;
                if (y is WaitForSeconds) co.until = Time.time + ((WaitForSeconds)y).seconds;
                if (y is WaitForEndOfFrame) co.endOfFrame = EngineCore.inFrame && !inEndOfFrame ? Time.frameCount : Time.frameCount + 1;
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            object w = co.wait;
            if (w is WaitForEndOfFrame || co.waitFrame >= Time.frameCount) return false;
            if (w is WaitForSeconds) return Time.time >= co.until - 1e-5f;
            if (w is Coroutine) return ((Coroutine)w).done;
            if (w is CustomYieldInstruction)
            {
                try { return !((CustomYieldInstruction)w).keepWaiting; }
                catch (Exception e) { EngineCore.LogException(e); co.done = true; return false; }
            }
            return true;
        }

        // The frame's coroutine step.
        internal static void Run()
        {
            foreach (Coroutine co in all.ToArray())
            {
                if (co.done) continue;
                if (OwnerGone(co)) { co.done = true; continue; }
                if (Ready(co)) Step(co);
            }
            all.RemoveAll(c => c.done);
        }

        // Resumes the routines waiting for the end of this frame.
        internal static void RunEndOfFrame()
        {
            inEndOfFrame = true;
            try
            {
                foreach (Coroutine co in all.ToArray())
                {
                    if (co.done || !(co.wait is WaitForEndOfFrame) || co.endOfFrame > Time.frameCount) continue;
                    if (OwnerGone(co)) { co.done = true; continue; }
                    Step(co);
                }
            }
            finally { inEndOfFrame = false; }
            all.RemoveAll(c => c.done);
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type needed;
        public RequireComponent(Type needed) { this.needed = needed; }
    }
    [AttributeUsage(AttributeTargets.Field, Inherited = true)] public abstract class PropertyAttribute : Attribute { }
}
