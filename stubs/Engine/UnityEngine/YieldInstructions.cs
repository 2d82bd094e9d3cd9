// Stand-in for Unity's coroutine yield types: YieldInstruction, Coroutine, WaitForSeconds, WaitForEndOfFrame,
// AsyncOperation and CustomYieldInstruction.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>A running coroutine (returned by MonoBehaviour.StartCoroutine; yield it to wait for its end).</summary>
    public class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal bool Done;
        // What the coroutine waits for before its next step.
        internal int ResumeFrame;
        internal double ResumeTime = -1;
        internal bool AtEndOfFrame;
        internal Coroutine WaitCoroutine;
        internal AsyncOperation WaitOperation;
        internal CustomYieldInstruction WaitCustom;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Routine = routine;
            Stack.Push(routine);
        }
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>An operation a coroutine can wait on (until isDone). Subclasses override isDone/progress.</summary>
    public class AsyncOperation : YieldInstruction
    {
        private bool _isDone;
        private float _progress;

        public virtual bool isDone => _isDone;

        public virtual float progress => _progress;

        /// <summary>Marks the operation finished (for operations that do not override isDone).</summary>
        protected internal void SetDone()
        {
            _progress = 1f;
            _isDone = true;
        }
    }

    /// <summary>Base for custom waits: the coroutine waits while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }
}
