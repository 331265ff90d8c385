// Stand-in for UnityEngine's coroutines (engine is absent): yield instructions and the scheduler the frame loop drives.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    // A running coroutine; yielding it makes the caller wait until it has finished.
    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { NextFrame, Seconds, EndOfFrame, Other }

        internal MonoBehaviour owner;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal Wait wait;
        internal float resumeAt;
        internal int yieldedFrame;
        internal Coroutine waitingOn;
        internal List<Coroutine> waiters;

        internal Coroutine() { }
    }

    internal static class Coroutines
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!Object.Alive(owner) || !owner.gameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner?.name + "' is inactive!", owner);
                return null;
            }
            var co = new Coroutine { owner = owner, methodName = methodName };
            co.stack.Push(routine);
            running.Add(co);
            Step(co);   // runs at once up to the first yield, as in Unity
            return co;
        }

        // Resumes the coroutine until its next yield; nested IEnumerators run inside it.
        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e, co.owner);
                    Finish(co);
                    return;
                }
                if (co.done) return;   // stopped from inside
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.yieldedFrame = Time.frameCount;
                co.waitingOn = null;
                if (y is WaitForSeconds ws) { co.wait = Coroutine.Wait.Seconds; co.resumeAt = Time.time + ws.seconds; }
                else if (y is WaitForEndOfFrame) co.wait = Coroutine.Wait.EndOfFrame;
                else if (y is Coroutine child && !child.done)
                {
                    co.wait = Coroutine.Wait.Other;
                    co.waitingOn = child;
                    (child.waiters ??= new List<Coroutine>()).Add(co);
                }
                else co.wait = Coroutine.Wait.NextFrame;   // null, 0, finished coroutines and anything else
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            co.stack.Clear();
            if (co.waiters == null) return;
            var waiters = co.waiters;
            co.waiters = null;
            foreach (Coroutine w in waiters)   // the caller resumes in the same frame
                if (!w.done && w.waitingOn == co && Runnable(w)) { w.waitingOn = null; Step(w); }
        }

        static bool Runnable(Coroutine co)
        {
            return Object.Alive(co.owner) && co.owner.gameObject != null && co.owner.gameObject.IsLive;
        }

        // One pass of the scheduler: kind is NextFrame (after Update) or EndOfFrame.
        internal static void Run(Coroutine.Wait kind)
        {
            int frame = Time.frameCount;
            foreach (Coroutine co in running.ToArray())
            {
                if (co.done) continue;
                if (!Runnable(co)) { co.done = true; continue; }
                bool resume;
                switch (co.wait)
                {
                    case Coroutine.Wait.NextFrame: resume = kind == Coroutine.Wait.NextFrame && co.yieldedFrame < frame; break;
                    case Coroutine.Wait.Seconds: resume = kind == Coroutine.Wait.NextFrame && co.yieldedFrame < frame && Time.time >= co.resumeAt; break;
                    case Coroutine.Wait.EndOfFrame: resume = kind == Coroutine.Wait.EndOfFrame; break;
                    default: resume = co.waitingOn == null || co.waitingOn.done; break;
                }
                if (resume) Step(co);
            }
            running.RemoveAll(c => c.done);
        }

        // Stops the owner's coroutines: all, those started by methodName, or one.
        internal static void Stop(MonoBehaviour owner, string methodName, Coroutine one)
        {
            foreach (Coroutine co in running)
            {
                if (co.done || !ReferenceEquals(co.owner, owner)) continue;
                if (one != null && !ReferenceEquals(co, one)) continue;
                if (methodName != null && co.methodName != methodName) continue;
                co.done = true;
                co.stack.Clear();
            }
        }
    }

    // Invoke / InvokeRepeating by method name, in scaled time.
    internal static class Invokes
    {
        sealed class Entry
        {
            public MonoBehaviour owner;
            public string method;
            public float at, rate;
            public bool cancelled;
        }

        static readonly List<Entry> entries = new List<Entry>();

        internal static void Clear() { entries.Clear(); }

        internal static void Add(MonoBehaviour owner, string method, float time, float rate)
        {
            entries.Add(new Entry { owner = owner, method = method, at = Time.time + time, rate = rate });
        }

        internal static void Cancel(MonoBehaviour owner, string method)
        {
            foreach (Entry e in entries)
                if (ReferenceEquals(e.owner, owner) && (method == null || e.method == method)) e.cancelled = true;
        }

        // Each entry fires at most once per frame; a repeating one that fell behind catches up on later frames.
        internal static void Run()
        {
            foreach (Entry e in entries.ToArray())
            {
                if (e.cancelled || !Object.Alive(e.owner)) { e.cancelled = true; continue; }
                if (Time.time < e.at) continue;
                // A repeat rate below 1e-4 seconds, zero included, is raised to 1e-4 here, while
                // Unity refuses a zero repeat rate with an exception. A negative rate makes the
                // entry fire once and then end.
                if (e.rate >= 0f) e.at += Math.Max(e.rate, 1e-4f);
                else e.cancelled = true;
                var m = Lifecycle.FindMethod(e.owner.GetType(), e.method, false);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.", e.owner);
                    e.cancelled = true;
                    continue;
                }
                Lifecycle.Call(e.owner, m);
            }
            entries.RemoveAll(x => x.cancelled);
        }
    }
}
