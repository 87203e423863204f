// Stand-in for the engine's coroutine scheduler and yield instructions: Coroutine, YieldInstruction,
// WaitForSeconds, WaitForEndOfFrame, CustomYieldInstruction, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Coroutines advance only inside EngineLoop.Step: StartCoroutine runs a routine at once up to
    /// its first yield, Resume(false) after Update checks every wait but end-of-frame, and
    /// Resume(true) after LateUpdate releases WaitForEndOfFrame. There is no rendering, so end of
    /// frame here means just after LateUpdate.
    /// </summary>
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    // Settable so the engine (and derived requests) can report completion.
    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; set; }
        public virtual float progress { get; set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal bool m_done;
        internal Wait m_kind;
        internal object m_waitOn;
        internal int m_frame;
        internal double m_until;

        internal enum Wait { Frame, Seconds, EndOfFrame, Nested, Custom, Async }
    }

    internal static class CoroutineRunner
    {
        static readonly List<Coroutine> s_all = new List<Coroutine>();
        internal static bool s_inEndOfFrame;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { m_owner = owner, m_routine = routine };
            co.m_stack.Push(routine);
            s_all.Add(co);
            Advance(co);
            return co;
        }

        internal static void Finish(Coroutine co) { co.m_done = true; co.m_stack.Clear(); }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in s_all) if (co.m_owner == (object)owner && co.m_routine == routine) Finish(co);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_all) if (co.m_owner == (object)owner) Finish(co);
        }

        internal static void Clear() { foreach (Coroutine co in s_all) Finish(co); s_all.Clear(); }

        // Runs the coroutine until it waits on something or ends.
        static void Advance(Coroutine co)
        {
            while (!co.m_done)
            {
                IEnumerator top = co.m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(co); return; }
                if (co.m_done) return;
                if (!more)
                {
                    co.m_stack.Pop();
                    if (co.m_stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                if (SetWait(co, top.Current)) return;
            }
        }

        // Records what the coroutine waits on; false means go on at once.
        static bool SetWait(Coroutine co, object y)
        {
            int frame = EngineLoop.s_frame;
            co.m_waitOn = y;
            co.m_frame = frame + 1;
            switch (y)
            {
                case WaitForSeconds w:
                    co.m_kind = Coroutine.Wait.Seconds; co.m_until = EngineLoop.s_time + w.m_seconds; return true;
                case WaitForEndOfFrame _:
                    co.m_kind = Coroutine.Wait.EndOfFrame; co.m_frame = s_inEndOfFrame ? frame + 1 : frame; return true;
                case Coroutine _:
                    co.m_kind = Coroutine.Wait.Nested; return true;
                case CustomYieldInstruction c:
                    if (!c.keepWaiting) return false;
                    co.m_kind = Coroutine.Wait.Custom; return true;
                case AsyncOperation _:
                    co.m_kind = Coroutine.Wait.Async; return true;
                case IEnumerator e:
                    co.m_stack.Push(e); return false;
                default:
                    co.m_kind = Coroutine.Wait.Frame; return true;
            }
        }

        static bool Ready(Coroutine co)
        {
            switch (co.m_kind)
            {
                case Coroutine.Wait.Frame: return EngineLoop.s_frame >= co.m_frame;
                // Seconds count EngineLoop's fixed 1/30 s steps rather than measured frame times
                // as in Unity; the 1e-6 slack lets a wait of exactly n steps end on the nth step
                // despite double rounding.
                case Coroutine.Wait.Seconds: return EngineLoop.s_frame >= co.m_frame && EngineLoop.s_time + 1e-6 >= co.m_until;
                case Coroutine.Wait.Nested: return ((Coroutine)co.m_waitOn).m_done;
                case Coroutine.Wait.Custom: return !((CustomYieldInstruction)co.m_waitOn).keepWaiting;
                case Coroutine.Wait.Async: return ((AsyncOperation)co.m_waitOn).isDone;
                default: return false;
            }
        }

        // endOfFrame: resume the WaitForEndOfFrame waits; otherwise every other kind.
        internal static void Resume(bool endOfFrame)
        {
            s_inEndOfFrame = endOfFrame;
            foreach (Coroutine co in s_all.ToArray())
            {
                if (co.m_done) continue;
                if (co.m_owner.m_destroyed) { Finish(co); continue; }
                bool ready;
                if (endOfFrame) ready = co.m_kind == Coroutine.Wait.EndOfFrame && co.m_frame <= EngineLoop.s_frame;
                else
                {
                    if (co.m_kind == Coroutine.Wait.EndOfFrame) continue;
                    try { ready = Ready(co); }
                    catch (Exception e) { Debug.LogException(e); Finish(co); continue; }
                }
                if (ready) Advance(co);
            }
            s_inEndOfFrame = false;
            s_all.RemoveAll(c => c.m_done);
        }
    }
}
