// Stand-in for the engine's UnityEngine.Events: UnityEvent and UnityAction. Listeners added in code
// (the host adds the calls a scene would wire in the editor) run in the order they were added.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        protected readonly List<System.Delegate> calls = new List<System.Delegate>();

        // A listener added or removed during Invoke takes effect from the next Invoke.
        protected System.Delegate[] Snapshot() { return calls.ToArray(); }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { calls.Add(call); }

        public void Invoke()
        {
            foreach (System.Delegate d in Snapshot())
                ((UnityAction)d)();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (System.Delegate d in Snapshot())
                ((UnityAction<T0>)d)(arg0);
        }
    }
}
