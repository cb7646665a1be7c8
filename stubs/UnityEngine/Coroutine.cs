// Stands in for UnityEngine.Coroutine and the yield instructions: a coroutine steps its IEnumerator stack on the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly string methodName;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done, waitFixed, waitEndOfFrame;
        object waitOn;
        double resumeAt;
        int yieldFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner; root = routine; this.methodName = methodName;
            stack.Push(routine);
        }

        internal void Finish() { done = true; stack.Clear(); }

        internal bool Ready()
        {
            if (done || waitFixed || waitEndOfFrame || Time.frameCount <= yieldFrame) return false;
            if (waitOn == null) return true;
            if (waitOn is WaitForSeconds) return EngineHost.clock >= resumeAt - 1e-6;
            if (waitOn is Coroutine c) return c.done;
            if (waitOn is AsyncOperation op) return op.isDone;
            if (waitOn is CustomYieldInstruction y) return !y.keepWaiting;
            return true;
        }

        internal void Step()
        {
            waitFixed = waitEndOfFrame = false;
            waitOn = null;
            while (!done)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, owner); Finish(); return; }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { done = true; return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator e2 && !(y is CustomYieldInstruction)) { stack.Push(e2); continue; }
                yieldFrame = Time.frameCount;
                waitOn = y;
                if (y is WaitForSeconds w) resumeAt = EngineHost.clock + w.seconds;
                else if (y is WaitForFixedUpdate) waitFixed = true;
                else if (y is WaitForEndOfFrame) { waitEndOfFrame = true; yieldFrame = -1; }
                return;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        /// <summary>
        /// priority and allowSceneActivation are plain stored values in this stub. In Unity,
        /// priority sets the order in which pending async operations run, and clearing
        /// allowSceneActivation holds a scene load back from finishing.
        /// </summary>
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}
