// Stand-in for Unity's engine (UnityEngine): coroutines, their yield instructions and the
// simulated clock. Not Unity's code.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly string name;
        internal bool done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingFor;
        double until;
        long resumeFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            this.owner = owner;
            this.name = name;
            stack.Push(routine);
        }

        // Runs to the next yield.
        internal void Step()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (System.Exception e)
                {
                    Engine.LogException(e);
                    done = true;
                    return;
                }
                if (done) return;
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                Wait(top.Current);
                return;
            }
        }

        void Wait(object instruction)
        {
            waitingFor = instruction;
            resumeFrame = Engine.frame + 1;
            if (instruction is WaitForSeconds w) until = Engine.time + w.seconds;
            else if (instruction is WaitForSecondsRealtime r) until = Engine.time + r.seconds;
        }

        internal bool Ready(bool endOfFrame)
        {
            if (waitingFor is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (waitingFor is WaitForSeconds || waitingFor is WaitForSecondsRealtime) return Engine.time >= until - 1e-4;
            if (Engine.frame < resumeFrame) return false;
            if (waitingFor is Coroutine c) return c.done;
            if (waitingFor is WWW www) return www.isDone;
            if (waitingFor is AsyncOperation op) return op.isDone;
            return true;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float time)
        {
            seconds = time;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    // Game time and real time are the same simulated clock, advanced in fixed frames.
    public static class Time
    {
        public static float time { get { return (float)Engine.time; } }
        /// <summary>
        /// Always the fixed 0.02 s frame length here, whereas Unity's deltaTime is the measured
        /// length of the previous frame.
        /// </summary>
        public static float deltaTime { get { return (float)Engine.FrameSeconds; } }
        public static float realtimeSinceStartup { get { return (float)Engine.time; } }
    }
}
