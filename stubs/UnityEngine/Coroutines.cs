// Engine stand-in: Unity's coroutines, yield instructions and async operations. No part of the game.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int resumeFrame;
        internal bool done;
    }

    public sealed class WaitForEndOfFrame { }

    public class AsyncOperation
    {
        private readonly Action work;
        private Action<AsyncOperation> handlers;
        internal int startFrame;

        internal AsyncOperation(Action work)
        {
            this.work = work;
            Engine.Schedule(this);
        }

        public bool isDone { get; private set; }

        // Raised on a later frame, when the operation completes; added after that, a handler runs at once.
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else handlers += value; }
            remove => handlers -= value;
        }

        internal void Complete()
        {
            work?.Invoke();
            isDone = true;
            handlers?.Invoke(this);
        }
    }

    public static partial class Engine
    {
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<AsyncOperation> operations = new List<AsyncOperation>();

        // Runs the routine up to its first yield; returns null (and logs) when the object is inactive, as Unity does.
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines) if (co.owner == (object)owner) co.done = true;
            coroutines.RemoveAll(co => co.done);
        }

        // A nested IEnumerator runs at once in its parent's place; any other yield decides when the routine resumes.
        private static void Advance(Coroutine co)
        {
            while (co.stack.Count > 0 && !co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more = false;
                if (!Run(() => more = top.MoveNext())) break;
                if (!more) co.stack.Pop();
                else if (top.Current is IEnumerator nested) co.stack.Push(nested);
                else
                {
                    co.wait = top.Current;
                    co.resumeFrame = frame + 1;
                    return;
                }
            }
            co.done = true;
            coroutines.Remove(co);
        }

        // After Update: routines whose wait is over (null or other: the next frame); at the frame's end: those waiting for it.
        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                bool ready = co.wait switch
                {
                    WaitForEndOfFrame _ => endOfFrame,
                    Coroutine other => !endOfFrame && other.done,
                    AsyncOperation op => !endOfFrame && op.isDone,
                    _ => !endOfFrame && frame >= co.resumeFrame,
                };
                if (ready) Advance(co);
            }
        }

        internal static void Schedule(AsyncOperation op)
        {
            op.startFrame = frame;
            operations.Add(op);
        }

        // Operations started in an earlier frame complete now and raise completed.
        private static void CompleteOperations()
        {
            foreach (AsyncOperation op in operations.ToArray())
                if (op.startFrame < frame)
                {
                    operations.Remove(op);
                    Run(op.Complete);
                }
        }
    }
}
