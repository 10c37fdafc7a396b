// Stand-in for Unity's Coroutine (engine not rebuilt): a running IEnumerator stepped by EngineHost's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        enum Kind { Frame, Seconds, Fixed, EndOfFrame, Routine, Operation }

        internal static readonly List<Coroutine> running = new List<Coroutine>();

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        Kind kind;
        int readyFrame;
        float until;
        object waitOn;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }

        internal void Step()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    done = true;
                    EngineHost.Fail(owner.GetType().Name + " coroutine", e);
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                        done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                Wait(y);
                return;
            }
        }

        void Wait(object y)
        {
            int frame = Time.frameCount;
            readyFrame = frame + 1;
            waitOn = y;
            switch (y)
            {
                case WaitForSeconds w:
                    kind = Kind.Seconds;
                    until = Time.time + w.seconds;
                    break;
                case WaitForFixedUpdate _:
                    kind = Kind.Fixed;
                    if (EngineHost.phase < EngineHost.FixedRoutines)
                        readyFrame = frame;
                    break;
                case WaitForEndOfFrame _:
                    kind = Kind.EndOfFrame;
                    if (EngineHost.phase < EngineHost.EndRoutines)
                        readyFrame = frame;
                    break;
                case Coroutine _:
                    kind = Kind.Routine;
                    break;
                case AsyncOperation _:
                    kind = Kind.Operation;
                    break;
                default:
                    kind = Kind.Frame;
                    break;
            }
        }

        bool Ready(int phase)
        {
            if (Time.frameCount < readyFrame)
                return false;
            switch (kind)
            {
                case Kind.Fixed:
                    return phase == EngineHost.FixedRoutines;
                case Kind.EndOfFrame:
                    return phase == EngineHost.EndRoutines;
                case Kind.Seconds:
                    return phase == EngineHost.UpdateRoutines && Time.time + 0.0001f >= until;
                case Kind.Routine:
                    return phase == EngineHost.UpdateRoutines && ((Coroutine)waitOn).done;
                case Kind.Operation:
                    return phase == EngineHost.UpdateRoutines && ((AsyncOperation)waitOn).isDone;
                default:
                    return phase == EngineHost.UpdateRoutines;
            }
        }

        internal static void Run(int phase)
        {
            int n = running.Count;
            for (int i = 0; i < n; i++)
            {
                Coroutine c = running[i];
                if (c.done)
                    continue;
                if (c.owner == null || !c.owner.gameObject.InScene)
                    c.done = true;
                else if (c.Ready(phase))
                    c.Step();
            }
            running.RemoveAll(c => c.done);
        }

        internal static void StopOwnedBy(MonoBehaviour owner)
        {
            foreach (Coroutine c in running)
                if (ReferenceEquals(c.owner, owner))
                    c.done = true;
        }
    }
}
