// Stand-in for Unity's UnityEngine.MonoBehaviour: scripted component with messages (Awake, Start, Update...),
// coroutines and InvokeRepeating, driven by EngineLoop.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Of Unity's Invoke family only InvokeRepeating exists here; Invoke, CancelInvoke and
    /// IsInvoking are absent.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _started;
        internal bool _onEnableCalled;
        internal readonly List<Coroutine> _coroutines = new List<Coroutine>();
        internal MethodInfo _updateMethod;
        internal MethodInfo _lateUpdateMethod;
        internal bool _methodsResolved;

        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine);

        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(this, routine);

        public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(this, routine);

        public void StopAllCoroutines() => Coroutines.StopAll(this);

        public void InvokeRepeating(string methodName, float time, float repeatRate)
            => Invokes.Add(this, methodName, time, repeatRate);
    }
}
