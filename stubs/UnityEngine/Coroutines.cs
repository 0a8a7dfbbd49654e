// Stand-in for the Unity engine's yield instructions and Time: what a coroutine may wait on, in stand-in time.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        internal readonly IEnumerator _root;
        internal readonly string _methodName;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal object _wait;
        internal double _waitUntil;
        internal bool _done;
        internal int _frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator root, string methodName)
        {
            _owner = owner;
            _root = root;
            _methodName = methodName;
            _stack.Push(root);
            _frame = Engine.FrameCount;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }

        /// <summary>
        /// Only 0 or 1 in this stub, unlike Unity, whose progress rises through 0..1 while the
        /// operation runs.
        /// </summary>
        public float progress
        {
            get { return isDone ? 1f : 0f; }
        }

        internal void Complete()
        {
            isDone = true;
        }
    }

    public static class Time
    {
        internal static double _time;

        public static float deltaTime { get; internal set; }

        public static float time
        {
            get { return (float)_time; }
        }
    }
}
