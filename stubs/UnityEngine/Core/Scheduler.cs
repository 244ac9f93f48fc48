// Stand-in support for Unity coroutines and MonoBehaviour.Invoke (no Unity counterpart): runs them against simulated time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Internal
{
    internal static class Scheduler
    {
        private sealed class PendingInvoke
        {
            public MonoBehaviour Target;
            public string Method;
            public double Time;
            public float Repeat;
            public bool Cancelled;
        }

        private static readonly List<Coroutine> _coreCoroutines = new List<Coroutine>();
        private static readonly List<PendingInvoke> _invokes = new List<PendingInvoke>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine(owner, routine);
            owner._coreCoroutines.Add(co);
            _coreCoroutines.Add(co);
            Advance(co);
            return co;
        }

        // Runs the coroutine until it waits on something (or ends), following nested IEnumerators.
        private static void Advance(Coroutine co)
        {
            co.WaitCoroutine = null;
            co.WaitOperation = null;
            co.WaitEndOfFrame = false;
            co.ResumeTime = double.NegativeInfinity;
            while (!co.Done)
            {
                if (co.Stack.Count == 0)
                {
                    co.Stop();
                    return;
                }
                IEnumerator top = co.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.Stop();
                    return;
                }
                if (co.Done)
                {
                    return;
                }
                if (!moved)
                {
                    co.Stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y == null)
                {
                    co.ReadyFrame = Engine.Frame + 1;
                    return;
                }
                IEnumerator nested = y as IEnumerator;
                if (nested != null)
                {
                    co.Stack.Push(nested);
                    continue;
                }
                Coroutine other = y as Coroutine;
                if (other != null)
                {
                    if (other.Done)
                    {
                        continue;
                    }
                    co.WaitCoroutine = other;
                    return;
                }
                WaitForSeconds wfs = y as WaitForSeconds;
                if (wfs != null)
                {
                    co.ResumeTime = Engine.TimeNow + wfs.Seconds;
                    co.ReadyFrame = Engine.Frame + 1;
                    return;
                }
                if (y is WaitForEndOfFrame)
                {
                    co.WaitEndOfFrame = true;
                    return;
                }
                AsyncOperation op = y as AsyncOperation;
                if (op != null)
                {
                    co.WaitOperation = op;
                    co.ReadyFrame = Engine.Frame + 1;
                    return;
                }
                // Any other yielded object resumes on the next frame. This includes
                // WaitForFixedUpdate, which this stub treats as a one-frame wait, unlike Unity,
                // where it resumes after the next fixed physics step.
                co.ReadyFrame = Engine.Frame + 1;
                return;
            }
        }

        private static bool OwnerAlive(Coroutine co)
        {
            MonoBehaviour o = co.Owner;
            return !ReferenceEquals(o, null) && !o._coreDestroyed && o._coreGameObject != null && o._coreGameObject.IsLive;
        }

        // The coroutine step of a frame: resumes each coroutine whose wait is over.
        internal static void RunCoroutines()
        {
            foreach (Coroutine co in _coreCoroutines.ToArray())
            {
                if (co.Done || co.WaitEndOfFrame)
                {
                    continue;
                }
                if (!OwnerAlive(co))
                {
                    co.Stop();
                    continue;
                }
                if (co.WaitCoroutine != null)
                {
                    if (!co.WaitCoroutine.Done)
                    {
                        continue;
                    }
                }
                else if (co.WaitOperation != null)
                {
                    if (!co.WaitOperation.isDone || co.ReadyFrame > Engine.Frame)
                    {
                        continue;
                    }
                }
                else if (co.ReadyFrame > Engine.Frame || Engine.TimeNow + 1e-9 < co.ResumeTime)
                {
                    continue;
                }
                Advance(co);
            }
            _coreCoroutines.RemoveAll(c => c.Done);
        }

        internal static void RunEndOfFrame()
        {
            foreach (Coroutine co in _coreCoroutines.ToArray())
            {
                if (co.Done || !co.WaitEndOfFrame)
                {
                    continue;
                }
                if (!OwnerAlive(co))
                {
                    co.Stop();
                    continue;
                }
                Advance(co);
            }
            _coreCoroutines.RemoveAll(c => c.Done);
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
        {
            _invokes.Add(new PendingInvoke { Target = target, Method = method, Time = Engine.TimeNow + Math.Max(0f, time), Repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            foreach (PendingInvoke p in _invokes)
            {
                if (ReferenceEquals(p.Target, target) && (method == null || p.Method == method))
                {
                    p.Cancelled = true;
                }
            }
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            foreach (PendingInvoke p in _invokes)
            {
                if (!p.Cancelled && ReferenceEquals(p.Target, target) && (method == null || p.Method == method))
                {
                    return true;
                }
            }
            return false;
        }

        internal static void RunInvokes()
        {
            foreach (PendingInvoke p in _invokes.ToArray())
            {
                if (p.Cancelled || p.Time > Engine.TimeNow + 1e-9)
                {
                    continue;
                }
                if (p.Target._coreDestroyed)
                {
                    p.Cancelled = true;
                    continue;
                }
                if (p.Repeat > 0f)
                {
                    p.Time += p.Repeat;
                }
                else
                {
                    p.Cancelled = true;
                }
                MethodInfo mi = FindMethod(p.Target.GetType(), p.Method);
                if (mi == null)
                {
                    Debug.LogError("Trying to Invoke method: " + p.Target.GetType().Name + "." + p.Method + " couldn't be called.");
                    continue;
                }
                Runtime.Call(p.Target, mi);
            }
            _invokes.RemoveAll(p => p.Cancelled);
        }

        private static MethodInfo FindMethod(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null; t = t.BaseType)
            {
                MethodInfo mi = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
                if (mi != null)
                {
                    return mi;
                }
            }
            return null;
        }

        internal static void Clear()
        {
            foreach (Coroutine co in _coreCoroutines.ToArray())
            {
                co.Stop();
            }
            _coreCoroutines.Clear();
            _invokes.Clear();
        }
    }
}
