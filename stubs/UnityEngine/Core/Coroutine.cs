// Stand-in for Unity's coroutines (the engine is not here): Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    // A running routine: a stack of IEnumerators (a yielded IEnumerator runs nested) and what it waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingFor;
        int yieldFrame;
        float resumeTime;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        // null and anything else: next frame; WaitForSeconds: once the time has come; WaitForEndOfFrame: the end-of-frame pass.
        internal bool Ready(bool endOfFrame)
        {
            if (waitingFor is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (waitingFor is Coroutine other) return other.done;
            if (waitingFor is WaitForSeconds) return Time.frameCount > yieldFrame && Time.time >= resumeTime;
            return Time.frameCount > yieldFrame;
        }

        internal void Advance()
        {
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool more = top.MoveNext();
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                if (yielded is Coroutine other && other.done) continue;
                waitingFor = yielded;
                yieldFrame = Time.frameCount;
                if (yielded is WaitForSeconds wait) resumeTime = Time.time + wait.seconds;
                return;
            }
            done = true;
            // A routine that waits for this one goes on at once.
            foreach (Coroutine waiter in Host.coroutines.ToArray())
                if (!waiter.done && ReferenceEquals(waiter.waitingFor, this)) waiter.Advance();
        }
    }
}
