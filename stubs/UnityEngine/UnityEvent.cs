// Stand-in for Unity's UnityEvent. There is no scene here, so the listeners added in code stand for the calls a scene
// would bind: a listener that is a method of a UnityEngine.Object is reported as a persistent call (target and method
// name), and Instantiate copies it onto the matching object of the copy, as Unity copies a prefab's bound calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> calls = new List<Delegate>();

        public int GetPersistentEventCount() => calls.FindAll(c => c.Target is Object).Count;
        public Object GetPersistentTarget(int index) => index < GetPersistentEventCount() ? (Object)calls.FindAll(c => c.Target is Object)[index].Target : null;
        public string GetPersistentMethodName(int index) => index < GetPersistentEventCount() ? calls.FindAll(c => c.Target is Object)[index].Method.Name : "";

        internal void CopyCalls(UnityEventBase source, Func<Object, Object> map)
        {
            foreach (var call in source.calls)
                if (call.Target is Object target)
                    calls.Add(Delegate.CreateDelegate(call.GetType(), map(target), call.Method));
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        public void Invoke() { foreach (UnityAction call in calls.ToArray()) call(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in calls.ToArray()) call(arg0); }
    }
}
