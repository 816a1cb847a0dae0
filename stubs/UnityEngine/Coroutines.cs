// Stand-in for the Unity engine (not the engine itself): yield instructions, coroutines and Invoke scheduling.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    // One running routine; yielded IEnumerators run nested on its stack.
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int waitKind;        // WaitFrame, WaitTime or WaitRoutine
        internal int waitFrame;
        internal double waitUntil;
        internal Coroutine waitOn;
        internal List<Coroutine> waiters = new List<Coroutine>();

        internal Coroutine()
        {
        }
    }

    internal static class Scheduler
    {
        const int WaitFrame = 0, WaitTime = 1, WaitRoutine = 2;
        const double Epsilon = 1e-5;

        class InvokeCall
        {
            public MonoBehaviour owner;
            public string methodName;
            public double due;
            public float rate;
            public bool repeating;
            public int frame;
        }

        static List<Coroutine> running = new List<Coroutine>();
        static List<InvokeCall> invokes = new List<InvokeCall>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                Debug.LogError("Coroutine couldn't be started: the routine is null.");
                return null;
            }
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine();
            co.owner = owner;
            co.methodName = methodName;
            co.stack.Push(routine);
            running.Add(co);
            Advance(co);
            return co;
        }

        // Steps the routine until it waits or ends. A yielded IEnumerator starts at once; a finished nested
        // routine or an already finished Coroutine lets the caller go on in the same step.
        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    EngineHost.LogException(e);
                    more = false;
                }
                if (co.done)
                {
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                object yielded = top.Current;
                co.waitFrame = Time.frameCount;
                if (yielded == null)
                {
                    co.waitKind = WaitFrame;
                    return;
                }
                if (yielded is WaitForSeconds)
                {
                    co.waitKind = WaitTime;
                    co.waitUntil = Time.preciseTime + ((WaitForSeconds)yielded).seconds;
                    return;
                }
                if (yielded is Coroutine)
                {
                    var awaited = (Coroutine)yielded;
                    if (awaited.done)
                    {
                        continue;
                    }
                    co.waitKind = WaitRoutine;
                    co.waitOn = awaited;
                    awaited.waiters.Add(co);
                    return;
                }
                if (yielded is IEnumerator)
                {
                    co.stack.Push((IEnumerator)yielded);
                    continue;
                }
                co.waitKind = WaitFrame;
                return;
            }
        }

        // A routine that ends resumes its waiters at once.
        static void Finish(Coroutine co)
        {
            co.done = true;
            foreach (Coroutine waiter in co.waiters.ToArray())
            {
                if (!waiter.done && waiter.waitKind == WaitRoutine && waiter.waitOn == co)
                {
                    waiter.waitOn = null;
                    Advance(waiter);
                }
            }
        }

        static bool IsDue(Coroutine co)
        {
            switch (co.waitKind)
            {
                case WaitFrame:
                    return Time.frameCount > co.waitFrame;
                case WaitTime:
                    return Time.frameCount > co.waitFrame && Time.preciseTime + Epsilon >= co.waitUntil;
                default:
                    return co.waitOn == null || co.waitOn.done;   // a stopped routine releases its waiters here
            }
        }

        // methodName null: every routine of the owner; otherwise those started under that name.
        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in running)
            {
                if (ReferenceEquals(co.owner, owner) && !co.done && (methodName == null || co.methodName == methodName))
                {
                    co.done = true;
                }
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float time, float rate, bool repeating)
        {
            var call = new InvokeCall();
            call.owner = owner;
            call.methodName = methodName;
            call.due = Time.preciseTime + time;
            call.rate = rate;
            call.repeating = repeating;
            call.frame = Time.frameCount;
            invokes.Add(call);
        }

        // A null name cancels all of the owner's Invokes, as Stop does for coroutines.
        internal static void CancelInvokes(MonoBehaviour owner, string methodName = null)
        {
            invokes.RemoveAll(call => ReferenceEquals(call.owner, owner) && (methodName == null || call.methodName == methodName));
        }

        // The frame's coroutine phase, then its Invoke phase.
        internal static void RunDue()
        {
            foreach (Coroutine co in running.ToArray())
            {
                if (!co.done && IsDue(co))
                {
                    Advance(co);
                }
            }
            running.RemoveAll(co => co.done);

            foreach (InvokeCall call in invokes.ToArray())
            {
                if (!invokes.Contains(call) || Time.frameCount <= call.frame || Time.preciseTime + Epsilon < call.due)
                {
                    continue;
                }
                if (call.repeating && call.rate > 0f)
                {
                    call.due += call.rate;
                }
                else
                {
                    invokes.Remove(call);
                }
                MethodInfo method = EngineHost.FindMethod(call.owner.GetType(), call.methodName, 0);
                if (method == null)
                {
                    Debug.LogError("Trying to Invoke method: " + call.owner.GetType().Name + "." + call.methodName + " couldn't be called.");
                    continue;
                }
                EngineHost.Call(call.owner, method);
            }
        }

        internal static void Clear()
        {
            foreach (Coroutine co in running)
            {
                co.done = true;
            }
            running.Clear();
            invokes.Clear();
        }
    }
}
