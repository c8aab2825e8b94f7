// Stand-in for Unity's UnityEvent. There is no scene here, so the listeners added in code stand for the calls a scene
// would bind: a listener that is a method of a UnityEngine.Object is reported as a persistent call (target and method
// name), and Instantiate copies it onto the matching object of the copy, as Unity copies a prefab's bound calls.
// UnityEditor.Events.UnityEventTools binds a call with an object argument, as the editor does for a scene.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        // Each call is a listener delegate, or a (method, argument) pair bound with an object argument.
        internal readonly List<(Delegate call, Object argument)> calls = new List<(Delegate, Object)>();

        List<Delegate> Persistent => calls.Select(c => c.call).Where(c => c.Target is Object).ToList();
        public Object GetPersistentTarget(int index) => index < Persistent.Count ? (Object)Persistent[index].Target : null;
        public string GetPersistentMethodName(int index) => index < Persistent.Count ? Persistent[index].Method.Name : "";

        internal void Call(object[] args)
        {
            foreach (var (call, argument) in calls.ToArray())
                call.DynamicInvoke(argument is null ? args : new object[] { argument });
        }

        internal void CopyCalls(UnityEventBase source, Func<Object, Object> map)
        {
            foreach (var (call, argument) in source.calls)
                if (call.Target is Object target)
                    calls.Add((Delegate.CreateDelegate(call.GetType(), map(target), call.Method), argument is null ? null : map(argument)));
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => calls.Add((call, null));
        public void Invoke() => Call(null);
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => calls.Add((call, null));
        public void Invoke(T0 arg0) => Call(new object[] { arg0 });
    }
}

namespace UnityEditor.Events
{
    public static class UnityEventTools
    {
        public static void AddObjectPersistentListener<T>(UnityEngine.Events.UnityEventBase unityEvent, UnityEngine.Events.UnityAction<T> call, T argument) where T : UnityEngine.Object =>
            unityEvent.calls.Add((call, argument));
    }
}
