// Stand-in for the Unity engine (not Unity's code): yield instructions, Coroutine and their scheduler.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using K = UnityEngine.Coroutine.Kind;

namespace UnityEngine;

public class YieldInstruction { }

public sealed class WaitForSeconds : YieldInstruction
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public sealed class WaitForFixedUpdate : YieldInstruction { }
public sealed class WaitForEndOfFrame : YieldInstruction { }

// Waits while keepWaiting is true (checked once per frame, after Update).
public abstract class CustomYieldInstruction : IEnumerator
{
    public abstract bool keepWaiting { get; }
    public object Current => null;
    public bool MoveNext() => keepWaiting;
    public virtual void Reset() { }
}

public sealed class WaitUntil : CustomYieldInstruction
{
    readonly Func<bool> predicate;
    public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    public override bool keepWaiting => !predicate();
}

internal interface IEngineWaitable { bool EngineDone { get; } }

public class AsyncOperation : YieldInstruction, IEngineWaitable
{
    internal float prog;
    internal bool done, allowActivation = true;
    public float progress => prog;
    public bool allowSceneActivation { get => allowActivation; set => allowActivation = value; }
    bool IEngineWaitable.EngineDone => done;
    internal void Finish() { prog = 1; done = true; }
}

public sealed class Coroutine : YieldInstruction
{
    internal readonly MonoBehaviour owner;
    internal readonly Stack<IEnumerator> stack = new();
    internal bool finished;
    internal Kind kind;
    internal object waitOn; // IEngineWaitable or Task
    internal double until; // WaitForSeconds
    internal int yieldFrame;
    internal List<Coroutine> waiters;

    internal enum Kind { NextFrame, Seconds, Fixed, EndOfFrame, Other, Routine }

    internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }
}

internal static class Coroutines
{
    internal static readonly List<Coroutine> all = new();

    internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
    {
        var c = new Coroutine(owner, routine);
        all.Add(c);
        Step(c);
        return c;
    }

    internal static void Stop(Coroutine c) { if (!c.finished) Finish(c); }

    internal static void StopAll(MonoBehaviour owner)
    {
        foreach (var c in all.ToArray()) if (c.owner == (object)owner && !c.finished) Finish(c);
    }

    internal static void Clear() { foreach (var c in all) c.finished = true; all.Clear(); }

    static void Finish(Coroutine c)
    {
        c.finished = true;
        all.Remove(c);
        var w = c.waiters; c.waiters = null;
        // Coroutines waiting on this one go on at once (also when it was stopped).
        if (w != null) foreach (var p in w) if (!p.finished && p.owner != null && !p.owner.destroyed && p.owner.go != null && p.owner.go.activeInHierarchy) Step(p);
    }

    static void Step(Coroutine c)
    {
        while (true)
        {
            if (c.finished) return;
            if (c.stack.Count == 0) { Finish(c); return; }
            var e = c.stack.Peek();
            bool more;
            try { more = e.MoveNext(); }
            catch (Exception ex) { Debug.LogException(ex); Finish(c); return; }
            if (c.finished) return; // stopped from inside
            if (!more) { c.stack.Pop(); continue; }
            object y = e.Current;
            c.yieldFrame = Time.frames;
            c.waitOn = null;
            switch (y)
            {
                case null: c.kind = K.NextFrame; return;
                // Waits follow the fixed 0.02 s frame clock, not measured time:
                // WaitForSeconds(0.05) yielded at frame 10 (0.20 s) sets until to about 0.249999,
                // which frame 12 (0.24 s) misses and frame 13 (0.26 s) meets.
                case WaitForSeconds ws: c.kind = K.Seconds; c.until = Time.timeD + ws.seconds - 1e-6; return;
                case WaitForFixedUpdate _: c.kind = K.Fixed; return;
                case WaitForEndOfFrame _: c.kind = K.EndOfFrame; return;
                case Coroutine other:
                    if (other.finished) continue;
                    c.kind = K.Routine; c.waitOn = other;
                    (other.waiters ??= new List<Coroutine>()).Add(c);
                    return;
                case IEngineWaitable w:
                    if (w.EngineDone) { c.kind = K.NextFrame; return; }
                    c.kind = K.Other; c.waitOn = w; return;
                // A Task is waited on until it ends, unlike Unity, which treats a yielded Task
                // like any other value and resumes the next frame.
                case Task t:
                    c.kind = K.Other; c.waitOn = t; return;
                case IEnumerator nested:
                    c.stack.Push(nested); continue;
                default: c.kind = K.NextFrame; return; // any other value: one frame
            }
        }
    }

    static bool Alive(Coroutine c)
    {
        if (c.finished) return false;
        var o = c.owner;
        if (o == null || o.destroyed || o.go == null || !o.go.activeInHierarchy) { Finish(c); return false; }
        return true;
    }

    // Resumes the coroutines waiting in that phase (fixed, update, end of frame). Frames here take no real time,
    // so a Task waited on gets its frame's time (Time.Step) to finish, as a worker thread would in Unity.
    internal static void RunPhase(K phase)
    {
        foreach (var c in all.ToArray())
        {
            if (!Alive(c)) continue;
            var k = c.kind;
            bool resume = k == K.Fixed || k == K.EndOfFrame ? k == phase
                : k != K.Routine && phase == K.NextFrame && c.yieldFrame < Time.frames
                  && (k == K.Seconds ? Time.timeD >= c.until
                      : k != K.Other || (c.waitOn is Task t ? ((IAsyncResult)t).AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(Time.Step)) : ((IEngineWaitable)c.waitOn).EngineDone));
            if (resume) Step(c);
        }
    }
}
